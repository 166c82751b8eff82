/*
 * A list-view row for a user owner of a managed roster. It shows the user part of the owner's JID
 * with the User image (index 0).
 */
using System.Windows.Forms;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public class ManagedRosterOwnerUserListViewItem : ManagedRosterOwnerListViewItem
	{
		#region Constructors
		
		public ManagedRosterOwnerUserListViewItem(ManagedRosterUserOwner owner)
		{
			this.ManagedRosterOwner = owner;
		}
		
		#endregion
		
		#region Public Properties
		protected override ManagedRosterOwnerListViewItem.ImageListIndexesEnum DisplayImage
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
				
				return ManagedRosterOwner.OwnerJID.UserName;
			}
		}
		#endregion
	}
}
