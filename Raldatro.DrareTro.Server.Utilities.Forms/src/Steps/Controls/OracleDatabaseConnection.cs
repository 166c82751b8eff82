using System.Windows.Forms;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// Connection to an Oracle DrareTro schema made by hand or already there.
	/// </summary>
	public class OracleDatabaseConnection : FieldsStepControl
	{
		private readonly TextBox txtDataSource;
		private readonly TextBox txtUserName;
		private readonly TextBox txtPassword;

		public OracleDatabaseConnection()
		{
			PrimaryHeading = "Oracle Database Connection";
			SecondaryHeading = "Enter the Connection to Your DrareTro Schema";
			txtDataSource = AddField("TNS name:", false);
			txtUserName = AddField("User name:", false);
			txtPassword = AddField("Password:", true);
		}

		/// <summary>
		/// Covers the Manual and Existing install types, the ones OracleDatabaseAutomatedInstall
		/// does not take.
		/// </summary>
		public override bool GetIsDisplayable(InstallOptions options)
		{
			return options.Database.Provider == DBProviderEnum.Oracle9i10g
				&& (options.Database.OracleInstallType == DBOracleInstallTypeEnum.Manual || options.Database.OracleInstallType == DBOracleInstallTypeEnum.Existing);
		}

		public override void PreIntialize(InstallOptions options)
		{
			txtDataSource.Text = options.Database.DatabaseName;
			txtUserName.Text = options.Database.ServiceAuthInfo.UserName;
			txtPassword.Text = options.Database.ServiceAuthInfo.Password;
		}

		public override void PostIntialize()
		{
			NextEnabled = true;
		}

		public override void FillContext(InstallOptions options)
		{
			// The TNS name goes in DatabaseName, the same field the automated Oracle page writes.
			options.Database.DatabaseName = txtDataSource.Text;
			// Only the service account is written, and the admin account is left as it was.
			options.Database.ServiceAuthInfo.UseIntegratedSecurity = false;
			options.Database.ServiceAuthInfo.UserName = txtUserName.Text;
			options.Database.ServiceAuthInfo.Password = txtPassword.Text;
		}
	}
}
