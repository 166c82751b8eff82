/*
 * Runs the SASL PLAIN exchange for client sockets. AuthAsServer checks the requested mechanism
 * name, builds a PlainAuthMechanism bound to the socket's domain, and lets it judge the request. A
 * success or failure is reported through NegotiationComplete. A challenge is kept against the
 * socket and sent, and later SASLResponse packets reach SASLHandler, which passes them to the base
 * handler. Credential checks call back into ValidateUserPlain, which asks the user manager
 * configured for that socket.
 */
using System;
using System.Security.Principal;
using System.ComponentModel;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.SASL;
using Raldatro.DrareTro.Core.SASL.Plain;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL
{
    [Trace.Traceable(Trace.TraceLevel.Info)]
    public class PlainClientAuthNegotiator : AuthNegotiator
    {
        /// <summary>
        /// The requested mechanism must equal this string exactly, and string Equals is ordinal and
        /// case-sensitive, so a request for "plain" is rejected with ArgumentException.
        /// </summary>
        private const string MECH_NAME = @"PLAIN";

        /// <summary>
        /// Built once in the constructor and given to every PlainAuthMechanism, so each credential
        /// check goes through ValidateUserPlain on this instance.
        /// </summary>
        private ValidatePlainSecretDelegate _validateDelegate = null;

        public PlainClientAuthNegotiator(XMPPGateway g) : base(g)
        {
            // The delegate is created before MechanismName is set; neither depends on the other.
            _validateDelegate = new ValidatePlainSecretDelegate(ValidateUserPlain);
            MechanismName = MECH_NAME;
        }

        /// <summary>
        /// Static, so callers can read the mechanism name without building a negotiator.
        /// </summary>
        public static string Name { get { return MECH_NAME; } }

        /// <summary>
        /// The user manager is looked up per socket, so two sockets can be checked by different
        /// user managers. Whatever AuthUserPlain returns goes back to the mechanism unchanged.
        /// </summary>
        private IPrincipal ValidateUserPlain(string secret, JabberID authID, long socketID)
        {
            UserManagerConfig config = this.SessionManager.GetUserManagerConfig(socketID);
            return config.UserManagerInstance.AuthUserPlain(authID, secret);
        }

        public override void AuthAsServer(SASLMechanismRequest mechReq)
        {
            // Calling Equals on Mechanism throws NullReferenceException if the request carries no
            // mechanism name.
            if (!mechReq.Mechanism.Equals(MECH_NAME))
                throw new ArgumentException(string.Format(
                                                "The mechanism request for '{0}' cannot be handled by this negotiator.  '{1}' required.",
                                                mechReq.Mechanism, MECH_NAME));

            // The socket's domain is passed in so the mechanism can qualify a bare user name into
            // a JID.
            PlainAuthMechanism mech = new PlainAuthMechanism(this._validateDelegate, this.Gateway.SessionManager.GetDomain(mechReq.SocketID));
            // GenerateChallenge runs outside the try, so an exception it throws skips the socket
            // cleanup and completion report below.
            SASLPacket processedResult = mech.GenerateChallenge(mechReq);

            try
            {
                // Only success and failure packets are tested by type, so any other packet type
                // falls to the challenge branch.
                if (processedResult is SASLSuccessResponse)
                {
                    // Completion passes the authorization identity together with the mechanism's
                    // principal and the success packet.
                    this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, mech.AuthorizationID, mech.Principal, processedResult, true));
                }
                else if (processedResult is SASLFailureResponse)
                {
                    this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, mech.AuthorizationID, mech.Principal, processedResult, false));
                }
                else // it's a challenge - store the mechanism state in the packet
                {
                    // Keeping the mechanism lets SASLHandler continue the exchange on the next
                    // SASLResponse from this socket.
                    this.SetMechanismForSocketID(mechReq.SocketID, mech);
                    // The socket id is copied from the request so the outgoing challenge carries
                    // the id of the socket that asked.
                    processedResult.SocketID = mechReq.SocketID;
					this.SendAndForget(processedResult);
                }
            }
            catch (SASLException saslex)
            {
                if (Raldatro.Trace.WTrace.TraceEnabled)
                {
                    Trace.WTrace.TraceError("Server", GetType(), "Plain auth for user {0} failed with exception: {1}",
                                            mech.AuthorizationID, saslex);
                }

                // Each failure path drops the socket, reports the error, then completes with a
                // failed result and no principal, in that order.
                this.RemoveSocket(mechReq.SocketID);
                this.SessionManager.Server.HandleException(saslex);
                this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, mech.AuthorizationID, null, null, false));
            }
            catch (System.Security.SecurityException secex)
            {
                // SASLException is caught first and passed on as it is. The narrower security and
                // Win32 types come before the general catch, which would otherwise absorb them.
                if (Raldatro.Trace.WTrace.TraceEnabled)
                {
                    Trace.WTrace.TraceError("Server", GetType(), "Plain auth for endpoint {0} failed with exception: {1}",
                                            mech.AuthorizationID, secex);
                }
                
                this.RemoveSocket(mechReq.SocketID);
                // Security and Win32 errors from user lookup are returned to the client as
                // not-authorized, keeping only their message.
                this.SessionManager.Server.HandleException(new NotAuthorizedSASLException(secex.Message, mechReq));
                this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, mech.AuthorizationID, null, null, false));
            }
            catch (Win32Exception win32ex)
            {
                if (Trace.WTrace.TraceEnabled)
                {
                    Trace.WTrace.TraceError("Server", GetType(), "Plain auth for endpoint {0} failed with exception: {1}",
                                            mech.AuthorizationID, win32ex);
                }

                this.RemoveSocket(mechReq.SocketID);
                this.SessionManager.Server.HandleException(new NotAuthorizedSASLException(win32ex.Message, mechReq));
                this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, mech.AuthorizationID, null, null, false));
            }
            catch (Exception ex)
            {
                if (Trace.WTrace.TraceEnabled)
                {
                    Trace.WTrace.TraceError("Server", GetType(), "Plain auth for endpoint {0} failed with exception: {1}",
                                            mech.AuthorizationID, ex);
                }

                this.RemoveSocket(mechReq.SocketID);
                this.SessionManager.Server.HandleException(
                    new NotAuthorizedSASLException("Error occurred during authentication", mechReq));
                this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, mech.AuthorizationID, null, null, false));
            }
        }

        /// <summary>
        /// The mapping names the Client socket category, unlike the Facebook negotiator's handler,
        /// which takes the attribute without arguments.
        /// </summary>
        [HandlesPacketOfType(typeof(SASLResponse), false, false, false, PacketMappingSocketCategoryEnum.Client)]
		public void SASLHandler( PacketTransaction pt )
        {
            // The handler adds nothing of its own and only exists to carry the packet mapping for
            // this mechanism.
            this.SASLResponseHandler(pt);
        }

        protected override JabberID AuthenticatingJID(AuthMechanism mech, SASLResponse p)
        {
            // A direct cast, so a mechanism of any other type throws InvalidCastException here
            // rather than producing null.
            PlainAuthMechanism _mech = (PlainAuthMechanism) mech;
            // The authentication identity is the one whose credentials were checked; completion
            // reports AuthorizationID instead.
            return _mech.AuthenticationID;
        }
    }
}
