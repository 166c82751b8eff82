#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion Using Directives

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
    /// <summary>
    /// Summary description for DatabaseServerType.
    /// </summary>
    public class DatabaseServerType : InstallStepControl
    {
        #region Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        internal RadioButton radOracle;
        internal RadioButton radMSSQL2000;
        internal Label Label1;
        internal RadioButton radPostgre;
        internal RadioButton radMySQL;

        #endregion Fields

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radOracle = new RadioButton();
            this.radMSSQL2000 = new RadioButton();
            this.Label1 = new Label();
            this.radPostgre = new RadioButton();
            this.radMySQL = new RadioButton();
            this.SuspendLayout();
            //
            //radOracle
            //
            this.radOracle.FlatStyle = FlatStyle.System;
            this.radOracle.Location = new Point(24, 121);
            this.radOracle.Name = "radOracle";
            this.radOracle.Size = new Size(472, 24);
            this.radOracle.TabIndex = 2;
            this.radOracle.Text = "Oracle 9i/10g";
            //
            //radMSSQL2000
            //
            this.radMSSQL2000.Checked = true;
            this.radMSSQL2000.FlatStyle = FlatStyle.System;
            this.radMSSQL2000.Location = new Point(24, 97);
            this.radMSSQL2000.Name = "radMSSQL2000";
            this.radMSSQL2000.Size = new Size(472, 24);
            this.radMSSQL2000.TabIndex = 1;
            this.radMSSQL2000.TabStop = true;
            this.radMSSQL2000.Text = "Microsoft SQL Server 2000/2005, MSDE 2000, Microsoft SQL Express 2005";
            //
            //Label1
            //
            this.Label1.FlatStyle = FlatStyle.System;
            this.Label1.Location = new Point(8, 71);
            this.Label1.Name = "Label1";
            this.Label1.Size = new Size(488, 23);
            this.Label1.TabIndex = 0;
            this.Label1.Text = "Choose the type of database server where you will be installing the DrareTro Database.";
            //
            //radPostgre
            //
            this.radPostgre.FlatStyle = FlatStyle.System;
            this.radPostgre.Location = new Point(24, 145);
            this.radPostgre.Name = "radPostgre";
            this.radPostgre.Size = new Size(472, 24);
            this.radPostgre.TabIndex = 3;
            this.radPostgre.Text = "PostgreSQL 8.0.x (not 8.1)";
            //
            //radMySQL
            //
            this.radMySQL.FlatStyle = FlatStyle.System;
            this.radMySQL.Location = new Point(24, 169);
            this.radMySQL.Name = "radMySQL";
            this.radMySQL.Size = new Size(472, 24);
            this.radMySQL.TabIndex = 4;
            this.radMySQL.Text = "MySQL 5.0+";
            //
            //DatabaseServerType
            //
            this.AutoScaleDimensions = new SizeF(6.0f, 13.0f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.radMySQL);
            this.Controls.Add(this.radPostgre);
            this.Controls.Add(this.radOracle);
            this.Controls.Add(this.radMSSQL2000);
            this.Controls.Add(this.Label1);
            this.Name = "DatabaseServerType";
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code

        #region Constructors

        public DatabaseServerType()
        {
            //This call is required by the Windows Form Designer.
            InitializeComponent();
            //Add any initialization after the InitializeComponent() call
            this.PrimaryHeading = "Database Server Selection";
            this.SecondaryHeading = "Choose Your Database Server Type";
        }

        #endregion Constructors

        #region Methods

        public override void PreIntialize(Raldatro.DrareTro.Server.Utilities.Install.InstallOptions options)
        {
            switch (options.Database.Provider)
            {
                case Raldatro.DrareTro.Server.Utilities.Install.DBProviderEnum.MSSQL2000:
                    radMSSQL2000.Checked = true;
                    break;
                case Raldatro.DrareTro.Server.Utilities.Install.DBProviderEnum.Oracle9i10g:
                    radOracle.Checked = true;
                    break;
                case Raldatro.DrareTro.Server.Utilities.Install.DBProviderEnum.MySQL:
                    radMySQL.Checked = true;
                    break;
                case Raldatro.DrareTro.Server.Utilities.Install.DBProviderEnum.PostgreSQL:
                    radPostgre.Checked = true;
                    break;
            }
        }

        public override void PostIntialize()
        {
            NextEnabled = true;
        }

        public override void FillContext(Raldatro.DrareTro.Server.Utilities.Install.InstallOptions options)
        {
            if (radMSSQL2000.Checked)
            {
                options.Database.Provider = Raldatro.DrareTro.Server.Utilities.Install.DBProviderEnum.MSSQL2000;
            }
            else if (radOracle.Checked)
            {
                options.Database.Provider = Raldatro.DrareTro.Server.Utilities.Install.DBProviderEnum.Oracle9i10g;
                options.Database.AdminAuthInfo.UserName = "sys";
            }
            else if (radMySQL.Checked)
            {
                options.Database.Provider = Raldatro.DrareTro.Server.Utilities.Install.DBProviderEnum.MySQL;
            }
            else if (radPostgre.Checked)
            {
                options.Database.Provider = Raldatro.DrareTro.Server.Utilities.Install.DBProviderEnum.PostgreSQL;
            }
        }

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
    }
}
