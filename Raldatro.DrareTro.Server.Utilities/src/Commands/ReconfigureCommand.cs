/*
 * Reconfigures an installation by running PostInstallCommand with the fixed arguments "external"
 * and true.
 */
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Commands
{
	public class ReconfigureCommand
	{
		public void Run(string installPath, IInstallPipelineFactory pipelineFactory)
		{
			PostInstallCommand command = new PostInstallCommand();
			command.Run(installPath, "external", true, pipelineFactory);
		}
	}
}
