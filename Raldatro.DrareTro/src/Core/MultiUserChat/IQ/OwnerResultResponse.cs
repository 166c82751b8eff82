/*
 * Represents a muc#owner result that carries an AdminItemCollection inside its query element.
 * Constructors without a collection argument start with an empty collection; the two that take one
 * keep the passed collection. GetProperties and SetProperties first let the base packet handle the
 * iq, then let the collection write or read its items under the query element in the owner
 * namespace.
 */
namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	public class OwnerResultResponse : Raldatro.DrareTro.Core.IQ.IQResultPacket
	{
		#region Fields
		private AdminItemCollection _items;
		#endregion

		#region Construction
		/// <summary>
		/// Creates a new instance of the OwnerResultResponse class
		/// </summary>
		public OwnerResultResponse():base("http://jabber.org/protocol/muc#owner")
		{
			_items = new AdminItemCollection();
		}

		public OwnerResultResponse(Raldatro.DrareTro.Base.JabberID toJID):base("http://jabber.org/protocol/muc#owner", toJID)
		{
			_items = new AdminItemCollection();
		}

		/// <summary>
		/// Through PopulateFromRequest the reply swaps the request's addresses, so a request from A
		/// to B gives a result to A from B. It also copies the request's ID and socket ID.
		/// </summary>
		public OwnerResultResponse(OwnerGetRequest req):base("http://jabber.org/protocol/muc#owner", req)
		{
			_items = new AdminItemCollection();
		}

		public OwnerResultResponse(OwnerSetRequest req):base("http://jabber.org/protocol/muc#owner", req)
		{
			_items = new AdminItemCollection();
		}

		public OwnerResultResponse(Raldatro.DrareTro.Base.JabberID toJID, Raldatro.DrareTro.Base.JabberID fromJID):base("http://jabber.org/protocol/muc#owner", toJID, fromJID)
		{
			_items = new AdminItemCollection();
		}

		/// <summary>
		/// Creates a new instance of the OwnerResultResponse class
		/// </summary>
		public OwnerResultResponse(OwnerGetRequest req, AdminItemCollection itms):base("http://jabber.org/protocol/muc#owner", req)
		{
			_items = new AdminItemCollection();
			_items = itms;
		}

		public OwnerResultResponse(OwnerSetRequest req, AdminItemCollection itms):base("http://jabber.org/protocol/muc#owner", req)
		{
			_items = new AdminItemCollection();
			_items = itms;
		}
		#endregion
		
		#region Methods...
		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties (properties);

			System.Xml.XmlElement iqEl = properties["iq"];
			// The base constructors used here name the child element "query", so the element is
			// looked up by that name.
			System.Xml.XmlElement queryEl = iqEl["query"];

			this._items.GetProperties(queryEl, "http://jabber.org/protocol/muc#owner");
		}

		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties (properties);

			System.Xml.XmlElement iqEl = properties["iq"];
			System.Xml.XmlElement queryEl = iqEl["query"];

			this._items.SetProperties(queryEl, "http://jabber.org/protocol/muc#owner");
		}
		#endregion

		#region Properties...
		public AdminItemCollection Items{get{return _items;}}
		#endregion
	}
}
