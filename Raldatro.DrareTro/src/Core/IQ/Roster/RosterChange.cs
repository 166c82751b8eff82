namespace Raldatro.DrareTro.Core.IQ.Roster
{
	using System.Xml;

	using Raldatro.DrareTro.Base;
	using Raldatro.Trace;

	/// <summary>
	/// Defines a change to a client's contact list.
	/// </summary>
	public sealed class RosterChange : IQSetPacket
	{
		private RosterItems _items;

		/// <summary>
		/// Create a new default instance of the <c>RosterChange</c> class.
		/// </summary>
		public RosterChange() : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			// Starts empty; items are added through Items or read in by SetProperties.
			_items = new RosterItems();
		}

		/// <summary>
		/// Create a new instance of the <c>RosterChange</c> class.
		/// </summary>
		/// <param name="item">The roster item to add to the contact list.</param>
		public RosterChange(RosterItem item) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			// A clone is stored, so later edits to the caller's item do not change this packet.
			_items.Add(item.CloneAsRosterItem());
		}

		/// <summary>
		/// Create a new instance of the <c>RosterChange</c> class.
		/// </summary>
		/// <param name="items">A collection of the roster items to add to the contact list.</param>
		public RosterChange(RosterItems items) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			// The passed collection is stored as is, not copied; the empty collection made just
			// above is discarded.
			_items = items;
		}

		/// <summary>
		/// Create a new instance of the <c>RosterChange</c> class.
		/// </summary>
		/// <param name="JID">The JabberID for the roster item to add to the contact list.</param>
		/// <param name="name">Friendly name or description for the JabberID.</param>
		public RosterChange(JabberID JID, string name) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			// Added with subscription "none" and no ask or group.
			_items.Add(JID, name, "none");
		}

		/// <summary>
		/// Create a new instance of the <c>RosterChange</c> class.
		/// </summary>
		/// <param name="JID">The JabberID for the roster item to add to the contact list.</param>
		/// <param name="name">Friendly name or description for the JabberID.</param>
		/// <param name="group">Group to place the item in.</param>
		public RosterChange(JabberID JID, string name, string group) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			// Adding to a group also sets ask to "subscribe".
			_items.Add(JID, name, "none", "subscribe", group);
		}

		/// <summary>Factory method that allows for the creation of an instance of the PacketFactory.</summary>
		public override Packet CreateInstance()
		{
			return new RosterChange();
		}

		/// <summary>
		/// Writes container's properties to some <see cref="XmlProperties"/>.
		/// </summary>
		/// <param name="properties">The XmlProperties to write the container properties to.</param>
		public override void GetProperties(XmlNode properties)
		{
			// The base writes the iq and query skeleton first; the items are appended into that
			// query.
			base.GetProperties(properties);
			Items.GetProperties(properties);
		}

		/// <summary>
		/// Reads container properties from some <see cref="XmlProperties"/>.
		/// </summary>
		/// <param name="properties">The XmlProperties to read the container properties from.</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			Items.SetProperties(properties);
		}

		/// <summary>
		/// Gets a collection of roster items available to the client.
		/// </summary>
		public RosterItems Items
		{
			get { return _items; }
		}
	}
}
