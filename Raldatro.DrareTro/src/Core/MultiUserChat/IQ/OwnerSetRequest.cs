/*
 * Builds an IQ set request in the muc#owner namespace whose reply is handled as an
 * IQResultResponse, and carries admin items. Every constructor starts with an empty collection,
 * which callers fill through Items. GetProperties and SetProperties handle the base packet first,
 * then write or read the items inside the query element of the "iq" child.
 */
using System.Xml;

using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	/// <summary>
	/// Summary description for OwnerSetRequest.
	/// </summary>
	public class OwnerSetRequest : IQSetPacket
	{
		private AdminItemCollection _items = null;
		
		#region Constructors
		public OwnerSetRequest() : base("http://jabber.org/protocol/muc#owner",
			typeof(IQResultResponse))
		{
			_items = new AdminItemCollection();
		}
		public OwnerSetRequest(JabberID toJID) : base("http://jabber.org/protocol/muc#owner",
			typeof(IQResultResponse), toJID)
		{
			_items = new AdminItemCollection();
		}
		public OwnerSetRequest(JabberID toJID, JabberID fromJID) 
			: base("http://jabber.org/protocol/muc#owner",
			typeof(IQResultResponse), toJID, fromJID)
		{
			_items = new AdminItemCollection();
		}
		#endregion

		#region IDrareTroPacket
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			
			// If properties has no "iq" child, iqElement is null and the next line throws
			// NullReferenceException.
			XmlElement iqElement = properties["iq"];
			XmlElement query = iqElement["query"];

			_items.GetProperties(query, "http://jabber.org/protocol/muc#owner");
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			
			XmlElement iqElement = properties["iq"];
			XmlElement query = iqElement["query"];

			// The items are read with the muc#owner namespace, so the item XML matches the
			// namespace this request is sent in.
			_items.SetProperties(query, "http://jabber.org/protocol/muc#owner");

		}
		#endregion

		#region Properties

		public AdminItemCollection Items
		{ get { return _items; } }
		#endregion
	}
}
