using System;

namespace Raldatro.DrareTro.Server.Utilities.Install
{
    /// <summary>
    /// Base Class for Install pipelines that need to
    /// do their business after server service start.
    /// </summary>
    public abstract class PostServiceStartPipeline : InstallPipeline
    {
        /// <summary>
        /// Returns true only when the pipeline reports Finished; cancellation, other results and
        /// exceptions all return false, and exceptions are reported through ErrorHandler.
        /// </summary>
        public bool Install(InstallOptions options)
        {
            try
            {
                InstallPipelineResult result = base.Show(options);

                if (result == InstallPipelineResult.Finished)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleException(ex, "Unexepected error occurred.");
                return false;
            }
        }
    }
}
