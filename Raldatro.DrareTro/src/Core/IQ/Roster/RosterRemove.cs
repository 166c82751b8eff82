using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.Roster
{
	/// <summary>
	/// This request and response is used to remove an entry in
	/// a Roster.
	/// </summary>
	public class RosterRemove : IQSetPacket
	{
		private RosterItems _items;
		
		/// <summary>
		/// Create a new instance of the RosterRemove packet.
		/// </summary>
		public RosterRemove() : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
		}

		/// <summary>
		/// Create a new instance of the RosterRemove packet with
		/// the item that should be removed.
		/// </summary>
		/// <param name="item">Item to be removed from your roster</param>
		public RosterRemove(RosterItem item) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			// The caller's item is cloned so that setting the remove fields leaves it unchanged.
			RosterItem newItem = (RosterItem)item.Clone();

			newItem.Subscription = "remove";
			// Ask and Group are cleared so that the item sent carries only the JID, name and
			// remove subscription.
			newItem.Ask = string.Empty; //This is "okay" according to the roster spec, but why would we want to remove an ask attribute?
			newItem.Group = string.Empty;

			_items.Add(newItem);
		}

		/// <summary>
		/// Create a new instance of the RosterRemove packet with
		/// a list of items to be removed.
		/// </summary>
		public RosterRemove(RosterItems items) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			foreach (RosterItem item in items)
			{
				RosterItem newItem = (RosterItem)item.Clone();
				newItem.Subscription = "remove";
				newItem.Ask = string.Empty;
				newItem.Group = string.Empty;
				_items.Add(newItem);
			}
		}

		/// <summary>
		/// Create a new instance of the RosterRemove packet with
		/// an item with the specifed JID and name.
		/// </summary>
		/// <param name="JID">Jabber ID of the item that should be removed</param>
		/// <param name="name">Name of the item that should be removed</param>
		public RosterRemove(JabberID JID, string name) : base("jabber:iq:roster", typeof(IQResultResponse))
		{
			_items = new RosterItems();
			_items.Add(JID, name, "remove");
		}

		#region Get/Set Properties
		/// <summary>
		/// List of items to be removed from the roster.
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
		/// Create a blank instance of a RosterRemove
		/// </summary>
		/// <returns>The new instance</returns>
		public override Packet CreateInstance()
		{
			return new RosterRemove();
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
		/// <exception cref="XMLTraversalException">Thrown if this packet does not have an XML skeleton,
		/// Or the definition of the XML skeleton is not properly bound to the class definition
		/// so a required properties node or attribute node cannot be located.
		/// </exception>
		public override void GetProperties(System.Xml.XmlNode properties)
		{
			// The base properties are written first, then the items are added under the same node.
			base.GetProperties (properties);
			this.Items.GetProperties(properties);
		}


		/// <summary>
		/// Fill the properties of this object given a properties node.
		/// </summary>
		/// <param name="properties">The properties to skim.</param>
		/// <exception cref="XMLTraversalException">Thrown if this packet does not have an XML skeleton,
		/// Or the definition of the XML skeleton is not properly bound to the class definition
		/// so a required properties node or attribute node cannot be read from.
		/// </exception>
		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties (properties);
			this.Items.SetProperties(properties);
		}
		#endregion
	}

}
