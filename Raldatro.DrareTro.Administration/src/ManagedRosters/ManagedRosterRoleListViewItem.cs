/*
 * A list-view row for a role member of a managed roster. It shows the role's name with the User
 * image (index 0), while JabberID still gives the item's full JID.
 */
using System.Windows.Forms;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public class ManagedRosterRoleListViewItem : ManagedRosterListViewItem
	{
		#region Constructors
		
		public ManagedRosterRoleListViewItem(ManagedRosterRoleItem item)
		{
			this.ManagedRosterItem = item;
		}
		
		#endregion
		
		#region Public Properties
		
		public override string JabberID
		{
			get
			{
				return ManagedRosterItem.JID.ToString();
			}
		}
		
		protected override ManagedRosterListViewItem.ImageListIndexesEnum DisplayImage
		{
			get
			{
				return ImageListIndexesEnum.User;
			}
		}
		
		public override string DisplayName
		{
			get
			{
				// A role item has no ID; its role's name is shown.
				return ((ManagedRosterRoleItem)ManagedRosterItem).Role.Name;
			}
		}
		#endregion
	}
}
