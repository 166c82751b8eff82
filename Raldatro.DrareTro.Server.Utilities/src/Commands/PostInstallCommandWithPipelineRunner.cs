/*
 * Runs the post-install wizard through a pipeline runner. It builds InstallOptions from the path,
 * database type and patch flag, gets a runner from the factory, and loads the wizard with the
 * shared toolkit before running it. The runner's completion event clears the factory.
 */
using Raldatro.DrareTro.Server.Utilities.Install;

namespace Raldatro.DrareTro.Server.Utilities.Commands
{
    using Raldatro.Trace;

    /// <summary>
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class PostInstallCommand
    {
        /// <summary>
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dbType"></param>
        /// <param name="isPatch"></param>
        internal void Run(string path, string dbType, bool isPatch, IInstallPipelineFactory factory)
        {
            WTrace.TraceInfo("Post-Install", typeof(PostInstallCommand), "Creating installation options for path [{0}] and database type [{1}]", path, dbType);
            InstallOptions opt = new InstallOptions(path, dbType, isPatch);
         
            WTrace.TraceInfo("Post-Install", typeof(PostInstallCommand), "Setting up pipeline runner");
            var tk = Program.Toolkit;
            IInstallPipelineRunner runner = factory.Create();
            // The handler must be attached before Run, so completion clears the factory carried in
            // the event arguments.
            runner.InstallCompleteEvent += InstallCompleteEventHandler;
            
            WTrace.TraceInfo("Post-Install", typeof(PostInstallCommand), "Loading wizard");
            runner.LoadWizard(tk, opt);
            
            WTrace.TraceInfo("Post-Install", typeof(PostInstallCommand), "Running wizard");
            runner.Run();
        }

        static void InstallCompleteEventHandler(object sender, InstallCompleteArgs e)
        {
            e.Factory.Clear();
        }
    }
}
