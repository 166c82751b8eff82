using Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms
{
	/// <summary>
	/// The configuration wizard run after the database is in place; it has no pages when the user
	/// keeps the existing configuration.
	/// </summary>
	public class WinformsPostDatabaseInstallPipeline : PostDatabaseInstallPipeline
	{
		public WinformsPostDatabaseInstallPipeline(InstallOptions options)
		{
			if (options.Reconfigure)
			{
				Add(new UserManagerChooser());
				Add(new LDAPConfigurationStep2());
				Add(new LDAPConfigurationStep3());
				Add(new AdministratorUserAndRole());
				Add(new OpenRegistration());
				Add(new S2S());
			}
		}
	}
}
