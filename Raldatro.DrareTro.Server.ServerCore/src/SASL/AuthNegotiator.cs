/*
 * Base for server-side SASL negotiators. It keeps a table of in-progress mechanisms keyed by
 * socket id. A subclass starts an exchange and stores its mechanism with SetMechanismForSocketID.
 * SASLResponseHandler then looks up that mechanism for each client response and asks it for the
 * next packet. A challenge is sent back and the entry stays in place. A success, a failure or a
 * caught exception ends the exchange: the socket's entry is removed first, and then
 * NegotiationComplete is invoked with an AuthNegotiationResult. Table access is serialized on the
 * table's SyncRoot, while mechanism processing runs outside that lock.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Security.Principal;
using Raldatro.Trace;
using System.Collections;
using System;
using System.ComponentModel;
using System.Data;
using System.Security.Principal;

namespace Raldatro.DrareTro.Server.ServerCore.SASL
{
    /// <summary>
    /// Base class for server-side authentication negotiators
    /// </summary>
    public abstract class AuthNegotiator : PacketHandlerBase
    {
        #region Delegates
        public delegate void NegotiationCompleteDelegate(AuthNegotiator sender, AuthNegotiationResult result);
        #endregion

        #region Members
        private string _name;
        private NegotiationCompleteDelegate _negotiationComplete;
        /// <summary>
        /// Role names copied into each principal that BuildPrincipal creates for a successful
        /// authentication.
        /// </summary>
        private ArrayList _roles = new ArrayList();
        /// <summary>
        /// Maps a boxed long socket id to its pending AuthMechanism; every read and write takes the
        /// table's SyncRoot.
        /// </summary>
        private Hashtable _mechanismsBySocketID = new Hashtable();
        #endregion

        #region Mono/.NET abstract methods
        /// <summary>
        /// Identifies the JID that is authenticating with this SASLResponse.
        /// </summary>
        /// <param name="mech"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        protected abstract JabberID AuthenticatingJID(AuthMechanism mech, SASLResponse p);
        #endregion


        #region Constructors
        /// <summary>
        /// Takes the in-process gateway that the packet-handler base works with.
        /// </summary>
        public AuthNegotiator(InProcessGatewayBase g)
            : base(g)
        {
        }
        #endregion


        #region Public methods
        /// <summary>
        /// Mechanism name
        /// </summary>
        public string MechanismName
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Handler for when the negotiation with the mechanism completes or fails.
        /// </summary>
        public NegotiationCompleteDelegate NegotiationComplete
        {
            // Holds a single delegate; assigning it replaces any earlier handler. It is invoked
            // directly when an exchange ends, so it must be set before negotiation starts.
            get { return _negotiationComplete; }
            set { _negotiationComplete = value; }
        }

        /// <summary>
        /// Authenticate as a client, if the protocol supports it.
        /// </summary>
        /// <param name="features">The features available from the server, if already negotiated.</param>
        public virtual void AuthAsClient(StreamFeaturesResponse features, JabberID authID)
        {
            // Subclasses that support client-side authentication override this; the base always
            // throws.
            throw new NotImplementedException("This AuthNegotiator does not support this method.");
        }

        /// <summary>
        /// Use this negotiator to authenticate as a server, if the 
        /// underlying protocol supports it.
        /// </summary>
        /// <param name="mechReq">The mechanism request, if applicable.</param>
        public virtual void AuthAsServer(SASLMechanismRequest mechReq)
        {
            // Subclasses that can start a server-side exchange override this; the base always
            // throws.
            throw new NotImplementedException("This AuthNegotiator does not support this method.");
        }
        #endregion


        #region Protected Methods
        protected void RemoveSocket(long socketID)
        {
            // Removing a socket that has no entry does nothing, so ending paths can call this
            // without checking first.
            lock (_mechanismsBySocketID.SyncRoot)
            {
                if (_mechanismsBySocketID.Contains(socketID))
                {
                    _mechanismsBySocketID.Remove(socketID);
                }
            }
        }

        protected void SetMechanismForSocketID(long socketID, AuthMechanism mech)
        {
            lock (_mechanismsBySocketID.SyncRoot)
            {
                // A second mechanism for the same socket id replaces the first, so the most recent
                // one wins.
                _mechanismsBySocketID[socketID] = mech;
            }
        }

        /// <summary>
        /// Called to retrieve the secret password for authentication.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="bareUserJID"></param>
        /// <returns></returns>
        protected virtual object GetSecret(AuthMechanism sender, JabberID bareUserJID)
        {
            // The lookup uses the bare JID without resource, so all resources of one user share
            // one row.
            DataSet users = GatewayXMPPUsers.ReadGatewayXMPPUserByID(bareUserJID.JabberIDNoResource);
            if (users.Tables[0].Rows.Count > 0)
            {
                // Only the first matching row is read; when there are no rows the method returns
                // null.
                return Convert.ToString(users.Tables[0].Rows[0]["TextPassword"]);
            }
            return null;
        }

        /// <summary>
        /// Build an IPrincipal that matches the authentication ID and returns what's needed.
        /// </summary>
        /// <param name="authenticationID"></param>
        /// <param name="success"></param>
        /// <returns></returns>
        protected virtual IPrincipal BuildPrincipal(JabberID authenticationID, bool success)
        {
            // An identity and principal are always built; a failed attempt yields an
            // unauthenticated principal with no roles.
            DrareTroIdentity ident = new DrareTroIdentity(authenticationID);
            DrareTroPrincipal p = new DrareTroPrincipal(ident);

            // Added so we can evaluate if they are authenticated.
            if ( success )
            {
                ident.SetAuthenticated();

                foreach (string role in _roles)
                {
                    p.AddRole(role);
                }
            }

            return p;

        }

        protected virtual void ProcessSASLFailureResponse(JabberID authID, AuthMechanism mech, SASLFailureResponse response)
        {
            RemoveSocket(response.SocketID);
            
            // Must remove from _mechanismsBySocketID before NegotiationComplete call below
            
            AuthNegotiationResult result =
                new AuthNegotiationResult(response.SocketID, authID, mech.Principal, response, false);
            
            // The failure result still carries the mechanism's principal, not null, unlike the
            // exception paths in SASLResponseHandler.
            _negotiationComplete.Invoke(this, result);
        }
        protected virtual void ProcessSASLSuccessResponse(JabberID authID, AuthMechanism mech, SASLSuccessResponse response)
        {
            // Follows the same remove-before-callback order, so a completion handler never finds
            // this socket still pending.
            RemoveSocket(response.SocketID);
            
            AuthNegotiationResult result =
                new AuthNegotiationResult(response.SocketID, authID, mech.Principal, response, true);
            
            _negotiationComplete.Invoke(this, result);
        }
        protected virtual void ProcessSASLType(SASLResponse p, AuthMechanism mech)
        {
            
            SASLPacket sp = null;
            // The mechanism consumes the client's response and returns the next packet: a
            // challenge, a success or a failure.
            sp = mech.GenerateChallenge(p);

            // Copying the socket id routes any reply to the client that sent the response.
            sp.SocketID = p.SocketID;
            // NOTE: There should be no challenges coming in from the client here.
            if (sp is SASLFailureResponse)
            {
                // AuthenticatingJID is evaluated after GenerateChallenge, so the mechanism's state
                // already reflects this response.
                ProcessSASLFailureResponse(
                    AuthenticatingJID(mech, p),
                    mech,
                    (SASLFailureResponse)sp
                );
                return;
            }
            if (sp is SASLSuccessResponse)
            {
                ProcessSASLSuccessResponse(
                    AuthenticatingJID(mech, p),
                    mech,
                    (SASLSuccessResponse)sp
                );
                return;
            }
            // We are negotiating an exchange with the client; send the challenge
            SendAndForget(sp);
        }
        #endregion

        #region Packet handlers
        /// <summary>
        /// Entry point for each client SASLResponse. The packet is processed only when a mechanism
        /// is pending for its socket; every error ends the exchange with a failed result.
        /// </summary>
        public void SASLResponseHandler(PacketTransaction pt)
        {
            SASLResponse p = WConvert.ToSASLResponse(pt.Packet);

            AuthMechanism mech = null;

            // The lock covers only the lookup; ProcessSASLType runs outside it, so a slow
            // mechanism does not block other sockets.
            lock (_mechanismsBySocketID.SyncRoot)
            {
                if (_mechanismsBySocketID.Contains(p.SocketID))
                {
                    mech = (AuthMechanism)_mechanismsBySocketID[p.SocketID];
                }
                else
                {
                    // This return happens before the try, so the finally never marks the packet
                    // handled for a socket this negotiator does not know.
                    pt.SetHandledFalseAllowTrue();
                    return;
                }
            }

            try
            {
                ProcessSASLType(p, mech);
            }
            catch (SASLException ex)
            {
                if (WTrace.TraceEnabled) WTrace.TraceError ( "Server", GetType(), "Auth ({0}) for user {1} failed with exception: {2}", _name, AuthenticatingJID(mech, p), ex );
                RemoveSocket(p.SocketID);
                SessionManager.Server.HandleException(ex);
                _negotiationComplete
                    .Invoke(this,
                    new AuthNegotiationResult(p.SocketID, AuthenticatingJID(mech, p), null, null, false));
            }
            catch (ParameterOverflowException ex)
            {
                if (WTrace.TraceEnabled) WTrace.TraceError ( "Server", GetType(), "Auth ({0}) for endpoint {1} failed with exception: {2}", _name, pt.Socket.Client.RemoteEndPoint, ex );
                RemoveSocket(p.SocketID);
                SessionManager.Server.HandleException(new BadProtocolSASLException ( ex.Message, p ));
                _negotiationComplete
                    .Invoke(this,
                    new AuthNegotiationResult(p.SocketID, AuthenticatingJID(mech, p), null, null, false));
            }
            catch (System.Security.SecurityException ex)
            {
                if (WTrace.TraceEnabled) WTrace.TraceError ( "Server", GetType(), "Auth ({0}) for endpoint {1} failed with exception: {2}", _name, pt.Socket.Client.RemoteEndPoint, ex );
                RemoveSocket(p.SocketID);
                SessionManager.Server.HandleException(new NotAuthorizedSASLException(ex.Message, p));
                _negotiationComplete
                    .Invoke(this,
                    new AuthNegotiationResult(p.SocketID, AuthenticatingJID(mech, p), null, null, false));
            }
            catch (Win32Exception ex)
            {
                if (WTrace.TraceEnabled) WTrace.TraceError ( "Server", GetType(), "Auth ({0}) for endpoint {1} failed with exception: {2}", _name, pt.Socket.Client.RemoteEndPoint, ex );
                RemoveSocket(p.SocketID);
                SessionManager.Server.HandleException(new NotAuthorizedSASLException(ex.Message, p));
                _negotiationComplete
                    .Invoke(this,
                    new AuthNegotiationResult(p.SocketID, AuthenticatingJID(mech, p), null, null, false));
            }
            catch (Exception ex)
            {
                if (WTrace.TraceEnabled) WTrace.TraceError ( "Server", GetType(), "Auth ({0}) for endpoint {1} failed with exception: {2}", _name, pt.Socket.Client.RemoteEndPoint, ex );
                RemoveSocket(p.SocketID);
                SessionManager.Server.HandleException(new NotAuthorizedSASLException("Error occurred during authentication", p));
                _negotiationComplete
                    .Invoke(this,
                    new AuthNegotiationResult(p.SocketID, AuthenticatingJID(mech, p), null, null, false));
            }
            finally
            {
                // Every packet that reached processing is marked handled, whether the exchange
                // continued, ended or failed.
                pt.SetHandledTrueAllowFalse();
            }
        }
        #endregion
    }
}
