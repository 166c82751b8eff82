#region using
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	/// <summary>A list of values to use to indicate which type of authentication
	/// is being performed against Windows.</summary>
    public enum WindowsLogonTypeEnum
    {
        /// <summary>
        /// This logon type is intended for users who will be interactively using the computer, such as a user being logged 
        /// on by a terminal server, remote shell, or similar process.  This logon type has the additional expense of caching
        /// logon information for disconnected operations; therefore, it is inappropriate for some client/server applications,
        /// such as a mail server.
        /// </summary>
        LOGON32_LOGON_INTERACTIVE       = 2,

        /// <summary>
        /// This logon type is intended for high performance servers to authenticate plaintext passwords.
        /// The LogonUser function does not cache credentials for this logon type.
        /// NOTE: Windows NT: prior to Windows 2000: This value is not supported.
        /// </summary>
        LOGON32_LOGON_NETWORK           = 3,

        /// <summary>This logon type is intended for batch servers, where processes may be executing on behalf of a user without
        /// their direct intervention; or for higher performance servers that process many plaintext authentication attempts at a time,
        /// such as mail or web servers. The LogonUser function does not cache credentials for this logon type.</summary>
        LOGON32_LOGON_BATCH             = 4,

        /// <summary>This logon type is intended for services that start under an account. The LogonUser function does not cache
        /// credentials for this logon type.</summary>
        LOGON32_LOGON_SERVICE           = 5,

        /// <summary>Windows 2000/NT: This logon type is for GINA DLLs that log on users who will be interactively using the
        /// computer. This logon type can generate a unique audit record that shows when the workstation was unlocked.</summary>
        LOGON32_LOGON_UNLOCK            = 7
    };
}
