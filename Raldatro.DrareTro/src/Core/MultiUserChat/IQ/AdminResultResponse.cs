/*
 * Builds an IQ result in the muc#admin namespace that carries a collection of admin items.
 * GetProperties first lets the base packet write itself and then writes the items into the query
 * element under the iq child. SetProperties reads in the same order. Both need the properties node
 * to contain an "iq" element. If it is missing, iqElement is null and reading its "query" throws
 * NullReferenceException. The constructors that take a request also pass it to the base.
 */
using System.Xml;

using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	/// <summary>
	/// Result of a room administration request.
	/// </summary>
	public class AdminResultResponse : IQResultPacket
	{
		private AdminItemCollection _items = null;

		#region Constructors
		public AdminResultResponse() : base("http://jabber.org/protocol/muc#admin")
		{
			// Each constructor without an item list starts with an empty collection, so Items is
			// never null after construction.
			_items = new AdminItemCollection();
		}
		public AdminResultResponse(JabberID toJID) : base("http://jabber.org/protocol/muc#admin", toJID)
		{
			_items = new AdminItemCollection();
		}
		public AdminResultResponse(AdminGetRequest req) : base("http://jabber.org/protocol/muc#admin", req)
		{
			_items = new AdminItemCollection();
		}
		public AdminResultResponse(AdminSetRequest req) : base("http://jabber.org/protocol/muc#admin", req)
		{
			_items = new AdminItemCollection();
		}
		public AdminResultResponse(JabberID toJID, JabberID fromJID) 
			: base("http://jabber.org/protocol/muc#admin", toJID, fromJID)
		{
			_items = new AdminItemCollection();
		}
		public AdminResultResponse(AdminGetRequest req, AdminItemCollection itms)
			: base("http://jabber.org/protocol/muc#admin", req)
		{
			_items = new AdminItemCollection();
			// The caller's collection is kept as given, so later changes made through either
			// reference show up in the other.
			_items = itms;
		}
		public AdminResultResponse(AdminSetRequest req, AdminItemCollection itms)
			: base("http://jabber.org/protocol/muc#admin", req)
		{
			_items = new AdminItemCollection();
			_items = itms;
		}
		#endregion

		#region IDrareTroPacket
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			
			XmlElement iqElement = properties["iq"];
			XmlElement query = iqElement["query"];

			// This runs after base.GetProperties so the items are added to the XML the base has
			// just written.
			_items.GetProperties(query, "http://jabber.org/protocol/muc#admin");
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			
			XmlElement iqElement = properties["iq"];
			XmlElement query = iqElement["query"];

			_items.SetProperties(query, "http://jabber.org/protocol/muc#admin");
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the live collection itself. Changes made to it take effect on the next
		/// GetProperties call.
		/// </summary>
		public AdminItemCollection Items
		{ get { return _items; } }

		#endregion
	}
}
