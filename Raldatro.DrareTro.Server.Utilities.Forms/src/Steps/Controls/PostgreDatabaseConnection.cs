using System.Windows.Forms;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// Connection to a PostgreSQL database made by hand or already there.
	/// </summary>
	public class PostgreDatabaseConnection : FieldsStepControl
	{
		private readonly TextBox txtHost;
		private readonly TextBox txtDatabaseName;
		private readonly TextBox txtUserName;
		private readonly TextBox txtPassword;

		public PostgreDatabaseConnection()
		{
			PrimaryHeading = "PostgreSQL Database Connection";
			SecondaryHeading = "Enter the Connection to Your DrareTro Database";
			txtHost = AddField("Server:", false);
			txtDatabaseName = AddField("Database:", false);
			txtUserName = AddField("User name:", false);
			txtPassword = AddField("Password:", true);
		}

		public override bool GetIsDisplayable(InstallOptions options)
		{
			// Every PostgreSQL install type except Automated uses this page.
			return options.Database.Provider == DBProviderEnum.PostgreSQL && options.Database.PostgreInstallType != DBPostgreInstallTypeEnum.Automated;
		}

		public override void PreIntialize(InstallOptions options)
		{
			txtHost.Text = options.Database.MachineName;
			txtDatabaseName.Text = options.Database.DatabaseName;
			txtUserName.Text = options.Database.ServiceAuthInfo.UserName;
			txtPassword.Text = options.Database.ServiceAuthInfo.Password;
		}

		public override void PostIntialize()
		{
			NextEnabled = true;
		}

		public override void FillContext(InstallOptions options)
		{
			options.Database.MachineName = txtHost.Text;
			// Unlike the automated page, the database name comes from the form and may be any
			// name.
			options.Database.DatabaseName = txtDatabaseName.Text;
			// Only the service account is written, and the admin account is left as it was.
			options.Database.ServiceAuthInfo.UseIntegratedSecurity = false;
			options.Database.ServiceAuthInfo.UserName = txtUserName.Text;
			options.Database.ServiceAuthInfo.Password = txtPassword.Text;
		}
	}
}
