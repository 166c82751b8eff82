namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	using System.Xml;

	using Raldatro.DrareTro.Core.IQ;
	using Raldatro.DrareTro.Base;

	/// <summary>
	/// This class will handle requests for a room admin list.
	/// </summary>
	/// <example>
	/// Example code:
	/// <code>
	/// OwnerGetRequest request = new OwnerGetRequest(roomJID);
	/// OwnerResultResponse response = (OwnerResultResponse) iqFactory.Send(request, 20000);
	/// </code>
	/// </example>
	public class OwnerGetRequest : IQGetPacket
	{
		/// <summary>
		/// Items are written into and read from the query element in the muc#owner namespace.
		/// </summary>
		private AdminItemCollection _items;

		/// <summary>
		/// Constructor that initializes needed values
		/// </summary>
		public OwnerGetRequest()
			: base("http://jabber.org/protocol/muc#owner",
				   typeof(OwnerResultResponse))
		{
			_items = new AdminItemCollection();
		}

		/// <summary>
		/// Create a new instance of the <see cref="OwnerGetRequest"/>.
		/// </summary>
		/// <param name="toJID">Room to request owner information from.</param>
		public OwnerGetRequest(JabberID toJID)
			: base("http://jabber.org/protocol/muc#owner",
				   typeof(OwnerResultResponse), toJID)
		{
			_items = new AdminItemCollection();
		}

		/// <summary>
		/// Create a new instance of the <see cref="OwnerGetRequest"/>.
		/// </summary>
		/// <param name="toJID">Room to request owner information from.</param>
		/// <param name="fromJID">The sender of the request.</param>
		public OwnerGetRequest(JabberID toJID, JabberID fromJID)
			: base("http://jabber.org/protocol/muc#owner", typeof(OwnerResultResponse), toJID, fromJID)
		{
			_items = new AdminItemCollection();
		}


		/// <summary>
		/// Writes container's properties to some <see cref="XmlProperties"/>.
		/// </summary>
		/// <param name="properties">The XmlProperties to write the container properties to.</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			// The base writes the iq and query first; a missing query gives null and the
			// collection writes nothing.
			XmlElement iq = properties["iq"];
			XmlElement query = iq["query"];
			_items.GetProperties(query, "http://jabber.org/protocol/muc#owner");
		}

		/// <summary>
		/// Reads container properties from some <see cref="XmlProperties"/>.
		/// </summary>
		/// <param name="properties">The XmlProperties to read the container properties from.</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			XmlElement iq = properties["iq"];
			// A missing query leaves the items empty, since SetProperties clears before reading.
			XmlElement query = iq["query"];

			_items.SetProperties(query, "http://jabber.org/protocol/muc#owner");
		}

		/// <summary>
		/// Gets the admin items of the request.
		/// </summary>
		public AdminItemCollection Items
		{
			get { return _items; }
		}
	}
}
