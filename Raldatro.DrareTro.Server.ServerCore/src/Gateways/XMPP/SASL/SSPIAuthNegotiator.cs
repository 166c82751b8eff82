/*
 * Runs the first step of an SSPI-backed SASL exchange on the server side. Derived classes supply
 * the mechanism name and a factory for the concrete mechanism. AuthAsServer builds a fresh
 * mechanism for each request, using the socket's domain as realm and a callback that looks up the
 * user's principal. The first challenge result decides the next step: success or failure is
 * reported at once through NegotiationComplete. Otherwise the mechanism is stored under the socket
 * id, so that later client responses reach it through the base class's SASLResponseHandler.
 */
using System;
using System.Security.Principal;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.SSPI;
using Raldatro.DrareTro.Server.ServerCore.SASL;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL
{
    [Traceable(TraceLevel.High)]
    public abstract class SSPIAuthNegotiator : DrareTro.Server.ServerCore.SASL.AuthNegotiator
    {
        /// <summary>
        /// One delegate, bound to GetUserPrincipal, is shared by every mechanism this negotiator
        /// creates.
        /// </summary>
        private SSPIAuthMechanism.CreatePrincipalFromAuthenticatedUserDelegate _principalCreationDelegate;

        public abstract string SSPIMechanismName { get; }

        public SSPIAuthNegotiator(XMPPGateway g)
            : base(g)
        {
            // This is a virtual call from a constructor, so the derived override runs before the
            // derived constructor body; overrides must not rely on derived instance state.
            MechanismName = SSPIMechanismName;
            _principalCreationDelegate = new SSPIAuthMechanism.CreatePrincipalFromAuthenticatedUserDelegate(GetUserPrincipal);
        }

        #region Principal creation
        /// <summary>
        /// Resolves the principal through the user manager that belongs to the socket the user
        /// authenticated on.
        /// </summary>
        private IPrincipal GetUserPrincipal(JabberID user, long socketID)
        {
            if (WTrace.TraceEnabled) WTrace.TraceVerbose("SSPI", MyType, "Looking up user principal for {0} on socket {1}", user, socketID);
            UserManager userManager = SessionManager.GetUserManager(socketID);
            return userManager.GetAuthenticatedPrincipal(user);
        }
        #endregion

        public override void AuthAsServer(SASLMechanismRequest mechReq)
        {
            // The realm handed to the mechanism is the domain associated with the requesting
            // socket.
            string realm = SessionManager.GetDomain(mechReq.SocketID);
            if (WTrace.TraceEnabled) WTrace.TraceVerbose("SSPI", MyType, "Initiating SSPI auth. Socket: {0} Domain: {1}", mechReq.SocketID, realm);
            SSPIAuthMechanism sspi = CreateMechanism(realm, _principalCreationDelegate);
            // This call sits outside the try below, so an exception from the first challenge
            // leaves this method instead of reaching the catch.
            SASLPacket sp = sspi.GenerateChallenge(mechReq);
            try
            {
                // In the success and failure branches the mechanism is never stored, so there is
                // no per-socket entry to remove.
                if (sp is SASLSuccessResponse)
                {
                    if (WTrace.TraceEnabled) WTrace.TraceVerbose("SSPI", MyType, "Invoking SASL success. Socket: {0} Domain: {1}", mechReq.SocketID, realm);
                    NegotiationComplete
                        .Invoke(
                            this,
                            new AuthNegotiationResult(
                                mechReq.SocketID,
                                sspi.AuthorizationID,
                                sspi.Principal,
                                sp,
                                true));
                }
                else if (sp is SASLFailureResponse)
                {
                    if (WTrace.TraceEnabled) WTrace.TraceVerbose("SSPI", MyType, "Invoking SASL failure. Socket: {0} Domain: {1}", mechReq.SocketID, realm);
                    NegotiationComplete
                        .Invoke(
                            this,
                            new AuthNegotiationResult(
                                mechReq.SocketID,
                                sspi.AuthorizationID,
                                sspi.Principal,
                                sp,
                                false));
                }
                else
                {
                    if (WTrace.TraceEnabled) WTrace.TraceVerbose("SSPI", MyType, "Continuing SASL. Socket: {0} Domain: {1}", mechReq.SocketID, realm);
                    // The mechanism must be stored before the challenge goes out, so that the
                    // client's reply finds it in SASLResponseHandler.
                    SetMechanismForSocketID(mechReq.SocketID, sspi);
                    // Stamping the request's socket id sends the challenge back to the client that
                    // asked.
                    sp.SocketID = mechReq.SocketID;
                    SendAndForget(sp);
                }
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled) WTrace.TraceError("SSPI", MyType, "SSPI auth for endpoint {0} failed with exception: {1}", sspi.AuthorizationID, e);
                // Drops any stored mechanism for the socket before reporting, then reports a
                // failed result with no principal and no response packet.
                RemoveSocket(mechReq.SocketID);
                SessionManager.Server.HandleException(new NotAuthorizedSASLException( "Error occurred during authentication", mechReq));
                NegotiationComplete
                    .Invoke(
                        this,
                        new AuthNegotiationResult(
                            mechReq.SocketID,
                            sspi.AuthorizationID,
                            null,
                            null,
                            false));
            }
        }

        protected override JabberID AuthenticatingJID(AuthMechanism mech, SASLResponse p)
        {
            // The cast assumes the stored mechanism came from CreateMechanism; the response packet
            // itself is not consulted.
            SSPIAuthMechanism sspi = (SSPIAuthMechanism)mech;
            return sspi.User;
        }

        public abstract SSPIAuthMechanism CreateMechanism(string realm, SSPIAuthMechanism.CreatePrincipalFromAuthenticatedUserDelegate principalCreationDelegate);
    }
}
