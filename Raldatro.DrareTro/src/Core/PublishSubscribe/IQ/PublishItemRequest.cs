/*
 * Reads and writes a publish request that carries pubsub items. GetProperties and SetProperties
 * let the base class handle its part first, then hand the node from GetCustomNode to the Items
 * collection, which is created on first use.
 */
using System;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// Summary description for PublishItemPacket.
	/// </summary>
	public class PublishItemRequest : PublishToNodeRequest
	{
		private PubSubItemCollection _items;

		#region Constructor(s)
		/// <summary>
		/// Default Constructor
		/// </summary>
		public PublishItemRequest() : base()
		{
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="nodeID"></param>
		public PublishItemRequest(string nodeID) : base(nodeID)
		{
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="toJID"></param>
		/// <param name="nodeID"></param>
		public PublishItemRequest(JabberID toJID, string nodeID) : base(toJID, nodeID)
		{
		}
		#endregion

		#region Methods
		public override void GetProperties (XmlNode properties)
		{
			base.GetProperties (properties);
			XmlElement pubSubNode		= this.GetCustomNode(properties);

			this.Items.GetProperties( pubSubNode );
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			// A base match is not enough: a direct child named item in the pubsub namespace must
			// also be present.
			if(base.MatchesXML(XML))
			{
				XmlElement pubSubNode = this.GetCustomNode(XML);

				foreach(XmlElement node in pubSubNode.ChildNodes)
				{
					if(node.Name.Equals(Strings.item) && node.NamespaceURI.Equals(JabberConstants.NAMESPACE_PUBSUB))
						return true;
				}
			}
			return false;
		}

		public override void SetProperties (XmlNode properties)
		{
			base.SetProperties (properties);
			XmlElement pubSubNode		= this.GetCustomNode(properties);

			this.Items.SetProperties( pubSubNode );

			// An invalid item set does not throw. The packet is marked non-compliant and keeps the
			// validation message.
			if(!this.Items.IsValid)
			{
				this.IsCompliant		= false;
				this.ComplianceFailureMessage = this.Items.ValidationErrorMessage;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Collection of items to be published
		/// </summary>
		public PubSubItemCollection Items
		{
			get
			{
				// No constructor sets the collection, so the getter creates it on first access.
				if(_items == null)
					_items = new PubSubItemCollection();

				return _items;
			}
		}
		#endregion
	}
}
