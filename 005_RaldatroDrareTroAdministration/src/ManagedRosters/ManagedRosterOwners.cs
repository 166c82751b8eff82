using System.Collections;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration.ManagedRosters;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	/// <summary>
	/// Ordered list of roster owners built on CollectionBase. The indexer is read-only, so changes
	/// go through Add and Remove.
	/// </summary>
	public class ManagedRosterOwners : CollectionBase
	{
		public ManagedRosterOwners()
		{
			
		}

		public ManagedRosterOwners(ManagedRoster roster)
		{
		}

		public ManagedRosterOwners GetOwners(bool load)
		{
			return this;
		}

		public bool Contains(JabberID jid)
		{
			return false;
		}

		public ManagedRosterOwner this[int index]
		{
			get
			{
				return null;
			}
		}

		public void Add(ManagedRosterOwner mro)
		{
			
		}

		public void Remove(ManagedRosterOwner mro)
		{
			
		}
	}
}
