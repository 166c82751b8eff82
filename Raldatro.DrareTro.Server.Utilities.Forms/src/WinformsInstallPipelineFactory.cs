using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms
{
	/// <summary>
	/// Makes the WinForms wizards of the post-install and reconfigure commands.
	/// </summary>
	public class WinformsInstallPipelineFactory : IInstallPipelineFactory
	{
		/// <summary>
		/// One shared instance. The factory keeps no state, and each call returns a new pipeline
		/// built on the options passed in.
		/// </summary>
		private static readonly WinformsInstallPipelineFactory _instance = new WinformsInstallPipelineFactory();

		public static WinformsInstallPipelineFactory Instance
		{
			get { return _instance; }
		}

		public DatabaseInstallPipeline CreateDatabaseInstaller(InstallOptions options)
		{
			return new WinformsDatabaseInstallPipeline(options);
		}

		public PostDatabaseInstallPipeline CreatePostDatabaseInstaller(InstallOptions options)
		{
			return new WinformsPostDatabaseInstallPipeline(options);
		}

		public PostServiceStartPipeline CreatePostServiceInstaller(InstallOptions options)
		{
			return new WinformsPostServiceStartPipeline(options);
		}
	}
}
