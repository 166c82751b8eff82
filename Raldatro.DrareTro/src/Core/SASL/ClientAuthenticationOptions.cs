/*
 * Holds authentication settings: a mechanism list that is created with the options and never
 * replaced, and a fallback flag that is false by default.
 */
using System.Security.Cryptography.X509Certificates;

namespace Raldatro.DrareTro.Core.SASL
{
    /// <summary>
    /// Used to describe what settings are available for authentication.
    /// </summary>
    public sealed class ClientAuthenticationOptions
    {
        AuthMechanisms _mechanisms = new AuthMechanisms();
        bool _fallbackToJabberAuth;

        public bool FallbackToJabberAuth
        {
            get { return _fallbackToJabberAuth; }
            set { _fallbackToJabberAuth = value; }
        }

        public AuthMechanisms Mechanisms
        {
            get { return _mechanisms; }
        }
    }
}
