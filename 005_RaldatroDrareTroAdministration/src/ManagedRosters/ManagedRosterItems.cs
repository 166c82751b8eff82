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

        /// <summary>
        /// The ManagedRosterItem at the specified index.
        /// </summary>
        public ManagedRosterItem Item(int index)
        {
			// Index-based access. CollectionBase keeps items in insertion order and does not
			// reject duplicates by itself.
			return null;
		}

        /// <summary>
		/// Locate a ManagedRosterItem by it's JabberID.
        /// The ManagedRosterItem with the specified JabberID.
		/// </summary>
        public ManagedRosterItem Item(JabberID jid) 
        { 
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
			return false; 
		}

        /// <summary>
        /// Add a <see cref="ManagedRosterItem"/> to the collection.
        /// </summary>
		/// <param name="mri">The <see cref="ManagedRosterItem"/> to add.</param>
        public void Add(ManagedRosterItem mri)
		{
			
		}
	    
        /// <summary>
		/// Remove a ManagedRosterItem from the collection.
        /// </summary>
        /// <param name="mri">The ManagedRosterItem to remove.</param>
	    public void Remove(ManagedRosterItem mri) 
		{
			
		}
	}
}
