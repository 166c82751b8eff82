/*
 * Runs server-side SASL authentication for the X-FACEBOOK-TOKEN mechanism on an XMPP gateway.
 * AuthAsServer builds a FacebookAuthMechanism around the ValidateUserSession delegate and lets it
 * answer the client's mechanism request. It then either reports a finished negotiation through
 * NegotiationComplete, or stores the mechanism against the socket and sends the challenge. Later
 * SASLResponse packets reach SASLHandler and go to the inherited response handling, which names
 * the user through AuthenticatingJID. Checking the credentials is left to the user manager
 * configured for the socket.
 */
using System;
using System.Security.Principal;


using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.Facebook;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.SASL;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL
{
    [Trace.Traceable(Trace.TraceLevel.Info)]
    public class FacebookClientAuthNegotiator : AuthNegotiator
    {
        // consts for defining Facebook auth request identifiers
        private const string MECH_NAME					= "X-FACEBOOK-TOKEN";

		/// <summary>
		/// Created once in the constructor and handed to every FacebookAuthMechanism this instance
		/// builds, so each mechanism calls back into ValidateUserSession.
		/// </summary>
		private ValidateSessionDelegate _validateDelegate = null;
		
		public FacebookClientAuthNegotiator(XMPPGateway g) : base(g)
        {
			_validateDelegate = new ValidateSessionDelegate(ValidateUserSession);
            MechanismName = MECH_NAME;
        }


		public static string Name { get { return MECH_NAME; } }

        /// <summary>
        /// Casts the mechanism to FacebookAuthMechanism to read its UserId, then pairs that with
        /// the domain of the response's socket.
        /// </summary>
        protected override JabberID AuthenticatingJID(AuthMechanism mech, SASLResponse p)
        {
            FacebookAuthMechanism _mech = mech as FacebookAuthMechanism;
            return GetJID(p.SocketID, _mech.UserId);
        }

        private JabberID GetJID(long socketId, string userId)
        {
            string domain = this.SessionManager.GetDomain(socketId);
            // The resource part is empty, so the result is a bare user@domain JID.
            return new JabberID(userId, domain, string.Empty);
        }

        [HandlesPacketOfType(typeof(SASLResponse))]
		public void SASLHandler( PacketTransaction pt )
        {
            this.SASLResponseHandler(pt);
        }
		
		public override void AuthAsServer(SASLMechanismRequest mechReq)
		{
		    // Requests for any other mechanism are refused with ArgumentException before any state
		    // is created.
		    if (!mechReq.Mechanism.Equals(MECH_NAME))
		        throw new ArgumentException(string.Format(
		                                        "The mechanism request for '{0}' cannot be handled by this negotiator.  '{1}' required.",
		                                        mechReq.Mechanism, MECH_NAME));
		
		    FacebookAuthMechanism mech = new FacebookAuthMechanism(this._validateDelegate);
		    // GenerateChallenge and the JID lookup run before the try, so exceptions they throw
		    // reach the caller without the socket cleanup below.
		    SASLPacket processedResult = mech.GenerateChallenge(mechReq);
		    JabberID jid = GetJID(mechReq.SocketID, mech.UserId);
		    try
		    {
		        if (processedResult is SASLSuccessResponse)
		        {
                    this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, jid, mech.Principal, processedResult, true));
		        }
		        else if (processedResult is SASLFailureResponse)
		        {
                    this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, jid, mech.Principal, processedResult, false));
		        }
		        else // it's a challenge - store the mechanism state in the packet
		        {
		            // A challenge leaves the exchange open: the mechanism is kept for this socket
		            // so the client's next SASLResponse can continue it, and the outgoing packet
		            // is addressed to the same socket.
		            this.SetMechanismForSocketID(mechReq.SocketID, mech);
		            processedResult.SocketID = mechReq.SocketID;
					this.SendAndForget(processedResult);
		        }
		    }
		    catch (SASLException saslex)
		    {
                if (Trace.WTrace.TraceEnabled)
                {
                    Trace.WTrace.TraceError("Server", GetType(), "Facebook auth for user {0} failed with exception: {1}", jid, saslex);
                }
                
		        // Both failure paths drop the socket, report the error to the server and finish
		        // the negotiation as failed with no principal and no packet; only this branch
		        // forwards the SASLException unchanged.
		        this.RemoveSocket(mechReq.SocketID);
		        this.SessionManager.Server.HandleException(saslex);
		        this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, jid, null, null, false));
		    }
		    catch (Exception ex)
		    {
                if (Trace.WTrace.TraceEnabled)
                {
                    Trace.WTrace.TraceError("Server", GetType(), "Facebook auth for user {0} failed with exception: {1}", jid, ex);
                }
                this.RemoveSocket(mechReq.SocketID);
		        // Any other exception is replaced by a NotAuthorizedSASLException built from the
		        // original request.
		        this.SessionManager.Server.HandleException(
		            new NotAuthorizedSASLException("Error occurred during authentication", mechReq));
		        this.NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, jid, null, null, false));
		    }
		}

        private IPrincipal ValidateUserSession(string userid, string sessionKey, string secret, long socketID)
        {
            string domain = this.SessionManager.GetDomain(socketID);
            JabberID jid = new JabberID(userid, domain, string.Empty);
            UserManagerConfig config = this.SessionManager.GetUserManagerConfig(socketID);
            // The user manager is chosen per socket and receives the user id, session key, secret
            // and socket id together in a FacebookUserState; the principal it returns is this
            // method's result.
            return config.UserManagerInstance.AuthUserCustom(jid, this, new FacebookUserState(userid, sessionKey, secret, socketID));
        }
    }
}
