/*
 * A wizard page that chooses how the PostgreSQL database is set up, using three radio buttons:
 * Automated, Manual or Use Existing. GetIsDisplayable shows it only for the PostgreSQL provider.
 * PreIntialize sets local connection defaults on a fresh install and checks the radio that matches
 * the stored PostgreInstallType. FillContext maps the checked radio back to that enum.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// Wizard page that picks how the PostgreSQL database is set up and writes the choice to
	/// InstallOptions.Database.PostgreInstallType.
	/// </summary>
	public class PostgreDatabaseInstallMethod : InstallStepControl
	{
		#region Controls

		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.Label Label1;
		internal System.Windows.Forms.RadioButton UseExistingOption;
		internal System.Windows.Forms.Label lblManualDescription;
		internal System.Windows.Forms.Label lblAutomatedDescription;
		internal System.Windows.Forms.Label Label2;
		internal System.Windows.Forms.RadioButton AutomatedOption;
		internal System.Windows.Forms.RadioButton ManualOption;

		#endregion

		public PostgreDatabaseInstallMethod()
		{
			InitializeComponent();

			PrimaryHeading = "PostgreSQL Database Install Method";
			SecondaryHeading = "Choose Your Preferred Method of Database Installation";

			return;
		}

		/// <summary>
		/// Shown only when PostgreSQL is the chosen provider.
		/// </summary>
		public override bool GetIsDisplayable(InstallOptions options)
		{
			// Example: any provider other than PostgreSQL returns false.
			return options.Database.Provider == DBProviderEnum.PostgreSQL;
		}

		public override void PreIntialize(InstallOptions options)
		{
			// On an update the machine name and service user are overwritten with fixed values
			// before the page shows.
			if (options.UpdateType == UpdateTypeEnum.FreshInstall)
			{
				// Only FreshInstall takes this branch. These two values are rewritten on each
				// call, so any earlier entry for them is replaced, while other update types keep
				// what is stored.
				options.Database.MachineName = "localhost";
				options.Database.ServiceAuthInfo.UserName = "draretro";
			}

			// A value outside the three cases leaves the designer default, Automated, checked.
			switch (options.Database.PostgreInstallType)
			{
				case DBPostgreInstallTypeEnum.Automated:
					AutomatedOption.Checked = true;
					break;

				case DBPostgreInstallTypeEnum.Manual:
					// Checking this radio unchecks the designer default, Automated, because all
					// three radios sit directly in the page's Controls and so form one group.
					ManualOption.Checked = true;
					break;

				case DBPostgreInstallTypeEnum.Existing:
					UseExistingOption.Checked = true;
					break;
			}

			return;
		}

		public override void FillContext(InstallOptions options)
		{
			// The radio buttons share one container, so at most one is checked; if none is, the
			// stored install type stays as it was.
			if (AutomatedOption.Checked)
			{
				options.Database.PostgreInstallType = DBPostgreInstallTypeEnum.Automated;
			}
			else if (ManualOption.Checked)
			{
				options.Database.PostgreInstallType = DBPostgreInstallTypeEnum.Manual;
			}
			else if (UseExistingOption.Checked)
			{
				options.Database.PostgreInstallType = DBPostgreInstallTypeEnum.Existing;
			}

			return;
		}

		#region Dispose/Init Support

		protected override void Dispose(bool disposing)
		{
			// The container is freed only on an explicit Dispose call; with disposing false only
			// the base cleanup runs.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
			return;
		}

		/// <summary>
		/// Automated starts checked. The rows at y 93, 141 and 189 pair each radio at x 28 with its
		/// description label at x 128.
		/// </summary>
		private void InitializeComponent()
		{
			this.Label1 = new System.Windows.Forms.Label();
			this.UseExistingOption = new System.Windows.Forms.RadioButton();
			this.lblManualDescription = new System.Windows.Forms.Label();
			this.lblAutomatedDescription = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.AutomatedOption = new System.Windows.Forms.RadioButton();
			this.ManualOption = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			//
			//Label1
			//
			this.Label1.Location = new System.Drawing.Point(128, 194);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(368, 24);
			this.Label1.TabIndex = 6;
			this.Label1.Text = "Use an existing DrareTro database.";
			//
			//UseExistingOption
			//
			this.UseExistingOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.UseExistingOption.Location = new System.Drawing.Point(28, 189);
			this.UseExistingOption.Name = "UseExistingOption";
			this.UseExistingOption.Size = new System.Drawing.Size(94, 24);
			this.UseExistingOption.TabIndex = 5;
			this.UseExistingOption.Text = "Use Existing";
			//
			//lblManualDescription
			//
			this.lblManualDescription.Location = new System.Drawing.Point(128, 146);
			this.lblManualDescription.Name = "lblManualDescription";
			this.lblManualDescription.Size = new System.Drawing.Size(368, 32);
			this.lblManualDescription.TabIndex = 4;
			this.lblManualDescription.Text = "You will need to manually create the DrareTro Server database objects using the se" +
				"t of provided scripts.";
			//
			//lblAutomatedDescription
			//
			this.lblAutomatedDescription.Location = new System.Drawing.Point(128, 98);
			this.lblAutomatedDescription.Name = "lblAutomatedDescription";
			this.lblAutomatedDescription.Size = new System.Drawing.Size(368, 40);
			this.lblAutomatedDescription.TabIndex = 2;
			this.lblAutomatedDescription.Text = "The Installer will create the DrareTro Server database and all required objects in" +
				"cluding tablespace, application user, tables, and stored procedures.";
			//
			//Label2
			//
			this.Label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Label2.Location = new System.Drawing.Point(8, 44);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(480, 32);
			this.Label2.TabIndex = 0;
			this.Label2.Text = "Please select the installation method below to install the DrareTro Server databas" +
				"e into your Postgre 8 database server.";
			//
			//AutomatedOption
			//
			this.AutomatedOption.Checked = true;
			this.AutomatedOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AutomatedOption.Location = new System.Drawing.Point(28, 93);
			this.AutomatedOption.Name = "AutomatedOption";
			this.AutomatedOption.Size = new System.Drawing.Size(94, 24);
			this.AutomatedOption.TabIndex = 1;
			this.AutomatedOption.TabStop = true;
			this.AutomatedOption.Text = "Automated";
			//
			//ManualOption
			//
			this.ManualOption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ManualOption.Location = new System.Drawing.Point(28, 141);
			this.ManualOption.Name = "ManualOption";
			this.ManualOption.Size = new System.Drawing.Size(94, 24);
			this.ManualOption.TabIndex = 3;
			this.ManualOption.Text = "Manual";
			//
			//PostgreDatabaseInstallMethod
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.UseExistingOption);
			this.Controls.Add(this.lblManualDescription);
			this.Controls.Add(this.lblAutomatedDescription);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.AutomatedOption);
			this.Controls.Add(this.ManualOption);
			this.Name = "PostgreDatabaseInstallMethod";
			this.ResumeLayout(false);

			return;
		}

		#endregion
	}
}
