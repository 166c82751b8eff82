using System.Windows.Forms;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// TNS name, SYS password, tablespace file and service password for the scripted Oracle install.
	/// </summary>
	public class OracleDatabaseAutomatedInstall : FieldsStepControl
	{
		private readonly TextBox txtDataSource;
		private readonly TextBox txtSysPassword;
		private readonly TextBox txtTablespaceFile;
		private readonly TextBox txtServicePassword;

		public OracleDatabaseAutomatedInstall()
		{
			PrimaryHeading = "Oracle Database Automated Installation";
			SecondaryHeading = "Enter Your Oracle Database and Accounts";
			txtDataSource = AddField("TNS name:", false);
			txtSysPassword = AddField("SYS password:", true);
			txtTablespaceFile = AddField("Tablespace file:", false);
			txtServicePassword = AddField("Password for the 'draretro' user:", true);
		}

		/// <summary>
		/// Covers the Automated and NoTablespace Oracle installs. Manual and Existing go to
		/// OracleDatabaseConnection.
		/// </summary>
		public override bool GetIsDisplayable(InstallOptions options)
		{
			return options.Database.Provider == DBProviderEnum.Oracle9i10g
				&& (options.Database.OracleInstallType == DBOracleInstallTypeEnum.Automated || options.Database.OracleInstallType == DBOracleInstallTypeEnum.NoTablespace);
		}

		public override void PreIntialize(InstallOptions options)
		{
			txtDataSource.Text = options.Database.DatabaseName;
			txtSysPassword.Text = options.Database.AdminAuthInfo.Password;
			txtTablespaceFile.Text = options.Database.OracleTablespaceFilePath;
			// The file box is enabled only for Automated. When it is disabled, validation skips
			// it, so NoTablespace may leave it empty.
			txtTablespaceFile.Enabled = options.Database.OracleInstallType == DBOracleInstallTypeEnum.Automated;
			txtServicePassword.Text = options.Database.ServiceAuthInfo.Password;
		}

		public override void PostIntialize()
		{
			NextEnabled = true;
		}

		public override void FillContext(InstallOptions options)
		{
			// The TNS name is kept in DatabaseName.
			options.Database.DatabaseName = txtDataSource.Text;
			// Both accounts use database logins, and the SYS password goes into the admin account.
			options.Database.AdminAuthInfo.UseIntegratedSecurity = options.Database.ServiceAuthInfo.UseIntegratedSecurity = false;
			options.Database.AdminAuthInfo.Password = txtSysPassword.Text;
			options.Database.OracleTablespaceFilePath = txtTablespaceFile.Text;
			// The service user name is fixed, and only its password comes from the form.
			options.Database.ServiceAuthInfo.UserName = "draretro";
			options.Database.ServiceAuthInfo.Password = txtServicePassword.Text;
		}
	}
}
