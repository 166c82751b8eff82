/*
 * Holds the owners of a managed roster in a list. When the collection was built with a roster,
 * adding an owner whose ID marks it as new first registers it on the server, while removing only
 * changes the local list.
 */
using System.Collections;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration.ManagedRosters;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public class ManagedRosterOwners : CollectionBase
	{
		public ManagedRosterOwners()
		{
			
		}

		public ManagedRosterOwners(ManagedRoster roster)
		{
			_roster = roster;
		}

		private ManagedRoster _roster;

		/// <summary>
		/// The load flag is not read; the same instance is returned.
		/// </summary>
		public ManagedRosterOwners GetOwners(bool load)
		{
			return this;
		}

		public bool Contains(JabberID jid)
		{
			// Owners are matched by JID equality, skipping any owner whose JID is null.
			foreach (ManagedRosterOwner owner in InnerList)
				if (owner.OwnerJID != null && owner.OwnerJID.Equals(jid))
					return true;
			return false;
		}

		public ManagedRosterOwner this[int index]
		{
			get
			{
				return (ManagedRosterOwner)InnerList[index];
			}
		}

		/// <summary>
		/// If the server call throws, the owner is never added to the local list.
		/// </summary>
		public void Add(ManagedRosterOwner mro)
		{
			// An owner the server does not have yet is added to the roster on the server.
			if (_roster != null && mro.ManagedGroupOwnerID == NewOrUpdatedPackets.NEW_ITEM)
				new DrareTroRosterMgmt(_roster.ManagedRosterFactory.SBConnection).addGroupOwner(_roster, mro);
			InnerList.Add(mro);
		}

		public void Remove(ManagedRosterOwner mro)
		{
			InnerList.Remove(mro);
		}
	}
}
