/*
 * Represents a publish-subscribe notification message whose content is a collection of pubsub
 * items under an "event" element. GetProperties and SetProperties first let the base class handle
 * its own data, then pass the element returned by CustomNode to the item collection.
 */
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.Message
{
	public class ItemsEventNotificationMessage : NotificationMessageBase
	{
		private PubSubItemCollection _items;
		#region ctor #1: No parameters
		public ItemsEventNotificationMessage() : base()
		{
		}
		#endregion

		#region ctor #2: nodeName
		public ItemsEventNotificationMessage(string nodeName) : base(nodeName)
		{
		}
		#endregion

		#region ctor #3: toJID, nodeName
		public ItemsEventNotificationMessage(JabberID toJID, string nodeName) : base(toJID, nodeName)
		{
		}
		#endregion
		#region CreateInstance
		/// <summary>
		/// Should create an instance of the derived class
		/// </summary>
		/// <returns>Instance</returns>
		public override DrareTro.Base.Packet CreateInstance()	
		{
			// The new instance starts with no item collection; it gets its own on first use of
			// Items.
			return new ItemsEventNotificationMessage();
		}
		#endregion

		#region GetProperties
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
			XmlElement custom  = CustomNode(properties);
			// Reading Items here creates the collection if it does not exist yet, so this call
			// never works on null.
			Items.GetProperties(custom);
		}
		#endregion

		#region SetProperties
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			XmlElement custom  = CustomNode(properties);
			Items.SetProperties(custom);
		}
		#endregion

		protected override string CustomNodeName
		{
			get
			{
				return "event";
			}
		}

		public PubSubItemCollection Items 
		{
			get 
			{
				if (_items == null)
				{
					// Created lazily with the pubsub event namespace, so every constructor path
					// gets a collection when it is first needed.
					_items = new PubSubItemCollection("http://jabber.org/protocol/pubsub#event");
				}
				return _items;
			}
		}
	}
}
