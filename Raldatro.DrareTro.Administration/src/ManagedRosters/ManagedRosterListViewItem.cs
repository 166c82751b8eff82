/*
 * Base list-view row for a managed roster item. Assigning ManagedRosterItem sets the row text from
 * the subclass's DisplayName and the image index from DisplayImage. Subclasses assign the item in
 * their constructors, because the overrides read it. The parameterless constructor leaves the text
 * and image unset.
 */
using System.Windows.Forms;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public abstract class ManagedRosterListViewItem : ListViewItem
	{
		#region Constructors
		
		public ManagedRosterListViewItem(){}
		public ManagedRosterListViewItem(ManagedRosterItem item)
		{
			ManagedRosterItem = item;
		}
		#endregion
		
		#region Public Properties
		
		public ManagedRosterItem ManagedRosterItem
		{
			get
			{
				return _managedRosterItem;
			}
			set
			{
				// Assigning the same item again skips the refresh. The field is stored before
				// DisplayName and DisplayImage are read, because those overrides read the item
				// through this property.
				if(_managedRosterItem == value)return;
				
				_managedRosterItem = value;
				Text = DisplayName;
				ImageIndex = (int)DisplayImage;
			}
		}

		/// <summary>
		/// The JabberID the ManagedRosterItem represents
		/// </summary>
		public abstract string JabberID{get;}
		#endregion
		
		#region Abstract Properties
		protected abstract ImageListIndexesEnum DisplayImage
		{
			get;
		}
		
		public abstract string DisplayName
		{
			get;
		}
		#endregion
		
		#region Private Fields
		private ManagedRosterItem _managedRosterItem;
		#endregion
		
		#region Private Types
		/// <summary>
		/// Each value is used directly as an index into the list view's image list.
		/// </summary>
		protected enum ImageListIndexesEnum
		{
			User = 0,
			Group = 1,
			Role = 2
		}
		#endregion
	}
}
