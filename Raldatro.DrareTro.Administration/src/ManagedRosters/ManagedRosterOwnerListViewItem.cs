/*
 * Base list-view row for a managed roster owner. It mirrors the item rows: assigning
 * ManagedRosterOwner sets the text from the subclass's DisplayName and the image from
 * DisplayImage. Owner subclasses set the owner in their constructors.
 */
using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	public abstract class ManagedRosterOwnerListViewItem : ListViewItem
	{
		#region Constructors
		
		public ManagedRosterOwnerListViewItem(){}
		public ManagedRosterOwnerListViewItem(ManagedRosterOwner owner)
		{
			ManagedRosterOwner = owner;
		}
		#endregion
		
		#region Public Properties
		public ManagedRosterOwner ManagedRosterOwner
		{
			get
			{
				return _managedRosterOwner;
			}
			set
			{
				// Assigning the same owner again does nothing. The owner is stored first, so
				// DisplayName and DisplayImage can read it.
				if(_managedRosterOwner == value)return;
				
				_managedRosterOwner = value;
				Text = DisplayName;
				ImageIndex = (int)DisplayImage;
			}
		}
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
		private ManagedRosterOwner _managedRosterOwner;
		#endregion
		
		#region Private Types
		/// <summary>
		/// Each value is an index into the list view's image list: 0, 1 or 2.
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
