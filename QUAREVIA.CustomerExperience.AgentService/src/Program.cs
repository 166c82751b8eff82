/*
 * Entry point of the agent process: it resolves home, log, temp and artifact directories by the
 * account system named on the command line, then configures logging and AgentContext from them,
 * then builds and starts AgentComponentManagerHost. CQGIC installs take their directories from
 * ICUtil, while QUAREVIAPro installs derive them from a home directory. Any exception in this
 * sequence is written to the console and logged as fatal, and Main then returns.
 */
namespace QUAREVIA.CustomerExperience.AgentService
{
	using QUAREVIA.CustomerExperience.Common;
	using QUAREVIA.CustomerExperience.Common.Metadata;
	using QUAREVIA.Framework.Core.Components.Host;
	using QUAREVIA.Framework.Core.Utility;
	using QUAREVIA.ICSupportTools.Common;
	using System;
	using System.Diagnostics;
	using System.IO;

	class Program
	{
		#region Constants and fields

		private const string LogDirectoryName = "log";
		private const string ArtifactDirectoryName = "artifacts";

		#endregion

		#region Methods

		static void Main()
		{
			try
			{
				Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;

				// Suppress Windows error dialogs.
				//// Example:
				//// Unhandled Exception: System.Reflection.TargetInvocationException: Exception has been thrown by the target of an invocation....
				//// - System.DllNotFoundException: Unable to load DLL 'HwBarProAccess.dll'...
				//// -- System.BadImageFormatException.
				// ...and termination dialog prevent this process from correct termination.
				EnvironmentUtil.SuppressWindowsErrorDialogsForCurrentProcess();

				string applicationHomeDirectoryPath;
				string logDirectoryPath;
				string tempDirectoryPath;
				string artifactDirectoryPath;

				// Default mode; only the CQGIC branch can replace it from the command line.
				string dataOperationMode = "full";

				AccountSystem accountSystem = Util.GetAgentAccountSystemFromCommandLine();
				switch (accountSystem)
				{
					case AccountSystem.CQGIC:
						// When an executable path is given, the path finder is set up from its
						// directory before the ICUtil path lookups below, which run in either
						// case.
						if (EnvironmentUtil.TryGetCommandLineArgumentValue(CommandLineArguments.QuareviaExePath, out string quareviaFullPath, "="))
						{
							ICUtil.InitializePathFinder(Path.GetDirectoryName(quareviaFullPath));
						}

						// The home is a CustomerExperienceAgent folder under the CQGIC public
						// path, while the log, temp and artifact paths come straight from ICUtil.
						applicationHomeDirectoryPath = Path.Combine(ICUtil.GetCqgicPublicPath(), "CustomerExperienceAgent");
						logDirectoryPath = ICUtil.GetCqgicLogPath();
						tempDirectoryPath = ICUtil.GetCqgicTempPath();
						artifactDirectoryPath = ICUtil.GetCqgicCustomerExperienceArtifactPath();

						if (EnvironmentUtil.TryGetCommandLineArgumentValue(CommandLineArguments.DataOperationMode, out string agentProcessMode, "="))
						{
							dataOperationMode = agentProcessMode;
						}

						break;

					case AccountSystem.QUAREVIAPro:
						// Example: with no home argument and the executable in C:\Agent\, logs go
						// to C:\Agent\log, artifacts to C:\Agent\artifacts, and temp files to
						// C:\Agent itself.
						if (!EnvironmentUtil.TryGetCommandLineArgumentValue(CommandLineArguments.AgentHomeDirectory, out applicationHomeDirectoryPath, "="))
						{
							applicationHomeDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;
						}

						logDirectoryPath = Path.Combine(applicationHomeDirectoryPath, LogDirectoryName);
						tempDirectoryPath = applicationHomeDirectoryPath;
						artifactDirectoryPath = Path.Combine(applicationHomeDirectoryPath, ArtifactDirectoryName);
						break;

					default:
						// Unrecognized account systems are reported through Verify; if that call
						// returns, Main exits without configuring logging or starting the host.
						QUAREVIAUtils.Verify(false, "Unknown account system type: {0}.", accountSystem);
						return;
				}

				// Logging is configured before AgentContext and the host are created, so both can
				// log to the chosen log directory.
				Log.Configure(Path.Combine(applicationHomeDirectoryPath, "Log4NetConfig.xml"), logDirectoryPath);
				AgentContext.Initialize(logDirectoryPath, tempDirectoryPath, artifactDirectoryPath, dataOperationMode);

				// The host reads ComponentConfiguration.xml from the home directory and is given a
				// two-second delay before component manager startup.
				BaseApplicationHost host = new AgentComponentManagerHost(
					"Customer Experience Agent. Press 'Enter' to stop the application.",
					"Customer Experience Agent",
					Path.Combine(applicationHomeDirectoryPath, "ComponentConfiguration.xml"),
					TimeSpan.FromSeconds(2));
				host.Start();
			}
			catch (Exception ex)
			{
				// Also written to the console because the failure may have occurred before logging
				// was configured.
				Console.WriteLine("Fatal error: {0}", ex);

				Log.Fatal(ex, $"Unhandled exception occurred.");
			}
		}

		#endregion
	}
}
