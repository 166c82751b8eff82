#region

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
    /// <summary>
    /// Summary description for OracleDatabaseInstallMethod.
    /// </summary>
    public class OracleDatabaseInstallMethod : InstallStepControl
    {
        #region Fields (10)

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        internal Label Label3;
        internal RadioButton NoTablespaceOption;
        internal Label Label1;
        internal RadioButton UseExistingOption;
        internal Label lblManualDescription;
        internal Label lblAutomatedDescription;
        internal Label Label2;
        internal RadioButton AutomatedOption;
        internal RadioButton ManualOption;

        #endregion Fields

        #region Constructors (1)

        public OracleDatabaseInstallMethod()
            : base()
        {
            //This call is required by the Windows Form Designer.
            InitializeComponent();
            //Add any initialization after the InitializeComponent() call
            this.PrimaryHeading = "Oracle Database Install Method";
            this.SecondaryHeading = "Choose Your Preferred Method of Database Installation";
        }

        #endregion Constructors

        #region Methods (4)

        // Public Methods (3) 

        public override void FillContext(Raldatro.DrareTro.Server.Utilities.Install.InstallOptions options)
        {
            if (this.AutomatedOption.Checked)
            {
                options.Database.OracleInstallType = Raldatro.DrareTro.Server.Utilities.Install.DBOracleInstallTypeEnum.Automated;

            }
            else if (this.ManualOption.Checked)
            {
                options.Database.OracleInstallType = Raldatro.DrareTro.Server.Utilities.Install.DBOracleInstallTypeEnum.Manual;
            }
            else if (this.UseExistingOption.Checked)
            {
                options.Database.OracleInstallType = Raldatro.DrareTro.Server.Utilities.Install.DBOracleInstallTypeEnum.Existing;
            }
            else if (this.NoTablespaceOption.Checked)
            {
                options.Database.OracleInstallType = Raldatro.DrareTro.Server.Utilities.Install.DBOracleInstallTypeEnum.NoTablespace;
            }
        }

        public override bool GetIsDisplayable(Raldatro.DrareTro.Server.Utilities.Install.InstallOptions options)
        {
            return options.Database.Provider == Raldatro.DrareTro.Server.Utilities.Install.DBProviderEnum.Oracle9i10g;
        }

        public override void PreIntialize(Raldatro.DrareTro.Server.Utilities.Install.InstallOptions options)
        {
            if (options.UpdateType == Raldatro.DrareTro.Server.Utilities.Install.Configuration.UpdateTypeEnum.FreshInstall)
            {
                options.Database.MachineName = "OracleService";
                options.Database.ServiceAuthInfo.UserName = "";
            }

            switch (options.Database.OracleInstallType)
            {
                case Raldatro.DrareTro.Server.Utilities.Install.DBOracleInstallTypeEnum.Automated:
                    AutomatedOption.Checked = true;
                    break;

                case Raldatro.DrareTro.Server.Utilities.Install.DBOracleInstallTypeEnum.Manual:
                    ManualOption.Checked = true;
                    break;

                case Raldatro.DrareTro.Server.Utilities.Install.DBOracleInstallTypeEnum.Existing:
                    UseExistingOption.Checked = true;
                    break;

                case Raldatro.DrareTro.Server.Utilities.Install.DBOracleInstallTypeEnum.NoTablespace:
                    NoTablespaceOption.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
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
            ComponentResourceManager d = new ComponentResourceManager(typeof(OracleDatabaseInstallMethod));
            this.Label3 = new Label();
            this.NoTablespaceOption = new RadioButton();
            this.Label1 = new Label();
            this.UseExistingOption = new RadioButton();
            this.lblManualDescription = new Label();
            this.lblAutomatedDescription = new Label();
            this.Label2 = new Label();
            this.AutomatedOption = new RadioButton();
            this.ManualOption = new RadioButton();
            this.SuspendLayout();
            //
            //Label3
            //
            this.Label3.Location = new Point(128, 124);
            this.Label3.Name = "Label3";
            this.Label3.Size = new Size(368, 40);
            this.Label3.TabIndex = 13;
            this.Label3.Text = d.GetString("Label3.Text");
            //
            //NoTablespaceOption
            //
            this.NoTablespaceOption.FlatStyle = FlatStyle.System;
            this.NoTablespaceOption.Location = new Point(16, 116);
            this.NoTablespaceOption.Name = "NoTablespaceOption";
            this.NoTablespaceOption.Size = new Size(104, 24);
            this.NoTablespaceOption.TabIndex = 12;
            this.NoTablespaceOption.Text = "No Tablespace";
            //
            //Label1
            //
            this.Label1.Location = new Point(128, 220);
            this.Label1.Name = "Label1";
            this.Label1.Size = new Size(368, 24);
            this.Label1.TabIndex = 17;
            this.Label1.Text = "Use an existing DrareTro database.";
            //
            //UseExistingOption
            //
            this.UseExistingOption.FlatStyle = FlatStyle.System;
            this.UseExistingOption.Location = new Point(16, 212);
            this.UseExistingOption.Name = "UseExistingOption";
            this.UseExistingOption.Size = new Size(104, 24);
            this.UseExistingOption.TabIndex = 16;
            this.UseExistingOption.Text = "Use Existing";
            //
            //lblManualDescription
            //
            this.lblManualDescription.Location = new Point(128, 172);
            this.lblManualDescription.Name = "lblManualDescription";
            this.lblManualDescription.Size = new Size(368, 32);
            this.lblManualDescription.TabIndex = 15;
            this.lblManualDescription.Text = "You will need to manually create the DrareTro Server database objects using the set of provided scripts.";
            //
            //lblAutomatedDescription
            //
            this.lblAutomatedDescription.Location = new Point(128, 76);
            this.lblAutomatedDescription.Name = "lblAutomatedDescription";
            this.lblAutomatedDescription.Size = new Size(368, 40);
            this.lblAutomatedDescription.TabIndex = 11;
            this.lblAutomatedDescription.Text = d.GetString("lblAutomatedDescription.Text");
            //
            //Label2
            //
            this.Label2.FlatStyle = FlatStyle.System;
            this.Label2.Location = new Point(8, 20);
            this.Label2.Name = "Label2";
            this.Label2.Size = new Size(480, 32);
            this.Label2.TabIndex = 9;
            this.Label2.Text = "Please select the installation method below to install the DrareTro Server database into your Oracle 9i or 10g database server.";
            //
            //AutomatedOption
            //
            this.AutomatedOption.Checked = true;
            this.AutomatedOption.FlatStyle = FlatStyle.System;
            this.AutomatedOption.Location = new Point(16, 68);
            this.AutomatedOption.Name = "AutomatedOption";
            this.AutomatedOption.Size = new Size(104, 24);
            this.AutomatedOption.TabIndex = 10;
            this.AutomatedOption.TabStop = true;
            this.AutomatedOption.Text = "Automated";
            //
            //ManualOption
            //
            this.ManualOption.FlatStyle = FlatStyle.System;
            this.ManualOption.Location = new Point(16, 164);
            this.ManualOption.Name = "ManualOption";
            this.ManualOption.Size = new Size(104, 24);
            this.ManualOption.TabIndex = 14;
            this.ManualOption.Text = "Manual";
            //
            //OracleDatabaseInstallMethod
            //
            this.AutoScaleDimensions = new SizeF(6.0f, 13.0f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.NoTablespaceOption);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.UseExistingOption);
            this.Controls.Add(this.lblManualDescription);
            this.Controls.Add(this.lblAutomatedDescription);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.AutomatedOption);
            this.Controls.Add(this.ManualOption);
            this.Name = "OracleDatabaseInstallMethod";
            this.Size = new Size(504, 264);
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code
    }
}
