namespace Raldatro.DrareTro.Administration.ManagedRosters
{
    using System.Windows.Forms;
    using Raldatro.DrareTro.Core.Extensions.Data.Forms;
    using Raldatro.DrareTro.Core.Extensions.Data.Fields;

    /// <summary>
    /// Adds Label2 at y = 32, below the base's Label1 at y = 8. The base constructor runs first, so
    /// Label1 already exists when this InitializeComponent runs.
    /// </summary>
    public class DrareTroManagedRosterGlobalSettingsControl : ManagedRosterGlobalSettingsControlBase
    {
        public DrareTroManagedRosterGlobalSettingsControl()
        {
            //This call is required by the Windows.Forms Designer.
            InitializeComponent();
            //Add any initialization after the InitializeComponent() call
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
        internal System.Windows.Forms.Label Label2;

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.Label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            //Label2
            //
            this.Label2.Location = new System.Drawing.Point(8, 32);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(280, 16);
            this.Label2.TabIndex = 1;
            //
            //DrareTroManagedRosterGlobalSettingsControl
            //
            this.Controls.Add(this.Label2);
            this.Name = "DrareTroManagedRosterGlobalSettingsControl";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Delegates to the base, whose DataBind has no body, so binding a form leaves both labels
        /// unchanged.
        /// </summary>
        public override void DataBind(DataForm frm)
        {
            base.DataBind(frm);
        }
    }
}
