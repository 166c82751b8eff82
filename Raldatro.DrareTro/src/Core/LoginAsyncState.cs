/*
 * Adds login data to the stream-opening state: credentials, resource, offered auth mechanisms and
 * a non-SASL switch, plus a helper that builds the user's full JID.
 */
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core
{
    internal class LoginAsyncState : OpenStreamAsyncState
    {
        #region Constructors
        public LoginAsyncState()
            :
            base()
        {
        }
        #endregion Constructors

        #region Public Methods
        public JabberID GetUserJID()
        {
            // The domain comes from the inherited Options rather than a field of this class.
            return new JabberID(UserName, Options.XMPPDomain, Resource);
        }
        #endregion Public Methods

        #region Public Fields
        public bool EnableNonSASLAuth;
        public AuthMechanisms Mechanisms;
        public string Password;
        public string Resource;
        public string UserName;
        #endregion Public Fields
    }
}
