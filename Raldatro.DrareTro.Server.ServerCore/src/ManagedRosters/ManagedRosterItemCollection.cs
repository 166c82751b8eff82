/*
 * Adds managed roster items to the inherited list while holding a lock on its SyncRoot, which is
 * released in finally even if the add throws.
 */
#region using directives

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Server.ServerCore.Data;

#endregion


namespace Raldatro.DrareTro.Server.ServerCore.ManagedRosters
{
	public class ManagedRosterItemCollection : RosterItems
	{
		public void Add (ManagedRosterItem item)
		{
			System.Threading.Monitor.Enter(List.SyncRoot);
			try
			{
				List.Add (item);
			}
			finally
			{
				System.Threading.Monitor.Exit (List.SyncRoot);
			}
		}
	}
}
