using System;
using System.Globalization;
using System.IO;
using log4net;
using log4net.Config;

namespace QUAREVIA.Framework.Core.Utility
{
	public static class Log
	{
		/// <summary>
		/// Every helper here writes through this one logger.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger("QUAREVIA");

		public static void Configure(string configurationFilePath, string logDirectoryPath)
		{
			// Set before configuring, so the log4net file can use the LogDirectory property in its
			// paths.
			GlobalContext.Properties["LogDirectory"] = logDirectoryPath;
			// Reloads the configuration whenever the file changes.
			XmlConfigurator.ConfigureAndWatch(new FileInfo(configurationFilePath));
		}

		public static void Debug(string format, params object[] args) => _log.Debug(format_(format, args));
		public static void Info(string format, params object[] args) => _log.Info(format_(format, args));
		public static void Warn(string format, params object[] args) => _log.Warn(format_(format, args));
		public static void Warn(Exception ex, string format, params object[] args) => _log.Warn(format_(format, args), ex);
		public static void Error(string format, params object[] args) => _log.Error(format_(format, args));
		public static void Error(Exception ex, string format, params object[] args) => _log.Error(format_(format, args), ex);
		public static void Fatal(Exception ex, string format, params object[] args) => _log.Fatal(format_(format, args), ex);

		private static string format_(string format, object[] args)
		{
			// With no arguments the text is logged as given, so braces in a plain message do not
			// throw. Arguments are formatted with invariant culture.
			return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
		}
	}
}
