using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core
{
    /// <summary>
    /// Helper class to hold the arguments for authentication used in Async mode.
    /// </summary>
    class NonSASLAuthAsyncState
    {
        /// <summary>
        /// Fields are filled by the caller before the authentication starts and read back when it
        /// completes.
        /// </summary>
        public Session Connection;
        public JabberID UserJID;
        public string Password;
    }
}
