#region using directives

using Trace=raldatro.corlib.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Server.ServerCore.Data;
using raldatro.corlib;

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
