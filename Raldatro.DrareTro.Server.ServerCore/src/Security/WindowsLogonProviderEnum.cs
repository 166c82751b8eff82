#region using
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	/// <summary>A list of values to use to indicate the type of Windows logon provider used.</summary>
	public enum WindowsLogonProviderEnum
	{
		/// <summary>Use the standard logon provider for the system.
		/// The default security provider is negotiate, unless you pass
		/// NULL for the domain name and the user name is not in UPN format.
		/// In this case, the default provider is NTLM.
		/// NOTE: Windows 2000/NT:   The default security provider is NTLM.</summary>
		LOGON32_PROVIDER_DEFAULT	= 0x00000000,

		/// <summary>Used for logons against Windows NT 3.5 domains.</summary>
		LOGON32_PROVIDER_WINNT35	= 0x00000001,

		/// <summary>Use the NTLM logon provider.</summary>
		LOGON32_PROVIDER_WINNT40	= 0x00000002,

		/// <summary>Use the negotiate logon provider.</summary>
		LOGON32_PROVIDER_WINNT50	= 0x00000003
	};
}
