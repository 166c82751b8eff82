/*
 * Negotiates the SASL EXTERNAL mechanism in both directions. As server, AuthAsServer runs an
 * ExternalAuthMechanism built with the delegate that judges whether a socket is already
 * authenticated. It turns the request's decoded payload into a JabberID and reports success or
 * failure through NegotiationComplete. As client, AuthAsClient sends the mechanism request when
 * the peer's features list SASL mechanisms. The overridden failure and success handlers then
 * report the outcome with a principal built from the JID the session manager holds for the socket.
 */
using System;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.External;
using System.Security.Principal;
using Raldatro.DrareTro.Server.ServerCore.Security.Principal;
using Raldatro.DrareTro.Base;
using System.Security.Cryptography.X509Certificates;

namespace Raldatro.DrareTro.Server.ServerCore.SASL
{
    public class ExternalAuthNegotiator : AuthNegotiator
    {
        private const string MECH_NAME = "EXTERNAL";
        /// <summary>
        /// Taken from the session manager in the constructor; it can be replaced through the
        /// property, and AuthAsServer builds each mechanism from whatever it holds at that moment.
        /// </summary>
        private ExternalAuthMechanism.IsExternallyAuthenticatedDelegate _externallyAuthenticatedDelegate = null;

        public ExternalAuthNegotiator(InProcessGatewayBase g) : base(g)
        {
            MechanismName = MECH_NAME;

            _externallyAuthenticatedDelegate = SessionManager.IsExternallyAuthenticatedDelegate;
        }

        /// <summary>
        /// Exposes the mechanism name without needing an instance.
        /// </summary>
        public static string Name
        {
            get { return MECH_NAME; }
        }
        public ExternalAuthMechanism.IsExternallyAuthenticatedDelegate IsExternallyAuthenticatedDelegate
        {
            get { return _externallyAuthenticatedDelegate; }
            set { _externallyAuthenticatedDelegate = value; }
        }

        public override void AuthAsServer(SASLMechanismRequest mechReq)
        {
            // string.Equals is ordinal and case-sensitive, so 'external' is rejected; this throw
            // happens outside the try, so NegotiationComplete is not called.
            if (mechReq.Mechanism.Equals(MECH_NAME) == false)
                throw new ArgumentException(string.Format("The mechanism request for '{0}' cannot be handled by this negotiator.  'EXTERNAL' required.", mechReq.Mechanism));
            
            try
            {
                ExternalAuthMechanism mech = new ExternalAuthMechanism(_externallyAuthenticatedDelegate);
                SASLPacket response = mech.GenerateChallenge(mechReq);

                // Decodes the request's payload into the identity the peer claims; a failure here
                // or in the JabberID constructor lands in the catch.
                string decoded = Utility.Decode(mechReq);
                JabberID id = new JabberID(decoded);

                // A response of any other type completes nothing.
                if (response is SASLFailureResponse)
                {
                    NegotiationComplete(this, new AuthNegotiationResult(
                            mechReq.SocketID, id, mech.Principal, response, false));
                }
                else if (response is SASLSuccessResponse)
                {
                    NegotiationComplete(this, new AuthNegotiationResult(
                            mechReq.SocketID, id, mech.Principal, response, true));
                }
            }
            catch (Exception)
            {
                // Any failure raises an internal-server-error stream exception for the socket and
                // still completes negotiation as unsuccessful, with no JID, principal or response.
                SessionManager.Server.HandleException(
                        new InternalServerErrorStreamException(mechReq.SocketID));

                NegotiationComplete(this, new AuthNegotiationResult(
                            mechReq.SocketID, null, null, null, false));
            }
        }

        public override void AuthAsClient(Core.Stream.StreamFeaturesResponse features, JabberID authID)
        {
            AuthMechanismsStreamFeature mechanisms = new AuthMechanismsStreamFeature();

            // Nothing is sent when the features carry no mechanisms list.
            if (mechanisms.ContainedInFeatures(features))
            {
                mechanisms.LoadFromFeatures(features);

                ExternalAuthMechanism mech = new ExternalAuthMechanism(authID);

                SASLMechanismRequest request = mech.GenerateMechanismRequest();
                request.SocketID = features.SocketID;

                SendAndForget(request);

                // Records null as the socket's mechanism once the request is sent.
                SetMechanismForSocketID(features.SocketID, null);
            }
        }

        protected override void ProcessSASLFailureResponse(JabberID authID,
                        AuthMechanism mech, SASLFailureResponse response)
        {
            // The JID comes from the session manager for the socket, not from authID; the
            // principal wraps that JID.
            JabberID jid = SessionManager.GetJID(response.SocketID);

            DrareTroIdentity identity = new DrareTroIdentity(jid);
            DrareTroPrincipal principal = new DrareTroPrincipal(identity);

            AuthNegotiationResult result =
                    new AuthNegotiationResult(response.SocketID,
                                jid, principal, null, false, AuthEntityEnum.Client);

            NegotiationComplete(this, result);
        }
        
        protected override void ProcessSASLSuccessResponse(JabberID authID,
                        AuthMechanism mech, SASLSuccessResponse response)
        {
            // Same as the failure path except that the result is marked successful.
            JabberID jid = SessionManager.GetJID(response.SocketID);

            DrareTroIdentity identity = new DrareTroIdentity(jid);
            DrareTroPrincipal principal = new DrareTroPrincipal(identity);

            AuthNegotiationResult result =
                    new AuthNegotiationResult(response.SocketID,
                                jid, principal, null, true, AuthEntityEnum.Client);

            NegotiationComplete(this, result);
        }

        protected override JabberID AuthenticatingJID(AuthMechanism mech, SASLResponse p)
        {
            this.SessionManager.GetJID(p.SocketID);

            return null;
        }
    }
}
