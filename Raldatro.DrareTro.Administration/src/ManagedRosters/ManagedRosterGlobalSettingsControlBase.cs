namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	/// <summary>
	/// Base for managed-roster settings panels. Subclasses override DataBind and ForceValidate, and
	/// call OnEnableApply when input changes.
	/// </summary>
	public class ManagedRosterGlobalSettingsControlBase : System.Windows.Forms.UserControl
	{
		public ManagedRosterGlobalSettingsControlBase()
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();

			//Add any initialization after the InitializeComponent() call
		}

		public delegate void EnableApplyEventHandler();
		public event EnableApplyEventHandler EnableApply;

		/// <summary>
		/// Does nothing while no handler is attached.
		/// </summary>
		protected virtual void OnEnableApply()
		{
			if (EnableApply != null)
			{
				EnableApply();
			}
		}
		//UserControl overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!(components == null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		internal System.Windows.Forms.Label Label1;

		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			this.Label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			//Label1
			//
			this.Label1.Location = new System.Drawing.Point(8, 8);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(280, 16);
			this.Label1.TabIndex = 0;
			//
			//ManagedRosterGlobalSettingsControlBase
			//
			this.Controls.Add(this.Label1);
			this.Name = "ManagedRosterGlobalSettingsControlBase";
			this.Size = new System.Drawing.Size(296, 200);
			this.ResumeLayout(false);
		}

		public virtual void DataBind(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm frm)
		{
		}
		/// <summary>
		/// The base has no settings of its own to check, so it reports them valid.
		/// </summary>
		public virtual bool ForceValidate()
		{
			return true;
		}
	}
}
