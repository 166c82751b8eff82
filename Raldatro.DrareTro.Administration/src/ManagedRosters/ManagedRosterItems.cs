using System.Collections;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;


namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	/// <summary>
	/// A container class for ManagedRosterItem's.
	/// </summary>
	public class ManagedRosterItems : CollectionBase
	{
        /// <summary>
        /// Create a blank ManagedRosterItem collection.
        /// </summary>
        public ManagedRosterItems()
        {
			
		}

        public ManagedRosterItems(ManagedRoster roster)
        {
            _roster = roster;
        }

        private ManagedRoster _roster;

        public ManagedRosterItems GetItems()
        {
            return this;
        }

        public ManagedRosterItem GetItemByID(int id)
        {
            foreach (ManagedRosterItem item in InnerList)
                if (item.ID == id)
                    return item;
            return null;
        }

        /// <summary>
        /// Records the nested group item the server created, from its result form.
        /// </summary>
        public void CreateServerGroup(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult result)
        {
            foreach (Raldatro.DrareTro.Core.Extensions.Data.DataItem item in result.Items)
            {
                ManagedRosterUserItem mri = new ManagedRosterUserItem(new JabberID(System.Convert.ToString(item.Fields[ManagedRoster.RosterGroupItemPackageNestedGroupJID].Value)), false);
                mri.SetID(System.Convert.ToInt32(item.Fields[ManagedRosterItem.ManagedRosterItemIDPackage].Value));
                this.Add(mri);
            }
        }

        /// <summary>
        /// The ManagedRosterItem at the specified index.
        /// </summary>
        public ManagedRosterItem Item(int index)
        {
			// Index-based access. CollectionBase keeps items in insertion order and does not
			// reject duplicates by itself.
			return (ManagedRosterItem)InnerList[index];
		}

        /// <summary>
		/// Locate a ManagedRosterItem by it's JabberID.
        /// The ManagedRosterItem with the specified JabberID.
		/// </summary>
        public ManagedRosterItem Item(JabberID jid) 
        {
			foreach (ManagedRosterItem item in InnerList)
				if (item.JID != null && item.JID.Equals(jid))
					return item;
			return null;
		}
		
        /// <summary>
		/// Whether a ManagedRosterItem with the specified JabberID exists within the collection.
        /// True: The ManagedRosterItem exists
        /// False: The ManagedRosterItem doesn't exist.
		/// </summary>
        /// <param name="jid">The JabberID to check for.</param>
        public bool Contains(JabberID jid)
		{
			return Item(jid) != null;
		}

        /// <summary>
        /// Add a <see cref="ManagedRosterItem"/> to the collection.
        /// </summary>
		/// <param name="mri">The <see cref="ManagedRosterItem"/> to add.</param>
        public void Add(ManagedRosterItem mri)
		{
			// An item the server does not have yet is added to the roster on the server.
			if (_roster != null && mri.ID == NewOrUpdatedPackets.NEW_ITEM)
				new DrareTroRosterMgmt(_roster.ManagedRosterFactory.SBConnection).addGroupMember(_roster, mri);
			InnerList.Add(mri);
		}
	    
        /// <summary>
		/// Remove a ManagedRosterItem from the collection.
        /// </summary>
        /// <param name="mri">The ManagedRosterItem to remove.</param>
	    public void Remove(ManagedRosterItem mri) 
		{
			InnerList.Remove(mri);
		}
	}
}
