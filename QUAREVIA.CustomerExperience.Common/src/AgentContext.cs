using System;

namespace QUAREVIA.CustomerExperience.Common
{
	public static class AgentContext
	{
		/// <summary>
		/// Built on each read from the current user name.
		/// </summary>
		public static string CqgicExitWaitHandleName => MakeInstanceDependentName("CqgicExit");

		public static string LogDirectoryPath { get; private set; }
		public static string TempDirectoryPath { get; private set; }
		public static string ArtifactDirectoryPath { get; private set; }
		public static string DataOperationMode { get; private set; }

		/// <summary>
		/// All four stay null until this is called; a second call overwrites them.
		/// </summary>
		public static void Initialize(string logDirectoryPath, string tempDirectoryPath, string artifactDirectoryPath, string dataOperationMode)
		{
			LogDirectoryPath = logDirectoryPath;
			TempDirectoryPath = tempDirectoryPath;
			ArtifactDirectoryPath = artifactDirectoryPath;
			DataOperationMode = dataOperationMode;
		}

		public static string GetAgentStopRequestedWaitHandleName() => MakeInstanceDependentName("CustomerExperienceAgentStopRequested");

		/// <summary>
		/// The user-name suffix gives each user's instance its own handle names, e.g. "CqgicExit"
		/// becomes "CqgicExit_" plus the user name.
		/// </summary>
		public static string MakeInstanceDependentName(string name) => name + "_" + Environment.UserName;
	}

	public static class CommandLineArguments
	{
		public const string AccountSystem = "-AccountSystem";
		public const string QuareviaExePath = "-QuareviaExePath";
		public const string DataOperationMode = "-DataOperationMode";
		public const string AgentHomeDirectory = "-AgentHomeDirectory";
	}
}
