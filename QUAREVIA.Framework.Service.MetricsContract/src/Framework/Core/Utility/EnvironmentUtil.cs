using System;
using System.Runtime.InteropServices;

namespace QUAREVIA.Framework.Core.Utility
{
	public static class EnvironmentUtil
	{
		private const uint SEM_FAILCRITICALERRORS = 0x0001;
		private const uint SEM_NOGPFAULTERRORBOX = 0x0002;

		[DllImport("kernel32.dll")]
		private static extern uint SetErrorMode(uint mode);

		public static void SuppressWindowsErrorDialogsForCurrentProcess()
		{
			// SetErrorMode exists only on Windows NT platforms; elsewhere this does nothing.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				SetErrorMode(SEM_FAILCRITICALERRORS | SEM_NOGPFAULTERRORBOX);
		}

		public static bool TryGetCommandLineArgumentValue(string argumentName, out string value, string separator)
		{
			// "-AccountSystem" with "=" matches "-accountsystem=CQGIC" and yields "CQGIC". The
			// first match wins.
			string prefix = argumentName + separator;
			foreach (string argument in Environment.GetCommandLineArgs())
			{
				if (argument.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				{
					value = argument.Substring(prefix.Length);
					return true;
				}
			}
			value = null;
			return false;
		}
	}
}
