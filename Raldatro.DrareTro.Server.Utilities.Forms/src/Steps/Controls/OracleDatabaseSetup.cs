/*
 * Shows an install-wizard step with Oracle setup steps, and only for the Oracle9i10g provider when
 * the Oracle install type is not Existing. PreIntialize saves the install directory. The readme
 * link handler later uses that directory to open the readme through the shell, so PreIntialize
 * must run before a click; otherwise the saved directory is still its empty default.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	public partial class OracleDatabaseSetup : InstallStepControl
	{

		#region Fields


		private string _installDir = string.Empty;

		#endregion

		#region Methods

		public OracleDatabaseSetup()
		{
			InitializeComponent();
			this.PrimaryHeading = @"Oracle Database Setup";
			this.SecondaryHeading = @"Create Oracle Database and Configure TNS";
			this.lnkOracleSetupReadme.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkOracleSetupReadme_LinkClicked);
		}

		public override bool GetIsDisplayable(InstallOptions options)
		{
			// For example, Oracle9i10g with install type Existing hides this step.
			return (options.Database.Provider == DBProviderEnum.Oracle9i10g) && !(options.Database.OracleInstallType == DBOracleInstallTypeEnum.Existing);
		}

		public override void PreIntialize(InstallOptions options)
		{
			_installDir = options.InstallDirectory;
		}

		private void lnkOracleSetupReadme_LinkClicked(System.Object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process oProcess = new System.Diagnostics.Process();

			// The readme file named below is looked up relative to this working directory.
			oProcess.StartInfo.WorkingDirectory = System.IO.Path.Combine(_installDir, @"Database\Oracle");
			oProcess.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
			oProcess.StartInfo.RedirectStandardOutput = false;
			oProcess.StartInfo.ErrorDialog = true;
			oProcess.StartInfo.Arguments = null;
			oProcess.StartInfo.FileName = @"Oracle Setup Readme.txt";
			// The shell opens the .txt file with its associated program, and ErrorDialog shows a
			// dialog if that fails.
			oProcess.StartInfo.UseShellExecute = true;
			oProcess.Start();
		}
		#endregion
	}
}
