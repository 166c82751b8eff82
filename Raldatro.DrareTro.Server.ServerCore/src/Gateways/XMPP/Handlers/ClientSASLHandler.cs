/*
 * Runs client SASL login for the XMPP gateway. A mechanism request picks the gateway's
 * AuthNegotiator by mechanism name and starts server-side negotiation, and the negotiator reports
 * back through AuthCompleteCallback. A socket-ID set, guarded by a reader-writer lock, marks
 * negotiations in progress: the request handler adds the ID and the callback removes it, and only
 * a callback that finds the ID logs the user in or rejects them. An exception while starting
 * negotiation becomes a simulated failed result on that same completion path. Challenge-response,
 * failure and success packets are converted but otherwise ignored.
 */
using System;
using System.Collections.Generic;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.SASL;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
	/// <summary>
	/// ClientSASLHandler deals with SASL Challenge and SASL Challenge Response packets from the client and handles login via the
	/// system AuthNegotiator.
	/// </summary>
	[Traceable(TraceLevel.Medium)]
	public class ClientSASLHandler : PacketHandlerBase
	{
		/// <summary>
		/// A dictionary containing all sockets currently negotiating security
		/// </summary>
		private Dictionary<long, Object> _socketsInNegotiation;
		/// <summary>
		/// Guards _socketsInNegotiation; every acquisition here waits with an infinite timeout
		/// (-1).
		/// </summary>
		private System.Threading.ReaderWriterLock _socketRwLock;
		private XMPPGateway	_xmppGW;
        /// <summary>
        /// One delegate instance, assigned to every negotiator in the constructor.
        /// </summary>
        private AuthNegotiator.NegotiationCompleteDelegate _authComplete;

        private SafePerformanceCounter _loginSuccessCounter;
        private SafePerformanceCounter _loginSuccessPerSecondCounter;
        private SafePerformanceCounter _loginFailedCounter;
        private SafePerformanceCounter _loginFailedPerSecondCounter;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="g">The XMPPGateway this PacketHandler belongs to.</param>
		public ClientSASLHandler(XMPPGateway g) : base(g)
		{
			_xmppGW = g;
			_socketsInNegotiation	= new Dictionary<long, Object>();
			_socketRwLock			= new System.Threading.ReaderWriterLock();

            _authComplete = new AuthNegotiator.NegotiationCompleteDelegate(AuthCompleteCallback);

            // Every negotiator the gateway holds reports completion to this handler, so results
            // from any mechanism end up in AuthCompleteCallback.
            foreach (AuthNegotiator an in _xmppGW.Negotiators.Values)
            {
                an.NegotiationComplete = _authComplete;
            }

            // Each outcome has two counters, a running total and a per-second rate, and both are
            // incremented together on each success or failure.
            _loginSuccessCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Successful Logins");
            _loginFailedCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Failed Logins");
            _loginSuccessPerSecondCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Successful Logins / Sec");
            _loginFailedPerSecondCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Failed Logins / Sec");
		}

        #region SASL Packet Handling

        /// <summary>
        /// This handler isn't useful because we shouldn't be receiving SASLChallengeResponse packets.
        /// We send SASLChallenge packets to the client for authentication, not the opposite.
        /// </summary>
        /// <param name="pt">The incoming SASLChallengeResponse packet.</param>
        [HandlesPacketOfType(typeof(SASLChallengeResponse), false, false, false)]
        public void SASLChallengeResponseHandler(PacketTransaction pt)
        {
            // Conversion only; no reply is sent and no state changes.
            Core.SASL.SASLChallengeResponse		scr = WConvert.ToSASLChallengeResponse(pt.Packet);
        }

        /// <summary>
        /// Same as above: converted and ignored.
        /// </summary>
        [HandlesPacketOfType(typeof(SASLFailureResponse), false, false, false)]
        public void SASLFailureResponseHandler(PacketTransaction pt)
        {
            Core.SASL.SASLFailureResponse sfr = WConvert.ToSASLFailureResponse(pt.Packet);
        }

        [HandlesPacketOfType(typeof(SASLSuccessResponse), false, false, false)]
        public void SASLSuccessResponseHandler(PacketTransaction pt)
        {
            Core.SASL.SASLSuccessResponse ssr = WConvert.ToSASLSuccessResponse(pt.Packet);
        }

        /// <summary>
        /// Determines which AuthNegotiator to use for login based on the information in the packet.
        /// </summary>
        /// <param name="pt">The packet transaction containing the incoming packet</param>
        [HandlesPacketOfType(typeof(SASLMechanismRequest), false, false, false)]
        public void SASLMechanismRequestHandler(PacketTransaction pt)
        {
            // Requests from sockets outside the Client category are not processed here; the
            // transaction gets SetHandledFalseAllowTrue and the method returns.
            if (pt.Socket.Category != SocketCategoryEnum.Client)
            {
                pt.SetHandledFalseAllowTrue();
                return;
            }
            SASLMechanismRequest smr = WConvert.ToSASLMechanismRequest(pt.Packet);
            AuthNegotiator negotiator = null;
            try
            {
                _socketRwLock.AcquireReaderLock(-1);
                try
                {
                    // First, make sure that we weren't in the middle of SASL negotiation when we received this packet
                    if (_socketsInNegotiation.ContainsKey(pt.Socket.SocketID))
                    {
                        // Thrown while the reader lock is held; the inner finally still releases
                        // it. One of the catches below then simulates a failure for this socket,
                        // which removes its existing entry and closes its stream.
                        throw new NotAuthorizedSASLException("You are already in the middle of a SASL authentication process.  You cannot authenticate twice.", smr);
                    }

                    // Next, make sure that we support the Mechanism requested
                    if (_xmppGW.Negotiators.Contains(smr.Mechanism))
                    {
                        negotiator = _xmppGW.Negotiators[smr.Mechanism];
                        // Changing membership needs the writer lock. Upgrading from the held
                        // reader lock and then downgrading leaves exactly one reader lock for the
                        // finally below to release.
                        System.Threading.LockCookie lockCookie = _socketRwLock.UpgradeToWriterLock(-1);
                        try
                        {
                            // The dictionary is used as a set keyed by socket ID; the value is
                            // always null.
                            _socketsInNegotiation.Add(smr.SocketID, null);
                        }
                        finally
                        {
                            _socketRwLock.DowngradeFromWriterLock(ref lockCookie);
                        }
                    }
                    else
                    {
                        // No entry was added for an unsupported mechanism, so the simulated
                        // failure in the catch finds no ID and AuthCompleteCallback returns early:
                        // no failure packet, no stream close, no counter change.
                        throw new InvalidMechanismSASLException("The mechanism you have requested is not supported by this server.", smr);
                    }
                }
                finally
                {
                    _socketRwLock.ReleaseReaderLock();
                }

                // Negotiation starts only after the lock is released. The negotiator therefore
                // runs, and may call AuthCompleteCallback, while this method holds no lock.
                if (negotiator != null)
                {
                    negotiator.AuthAsServer(smr);
                }
            }
            catch (SASLException se)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning("Server", MyType, "SASL exception during Auth: {0}", se);
                }
                SessionManager.Server.HandleException(se);
                // Simulate an auth failed
                AuthCompleteCallback(null, new AuthNegotiationResult(smr.SocketID, null, null, null, false));
            }
            catch (ServerCore.DataAccess.ParameterOverflowException poe)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning("Server", MyType, "Overflow error in Auth: {0}", poe);
                }
                SessionManager.Server.HandleException(new BadProtocolSASLException(poe.Message, pt.Packet));
                // Simulate an auth failed
                AuthCompleteCallback(null, new AuthNegotiationResult(smr.SocketID, null, null, null, false));
            }
            catch (System.Security.SecurityException se)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning("Server", MyType, "Auth Failed: {0}", se);
                }
                SessionManager.Server.HandleException(new NotAuthorizedSASLException(se.Message, pt.Packet));
                // Simulate an auth failed
                AuthCompleteCallback(null, new AuthNegotiationResult(smr.SocketID, null, null, null, false));
            }
            catch (System.ComponentModel.Win32Exception w32e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning("Server", MyType, "Auth Failed: {0}", w32e);
                }
                SessionManager.Server.HandleException(new NotAuthorizedSASLException(w32e.Message, pt.Packet));
                // Simulate an auth failed
                AuthCompleteCallback(null, new AuthNegotiationResult(smr.SocketID, null, null, null, false));
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceWarning("Server", MyType, "Auth Failed: {0}", e);
                }
                SessionManager.Server.HandleException(new NotAuthorizedSASLException("Login Failed", pt.Packet));
                // Simulate an auth failed
                AuthCompleteCallback(null, new AuthNegotiationResult(smr.SocketID, null, null, null, false));
            }
            finally
            {
                // Runs on every path past the category check, failures included.
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handles one negotiation result. The socket ID is removed under the writer lock, so it
        /// acts as a one-time ticket: a second result for the same socket, or a result for a socket
        /// that never entered negotiation, returns at the else branch with no effect.
        /// </summary>
        private void AuthCompleteCallback(AuthNegotiator sender, AuthNegotiationResult result)
        {
            _socketRwLock.AcquireReaderLock(-1);
            try
            {
                if (_socketsInNegotiation.ContainsKey(result.SocketID))
                {
                    System.Threading.LockCookie lockCookie = _socketRwLock.UpgradeToWriterLock(-1);
                    try
                    {
                        _socketsInNegotiation.Remove(result.SocketID);
                    }
                    finally
                    {
                        _socketRwLock.DowngradeFromWriterLock(ref lockCookie);
                    }
                }
                else
                {
                    return;
                }
            }
            finally
            {
                _socketRwLock.ReleaseReaderLock();
            }

            if (result.Successful)
            {
                // We still want to perform system policy checking prior to Login
                bool denyLogin = SessionManager.CanUserPerformPolicy(result.BareJabberID.Server, "deny_login", result.Principal);

                // Last check to authorizer user's session
                if (denyLogin)
                {
                    // Set SASLFailure Response
                    Core.SASL.SASLFailureResponse failure = new SASLFailureResponse(result.SocketID, new NotAuthorizedSASLException("Login denied due to system policies"));
                    // Send Failure
                    SendAndForget(failure);

                    // Close their socket
                    SessionManager.AuthFailedCloseStreamIfNecessary(result.SocketID);
                    // A negotiation that succeeded but was refused by policy counts as a failed
                    // login.
                    _loginFailedCounter.Increment();
                    _loginFailedPerSecondCounter.Increment();
                    return;
                }

                // The login is recorded and the stream feature marked applied before the final packet
                // is sent: the client restarts its stream as soon as it reads the success.
                SessionManager.LoginUserNoResource(result.BareJabberID, result.Principal, result.SocketID, result.Anonymous);
                SessionManager.RemoveActiveSession(result.SocketID);
                _loginSuccessPerSecondCounter.Increment();
                _loginSuccessCounter.Increment();
                SessionManager.StreamFeatureApplied(result.SocketID, AuthMechanismsStreamFeature.Name);
                // A negotiator may supply no final packet; the login already recorded still
                // stands.
                if (result.FinalPacketToSend != null)
                {
                    SendAndForget(result.FinalPacketToSend);
                }
            }
            else
            {
                // The negotiator's failure packet, if there is one, is sent before the stream is
                // closed.
                if (result.FinalPacketToSend != null)
                {
                    SessionManager.Server.PacketProcessor.StreamSender.SendPacket(result.FinalPacketToSend);
                }
                SessionManager.AuthFailedCloseStreamIfNecessary(result.SocketID);
                _loginFailedCounter.Increment();
                _loginFailedPerSecondCounter.Increment();
            }
        }

        #endregion
	}
}
