/*
 * Builds the Windows Forms post-service-start pipeline; its constructor adds one
 * InstallationComplete step, so every instance starts with that step.
 */
using Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls;
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Forms
{
	public class WinformsPostServiceStartPipeline : PostServiceStartPipeline
	{
		public WinformsPostServiceStartPipeline(InstallOptions options)
		{
			Add(new InstallationComplete());
		}
	}
}
