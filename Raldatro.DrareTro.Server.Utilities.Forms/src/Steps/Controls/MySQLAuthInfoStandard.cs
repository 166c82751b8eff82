using System.Windows.Forms;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// The account the server itself uses on MySQL or SQL Server, asked for when the admin account
	/// is not to be used for it.
	/// </summary>
	public class MySQLAuthInfoStandard : FieldsStepControl
	{
		private readonly TextBox txtUserName;
		private readonly TextBox txtPassword;
		private readonly TextBox txtPasswordVerify;

		public MySQLAuthInfoStandard()
		{
			PrimaryHeading = "Database Setup";
			SecondaryHeading = "Setup the Account the DrareTro Server Uses";
			txtUserName = AddField("Service user name:", false);
			txtPassword = AddField("Password:", true);
			txtPasswordVerify = AddField("Verify password:", true);
		}

		/// <summary>
		/// Shown only for MySQL or SQL Server 2000, and only when the admin account is not reused
		/// for the service.
		/// </summary>
		public override bool GetIsDisplayable(InstallOptions options)
		{
			return (options.Database.Provider == DBProviderEnum.MySQL || options.Database.Provider == DBProviderEnum.MSSQL2000)
				&& !options.Database.UseSameAuthInfo;
		}

		public override void PreIntialize(InstallOptions options)
		{
			txtUserName.Text = options.Database.ServiceAuthInfo.UserName;
			// Both password boxes start from the stored password, so a saved value already passes
			// the match check.
			txtPassword.Text = txtPasswordVerify.Text = options.Database.ServiceAuthInfo.Password;
		}

		public override void PostIntialize()
		{
			NextEnabled = true;
		}

		public override bool ForceValidation()
		{
			// The match is checked before the base rules, so its error shows even when another box
			// is empty. Empty passwords pass, because the base skips password boxes.
			bool match = txtPassword.Text == txtPasswordVerify.Text;
			InstallStepErrorProvider.SetError(txtPasswordVerify, match ? string.Empty : "The password and verify fields do not match");
			return base.ForceValidation() && match;
		}

		public override void FillContext(InstallOptions options)
		{
			// This page always means a database login, never integrated security.
			options.Database.ServiceAuthInfo.UseIntegratedSecurity = false;
			options.Database.ServiceAuthInfo.UserName = txtUserName.Text;
			options.Database.ServiceAuthInfo.Password = txtPassword.Text;
		}
	}
}
