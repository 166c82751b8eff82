using System;
using System.Collections;

using Raldatro.Net.Security;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.TLS;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
	/// <summary>
	/// Handles each request from the client to initiate TLS negotiation.
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class ClientTLSHandler : PacketHandlerBase
    {
        /// <summary>
        /// Keyed by domain; values are clones, so later changes to the configs passed in are not
        /// seen here.
        /// </summary>
        private Hashtable _configsByDomain;

        public ClientTLSHandler(XMPPGateway g, Hashtable configsByDomain)
            : base(g)
        {
            //copy TLS configs here so as not to trip over concurrent enumeration
            _configsByDomain = new Hashtable();
            // Hashtable.Add throws if two configs share a Domain, so each domain may appear only
            // once.
            foreach (StartTLSConfig config in configsByDomain.Values) {
                _configsByDomain.Add( config.Domain, config.Clone() );
            }
        }

		#region --- inbound ---

		/// <summary>
		/// This method handles incoming StartTLS Requests from the client
		/// </summary>
		/// <remarks>Do not send closing stream element after sending a failure
		/// element or a proceed element.  Those elements must be the last
		/// thing sent over an open stream</remarks>
		/// <param name="pt">The transaction holding the packet</param>
		[HandlesPacketOfType(typeof(StartTLSRequest), false, false, false, PacketMappingSocketCategoryEnum.Client)]
		public void StartTLSRequestHandler(PacketTransaction pt) {
            if (WTrace.TraceEnabled) {
                WTrace.TraceVerbose(this.GetType(), "Changing security on server for socket id {0}.", pt.Socket.SocketID);
            }
			StartTLSRequest request = WConvert.ToStartTLSRequest(pt.Packet);
			try {
				
				StartTLSConfig config = null;
                string domain = SessionManager.GetDomain( request.SocketID );
                //get config for fetching certificate
                if (_configsByDomain.Contains(domain)) {
                    config = (StartTLSConfig)_configsByDomain[domain];
                } else {
                    Abort(pt.Socket);
                    return;
                }

                // Refuse when client TLS is disabled for the domain, or the stream already runs a
                // secure protocol, so TLS is never layered twice.
                if (!config.EnabledForC2S || pt.Socket.NetworkStream.SecureProtocol != SupportedSecureProtocol.None) {
                    Abort( pt.Socket );
					return;
                }

                StartTLSProceedResponse startTLSProceedResponse = new StartTLSProceedResponse(request.SocketID);
					
				// Proceed must go out before the security change, while the stream is still plain,
				// so the client can read it.
				pt.Socket.Send(startTLSProceedResponse.GetXML());

                //clean out not negotiated stream features
                if (this.SessionManager.SessionExists(pt.Socket.SocketID)) {
                    this.SessionManager.RemoveActiveSession(pt.Socket.SocketID);
                }
                pt.Socket.NetworkStream.ChangeSecurityAsServer(
                    SupportedSecureProtocol.TLSv1, config.Certificate
                );
                // Reached only if the security change did not throw; on an exception the feature
                // is never marked applied.
                this.SessionManager.StreamFeatureApplied(request.SocketID, StartTLSStreamFeature.Name);

                if (WTrace.TraceEnabled) {
                    WTrace.TraceVerbose(this.GetType(), "Finished changing security on server for socket id {0}.", pt.Socket.SocketID);
                }
			} catch (Exception e) {
                if ( WTrace.TraceEnabled ) {
                    WTrace.TraceWarning(this.GetType(), "Exception in TLS negotiation {0}", e);
                }
                // Rethrown after logging; the finally block still marks the transaction handled.
                throw;
			} finally {
                // Runs on every path, including aborts and exceptions.
                pt.SetHandledTrueAllowFalse();
			}//end try-catch
		}

        private void Abort(XMPPSocket socket) {
            StartTLSAbortResponse abortResponse = new StartTLSAbortResponse(socket.SocketID);
            // Sent synchronously so the failure element is written before the stream is closed.
            this.SessionManager.SendPacketSynchronous(abortResponse);
            this.SessionManager.CloseClientStream(socket.SocketID);
        }

        #endregion

	}
}
