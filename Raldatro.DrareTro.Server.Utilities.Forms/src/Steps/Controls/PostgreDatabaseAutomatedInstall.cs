using System.Windows.Forms;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// Server, admin account, service password and tablespace for the automated PostgreSQL install.
	/// </summary>
	public class PostgreDatabaseAutomatedInstall : FieldsStepControl
	{
		private readonly TextBox txtHost;
		private readonly TextBox txtAdminUserName;
		private readonly TextBox txtAdminPassword;
		private readonly TextBox txtServicePassword;
		private readonly TextBox txtTablespacePath;

		public PostgreDatabaseAutomatedInstall()
		{
			PrimaryHeading = "PostgreSQL Database Automated Installation";
			SecondaryHeading = "Enter Your PostgreSQL Server and Accounts";
			txtHost = AddField("Server:", false);
			txtAdminUserName = AddField("Admin user name:", false);
			txtAdminPassword = AddField("Admin password:", true);
			txtServicePassword = AddField("Password for the 'draretro' user:", true);
			txtTablespacePath = AddField("Tablespace folder:", false);
		}

		/// <summary>
		/// Exactly one of this page and PostgreDatabaseConnection is shown for PostgreSQL, decided
		/// by PostgreInstallType.
		/// </summary>
		public override bool GetIsDisplayable(InstallOptions options)
		{
			return options.Database.Provider == DBProviderEnum.PostgreSQL && options.Database.PostgreInstallType == DBPostgreInstallTypeEnum.Automated;
		}

		public override void PreIntialize(InstallOptions options)
		{
			txtHost.Text = options.Database.MachineName;
			// A stored admin user name wins. When none is stored, the box starts with "postgres".
			txtAdminUserName.Text = string.IsNullOrEmpty(options.Database.AdminAuthInfo.UserName) ? "postgres" : options.Database.AdminAuthInfo.UserName;
			txtAdminPassword.Text = options.Database.AdminAuthInfo.Password;
			txtServicePassword.Text = options.Database.ServiceAuthInfo.Password;
			txtTablespacePath.Text = options.Database.PostgreTablespaceFilePath;
		}

		public override void PostIntialize()
		{
			NextEnabled = true;
		}

		public override void FillContext(InstallOptions options)
		{
			options.Database.MachineName = txtHost.Text;
			// Both accounts use database logins, never integrated security.
			options.Database.AdminAuthInfo.UseIntegratedSecurity = options.Database.ServiceAuthInfo.UseIntegratedSecurity = false;
			options.Database.AdminAuthInfo.UserName = txtAdminUserName.Text;
			options.Database.AdminAuthInfo.Password = txtAdminPassword.Text;
			// The service user name is fixed, and only its password comes from the form.
			options.Database.ServiceAuthInfo.UserName = "draretro";
			options.Database.ServiceAuthInfo.Password = txtServicePassword.Text;
			options.Database.PostgreTablespaceFilePath = txtTablespacePath.Text;
			// A database name set earlier is kept. Only an empty one defaults to "draretro".
			if (string.IsNullOrEmpty(options.Database.DatabaseName))
				options.Database.DatabaseName = "draretro";
		}
	}
}
