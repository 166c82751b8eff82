using System.Windows.Forms;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public class ManagedRosterOwnerRoleListViewItem : ManagedRosterOwnerListViewItem
	{
		#region Constructors
		
		/// <summary>
		/// Accepts only role owners and stores them through the base property.
		/// </summary>
		public ManagedRosterOwnerRoleListViewItem(ManagedRosterRoleOwner owner)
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
				
				// A role owner has no ID; its role's name is shown. Throws if no owner is set.
				return ((ManagedRosterRoleOwner)ManagedRosterOwner).Role.Name;
			}
		}
		#endregion
	}
}
