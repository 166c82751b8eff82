/*
 * Declares the callback delegates used by SCRAM_SHA1: one returns a secret for a user and realm,
 * the other builds a principal from an authentication ID and a flag. In the SSPI namespace,
 * sequential-layout structs mirror native security handle, buffer and package-info layouts for
 * interop calls.
 */
using System;
using System.Security.Principal;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL.SCRAM_SHA1
{
    public delegate String GetUserRealmSecretDelegate(string user, string realm);
    public delegate IPrincipal GetPrincipalDelegate(JabberID authID, bool authenticated);
}

namespace Raldatro.DrareTro.Core.SASL.SSPI
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Keeps the credential and context handles across the steps of a conversation, with flags that
    /// record whether each handle has been set.
    /// </summary>
    internal struct AuthState
    {
        public bool fNewConversation;
        public IntPtr hcred;
        public bool fHaveCredHandle;
        public bool fHaveCtxHandle;
        public IntPtr hctxt;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct SecHandle
    {
        public IntPtr dwLower, dwUpper;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct SecBuffer
    {
        public int size;
        public int type;
        public IntPtr data;
    }

    /// <summary>
    /// secBuffers points to an unmanaged block of cBuffers SecBuffer entries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SecBufferDesc
    {
        public int version;
        public int cBuffers;
        public IntPtr secBuffers;
    }

    /// <summary>
    /// CharSet.Unicode makes Name and Comment marshal as UTF-16 string pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct SecPkgInfo
    {
        public int fCapabilities;
        public short wVersion;
        public short wRPCID;
        public int cbMaxToken;
        public string Name;
        public string Comment;
    }
}
