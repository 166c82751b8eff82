/*
 * Builds an IQ set packet in the multi-user chat admin namespace that expects an IQResultResponse
 * and carries a collection of admin items. Each constructor starts the collection empty. Both
 * property methods run the base packet logic first, then pass the iq element's query child and the
 * admin namespace to the collection.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	public class AdminSetRequest : IQSetPacket
	{
				
		/// <summary>
		/// Created in every constructor and exposed only through Items, so callers and subclasses
		/// fill this same instance in place.
		/// </summary>
		private AdminItemCollection _items;
	
		public AdminSetRequest() : base(RegisteredJabberNamespaces.MultiUserChatAdmin,typeof(IQResultResponse))
		{
			_items = new AdminItemCollection();
		}

		public AdminSetRequest(JabberID toJID) : base(RegisteredJabberNamespaces.MultiUserChatAdmin, typeof(IQResultResponse), toJID) 
		{
			_items = new AdminItemCollection();
		}

		public AdminSetRequest(JabberID toJID, JabberID fromJID) : base(RegisteredJabberNamespaces.MultiUserChatAdmin, typeof(IQResultResponse), toJID, fromJID) 
		{
			_items = new AdminItemCollection();
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

			// Assumes properties holds an iq element with a query child; neither lookup is checked
			// for null.
			XmlElement pElement = properties["iq"];
			XmlElement qElement = pElement["query"];

			_items.GetProperties(qElement, RegisteredJabberNamespaces.MultiUserChatAdmin);
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			
			XmlElement pElement	= properties["iq"];
			XmlElement qElement	= pElement["query"];

			_items.SetProperties(qElement, RegisteredJabberNamespaces.MultiUserChatAdmin);
		}

		
		public AdminItemCollection Items 
		{
			get { return _items; }
		}

	}
}
