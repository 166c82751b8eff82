using System;
using System.IO;

namespace QUAREVIA.ICSupportTools.Common
{
	public static class ICUtil
	{
		/// <summary>
		/// This is the base directory until InitializePathFinder replaces it. The paths below are
		/// rebuilt on every call, so a later change applies to them.
		/// </summary>
		private static string _applicationDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;

		public static void InitializePathFinder(string applicationDirectoryPath)
		{
			_applicationDirectoryPath = applicationDirectoryPath;
		}

		public static string GetCqgicPublicPath() => Path.Combine(_applicationDirectoryPath, "Public");
		public static string GetCqgicLogPath() => Path.Combine(GetCqgicPublicPath(), "Log");
		public static string GetCqgicTempPath() => Path.Combine(GetCqgicPublicPath(), "Temp");
		public static string GetCqgicCustomerExperienceArtifactPath() => Path.Combine(GetCqgicPublicPath(), "CustomerExperience");
	}
}
