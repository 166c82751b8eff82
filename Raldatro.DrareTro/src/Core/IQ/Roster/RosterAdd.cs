using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Roster
{
	/// <summary>
	/// This request is used to add an entry to a Roster.
	/// </summary>
	public sealed class RosterAdd : IQSetPacket
	{
		private RosterItems _items;

		/// <summary>
		/// Create a new instance of the RosterAdd packet.
		/// </summary>
		public RosterAdd() : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
		}

		/// <summary>
		/// Create a new instance of the RosterAdd packet with
		/// the item that should be added.
		/// </summary>
		/// <param name="item">Item to be added to your roster</param>
		public RosterAdd(RosterItem item) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			// The caller's item is cloned so that the subscription and ask changes leave it
			// unchanged.
			RosterItem newItem = (RosterItem)item.Clone();

			newItem.Subscription = "none";
			newItem.Ask = "subscribe";

			_items.Add(newItem);
		}

		/// <summary>
		/// Create a new instance of the RosterAdd packet with
		/// a list of items to be added.
		/// </summary>
		public RosterAdd(RosterItems items) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			_items = items;
		}

		/// <summary>
		/// Create a new instance of the RosterAdd packet with
		/// an item with the specifed JID and name.
		/// </summary>
		/// <param name="JID">Jabber ID of the item that should be added</param>
		/// <param name="name">Name of the item that should be added</param>
		public RosterAdd(JabberID JID, string name) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			RosterItem newItem = _items.Add(JID, name, "none");
			newItem.Ask = "subscribe";
		}

		/// <summary>
		/// Create a new instance of the RosterAdd packet with
		/// an item with the specifed JID, name and group.
		/// </summary>
		/// <param name="JID">Jabber ID of the item that should be added</param>
		/// <param name="name">Name of the item that should be added</param>
		/// <param name="group">Group the item should be placed in</param>
		public RosterAdd(JabberID JID, string name, string group) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			_items.Add(JID, name, "none", "subscribe", group);
		}

		#region Get/Set Properties
		/// <summary>
		/// List of items to be added to the roster.
		/// </summary>
		public RosterItems Items
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this._items;
			}
		}
		#endregion

		#region Packet Overrides
		/// <summary>
		/// Create a blank instance of a RosterAdd
		/// </summary>
		/// <returns>The new instance</returns>
		public override Packet CreateInstance()
		{
			return new RosterAdd();
		}

		/// <summary>
		/// Not functional.
		/// </summary>
		/// <param name="XML">Not Functional</param>
		/// <returns>Not Functional</returns>
		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			return(false);
		}

		/// <summary>
		/// Insert this object's properties into the specified properties node.
		/// </summary>
		/// <param name="properties">Properties to insert into.</param>
		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties (properties);
			this.Items.GetProperties(properties);
		}

		/// <summary>
		/// Fill the properties of this object given a properties node.
		/// </summary>
		/// <param name="properties">The properties to skim.</param>
		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties (properties);
			this.Items.SetProperties(properties);
		}
		#endregion
	}
}
