/*
 * Builds multi-user-chat admin get requests. AdminGetRequest gives its IQGetPacket base the
 * muc#admin namespace and AdminResultResponse as the reply type, and keeps an AdminItemCollection.
 * That collection is read from or written to the packet's query element after the base class has
 * handled its own part. BanListRequest pre-fills the collection with one outcast item.
 */
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	/// <summary>
	/// Summary description for AdminGetRequest.
	/// </summary>
	public class AdminGetRequest:IQGetPacket  
	{ 
		AdminItemCollection _items;
		public AdminGetRequest():base("http://jabber.org/protocol/muc#admin", typeof(AdminResultResponse)) 
		{
			_items=new AdminItemCollection();
		}

		public AdminGetRequest(Base.JabberID	toJID):base("http://jabber.org/protocol/muc#admin", typeof(AdminResultResponse), toJID) 
		{
			_items=new AdminItemCollection();
		}

		public AdminGetRequest(Base.JabberID	toJID, Base.JabberID fromJID):base("http://jabber.org/protocol/muc#admin", typeof(AdminResultResponse), toJID, fromJID) 
		{
			_items=new AdminItemCollection();
		}

		public override void GetProperties(System.Xml.XmlNode properties) 
		{
			base.GetProperties (properties);
			// Both methods expect properties to hold an iq element that contains a query element;
			// the items are handled in the same admin namespace.
			System.Xml.XmlElement iq = properties["iq"]; 
			System.Xml.XmlElement query= iq["query"];
			_items.GetProperties(query, "http://jabber.org/protocol/muc#admin");
		}

		public override void SetProperties(System.Xml.XmlNode properties) 
		{
			base.SetProperties(properties);
			System.Xml.XmlElement iq = properties["iq"]; 
			System.Xml.XmlElement query= iq["query"];
			_items.SetProperties(query, "http://jabber.org/protocol/muc#admin");	
		}

		/// <summary>
		/// Gets the admin items
		/// </summary>
		public AdminItemCollection Items
		{
			get{return _items;}
		}

	}

	/// <summary>
	/// Summary description for BanListRequest.
	/// </summary>
	public class BanListRequest:AdminGetRequest
	{
		public BanListRequest()
		{
			AdminItem item = new AdminItem();
			item.Affiliation=MUCAffiliationEnum.outcast;
			Items.Add(item);
		}

		/// <summary>
		/// Chaining to this() adds the outcast item before To is set.
		/// </summary>
		public BanListRequest(	Base.JabberID	toJID): this()
		{
			To=toJID;
		}
	}
}
