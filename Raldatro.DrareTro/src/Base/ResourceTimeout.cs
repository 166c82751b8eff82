using System;
using System.ComponentModel;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// The expiry check of this build of the library. Its time is carried by a licence, and none ships
	/// with the library, so the build counts as timed out.
	/// </summary>
	internal static class ResourceTimeout
	{
		private static DateTime _timeout = DateTime.MinValue;

		public static void AssertNotTimedOut()
		{
			if (DateTime.Now >= _timeout)
				throw new LicenseException(typeof(PacketFactory), null, "This build of the DrareTro library has timed out.");
		}
	}
}
