/*
 * A wizard step for installing PostgreSQL manually, shown only when the PostgreSQL provider and
 * the manual install type are both chosen. PreIntialize keeps the install directory, which both
 * link handlers use, so it must run before either link is clicked. One link opens the database
 * objects readme from the script directory, and the other starts a command shell in that same
 * directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.DrareTro.Server.Utilities.Install.Database;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	public partial class PostgreDatabaseManualInstall : InstallStepControl
	{
		/// <summary>
		/// Null until PreIntialize runs; Path.Combine in the handlers throws if it is still null.
		/// </summary>
		private string _installDir;

		public PostgreDatabaseManualInstall()
		{
			InitializeComponent();

			PrimaryHeading = "PostgreSQL Database Manual Installation";
			SecondaryHeading = "Manually Run Scripts on Your PostgreSQL Database Server";

			lnkCmd.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkCmd_LinkClicked);
			lnkDBObjectsReadme.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkDBObjectsReadme_LinkClicked);
		}

		#region Overrides
		public override void PreIntialize(InstallOptions options)
		{
			_installDir = options.InstallDirectory;
		}

		private void lnkDBObjectsReadme_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process process = new Process();
	
			// Because UseShellExecute is on, the relative file name below is looked for in this
			// directory and opened with the program associated with its file type.
			process.StartInfo.WorkingDirectory = Path.Combine(_installDir,PostgreDatabaseInstaller.BaseScriptDirectory);
			process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
			process.StartInfo.RedirectStandardOutput = false;
			process.StartInfo.ErrorDialog = true;
			process.StartInfo.Arguments = null;
			process.StartInfo.FileName = "Pgsql DB Objects Readme.txt";
			process.StartInfo.UseShellExecute = true;
			process.Start();
		}
		private void lnkCmd_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process process = new Process();

			process.StartInfo.WorkingDirectory = Path.Combine(_installDir,PostgreDatabaseInstaller.BaseScriptDirectory);
			process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
			process.StartInfo.RedirectStandardOutput = false;
			process.StartInfo.ErrorDialog = true;

			// The full path under the system directory is used instead of a bare name, and the
			// shell opens in the script directory set above.
			process.StartInfo.FileName = Path.Combine(Environment.SystemDirectory,"cmd.exe");
			process.StartInfo.UseShellExecute = true;
			process.Start();
		}
		public override bool GetIsDisplayable(InstallOptions options)
		{
				return (options.Database.Provider == DBProviderEnum.PostgreSQL &&
						options.Database.PostgreInstallType == DBPostgreInstallTypeEnum.Manual);
		}
		#endregion
	}
}
