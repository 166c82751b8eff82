/*
 * Wraps a ManagedRoster as a child item of another roster; the roster's Name becomes the item's
 * JID, so mr must not be null.
 */
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public class ManagedRosterChildGroupItem : ManagedRosterItem
	{
		private ManagedRoster _mr;

		public ManagedRosterChildGroupItem(ManagedRoster mr) :
			base(mr.Name) 
		{
			_mr = mr;
		}

		public ManagedRoster Roster
		{
			get { return _mr; }
		}
	}
}
