using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
	/// <summary>
	/// Base page for the PropertyDialog; type is fixed at construction while Title and DataSource
	/// can change later.
	/// </summary>
	public class PropertyControl : AdminUserControlBase
	{
		/// <summary>
		/// Property Control types as shown in the PropertyDialog ListView
		/// </summary>
		public enum PropertyTypes
		{
			Filter,
			Generic, 
			Server, 
			User,
			ManagedRosterGlobal,
			ManagedRoster,
			ManagedRosterOwners,
			ManagedRosterMembers,
			UserRoles,
			Role,
			Policy,
			Logging,
			S2SConnection,
			S2SFilter,
			S2SFilters,
			MUCOccupant,
			MUCAffiliate,
			MUCGeneral,
			MUCAdvanced,
			MUCDefaultRoom
		};

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Static and writable, so changing it alters the title of every page later built without
		/// an explicit title.
		/// </summary>
		public static string DefaultTitle = "General";
		private string _title;
		private object _dataSource;
		private PropertyTypes _propertyType;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PropertyControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "PropertyControl";
			this.Size = new System.Drawing.Size(390, 400);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Constructor for default PropertyType.Generic and Title "General"
		/// </summary>
		public PropertyControl( ) : this( PropertyTypes.Generic, PropertyControl.DefaultTitle )
		{

		}

		/// <summary>
		/// Constructor for default PropertyType.Generic
		/// </summary>
		/// <param name="title">Title of Control</param>
		public PropertyControl( string title ) : this( PropertyTypes.Generic, title )
		{
		}

		/// <summary>
		/// Constructor for default Title = "General"
		/// </summary>
		/// <param name="propertyType">Type of Property Control</param>
		public PropertyControl( PropertyTypes propertyType ) : this( propertyType, PropertyControl.DefaultTitle )
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="propertyType">Type of Property Control</param>
		/// <param name="title">Title of Control</param>
		public PropertyControl( PropertyTypes propertyType, string title )
		{
			InitializeComponent();

			// Type has no setter, so the value given here holds for the life of the page.
			_propertyType = propertyType;
			_title = title;

			// The designer sets Size to 390x400 in InitializeComponent, so this must run after it;
			// the page then cannot shrink below its designed size.
			this.MinimumSize = this.Size;
		}

		#region Public Methods and Properties
		/// <summary>
		/// Title of Property Control
		/// </summary>
		public string Title
		{
			get{ return _title; }
			set{ _title = value; }
		}
	
		/// <summary>
		/// Indicates if the Control is valid for Setting and Applying Updated property values
		/// </summary>
		public virtual bool IsValid
		{
			// Pages that need input checks override this; the base page always reports valid.
			get { return true; }
		}

		/// <summary>
		/// Allows inherittors to enable the "Apply" Button from event handlers
		/// </summary>
		protected void EnableApply( )
		{
			// ParentForm is null until the page is placed on a form, and may be a different form
			// type, so the call does nothing when not hosted in a PropertyDialog.
			Forms.PropertyDialog dialog = this.ParentForm as Forms.PropertyDialog;
			if ( dialog != null )
				dialog.EnableApply( );
		}

		/// <summary>
		/// Allows inherittors to retrieve a reference to the "OK" Button from event handlers
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		protected System.Windows.Forms.Button OKButton
		{
			get
			{
				// Returns null when the page is not hosted in a PropertyDialog, so callers must
				// check before using the button.
				Forms.PropertyDialog dialog = this.ParentForm as Forms.PropertyDialog;
				if ( dialog != null )
					return dialog.OKButton;
				else
					return null;
			}
		}

		/// <summary>
		/// Allows inherittors to retrieve a reference to the "Apply" Button from event handlers
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		protected System.Windows.Forms.Button ApplyButton
		{
			get
			{
				Forms.PropertyDialog dialog = this.ParentForm as Forms.PropertyDialog;
				if ( dialog != null )
					return dialog.ApplyButton;
				else
					return null;
			}
		}

		/// <summary>
		/// Allows inherittors to retrieve a reference to the "Cancel" Button from event handlers
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
		protected System.Windows.Forms.Button CancelButton
		{
			get
			{
				// The dialog exposes its Cancel button as CancelDialogButton, so this property
				// maps to that member rather than a like-named one.
				Forms.PropertyDialog dialog = this.ParentForm as Forms.PropertyDialog;
				if ( dialog != null )
					return dialog.CancelDialogButton;
				else
					return null;
			}
		}

		/// <summary>
		/// Property Type of this Control
		/// </summary>
		public PropertyTypes PropertyType { get { return _propertyType; } }

		/// <summary>
		/// Object to retrieve property values from and apply edits to
		/// </summary>
		public virtual object DataSource 
		{
			// No change notice is raised, so pages that override this must reload their fields
			// themselves when a new object is set.
			get{ return _dataSource; }
			set{ _dataSource = value; }
		}

		/// <summary>
		/// Called when the user clicks the "Cancel" Button to handle any necessary cleanup.
		/// </summary>
		public virtual void OnCancel( )
		{
		}

		/// <summary>
		/// Called when the user clicks the "OK" (accept) Button to handle any final actions 
		/// (most often performing the same action as "Apply") before the dialog closes.
		/// </summary>
		public virtual void OnOk( )
		{
		}

		/// <summary>
		/// Called when the user clicks the "Apply" Button.  Handel "saving" and any 
		/// updates locally and on the server.
		/// </summary>
		public virtual void OnApply( )
		{
		}

		#endregion
	}
}
