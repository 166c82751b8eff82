#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion Using Directives

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
    /// <summary>
    /// Summary description for DatabaseInstallComplete.
    /// </summary>
    public class DatabaseInstallComplete : InstallStepControl
    {
        #region Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        internal Label Label1;
        internal Label Label2;

        #endregion Fields

        #region Constructors

        public DatabaseInstallComplete() : base()
        {
            //This call is required by the Windows Form Designer.
            InitializeComponent();
            //Add any initialization after the InitializeComponent() call
            this.PrimaryHeading = "Complete Database Installation";
            this.SecondaryHeading = "";
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Methods

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Label1 = new Label();
            this.Label2 = new Label();
            this.SuspendLayout();
            //
            //Label1
            //
            this.Label1.FlatStyle = FlatStyle.System;
            this.Label1.Location = new Point(8, 100);
            this.Label1.Name = "Label1";
            this.Label1.Size = new Size(488, 32);
            this.Label1.TabIndex = 2;
            this.Label1.Text = "After you click the finish button below, the DrareTro Server Installer will test the installer connection details and the DrareTro Server database connection details that you've provided.";
            //
            //Label2
            //
            this.Label2.FlatStyle = FlatStyle.System;
            this.Label2.Location = new Point(8, 140);
            this.Label2.Name = "Label2";
            this.Label2.Size = new Size(488, 24);
            this.Label2.TabIndex = 1;
            this.Label2.Text = "If the tests pass the installation of the database will begin.";
            //
            //DatabaseInstallComplete
            //
            this.AutoScaleDimensions = new SizeF(6.0f, 13.0f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.Label2);
            this.Name = "DatabaseInstallComplete";
            this.Size = new Size(504, 264);
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code
    }
}
