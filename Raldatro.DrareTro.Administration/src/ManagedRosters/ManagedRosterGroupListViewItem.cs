/*
 * A list-view row for a child group member of a managed roster. The row text is the user part of
 * the item's JID, the full JID is exposed through JabberID, and the image is the User index (0).
 */
using System.Windows.Forms;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public class ManagedRosterGroupListViewItem : ManagedRosterListViewItem
	{
		#region Constructors
		
		public ManagedRosterGroupListViewItem(ManagedRosterChildGroupItem item)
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
				
				return ManagedRosterItem.JID.UserName;
			}
		}
		#endregion
	}
}
