using System;
using System.Threading;
using QUAREVIA.CustomerExperience.Common.Metadata;
using QUAREVIA.Framework.Core.Utility;

namespace QUAREVIA.CustomerExperience.Common
{
	public static class Util
	{
		/// <summary>
		/// A thread whose name cannot be set throws InvalidOperationException; that case reports
		/// false instead.
		/// </summary>
		public static bool TrySetCurrentThreadName(string name)
		{
			try
			{
				Thread.CurrentThread.Name = name;
				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		public static AccountSystem GetAgentAccountSystemFromCommandLine()
		{
			// An absent argument defaults to QUAREVIAPro. A value is matched case-insensitively,
			// so "-AccountSystem=cqgic" gives CQGIC; numeric text parses too.
			if (!EnvironmentUtil.TryGetCommandLineArgumentValue(CommandLineArguments.AccountSystem, out string value, "="))
				return AccountSystem.QUAREVIAPro;
			return Enum.TryParse(value, true, out AccountSystem accountSystem) ? accountSystem : AccountSystem.Unknown;
		}
	}
}
