/*
 * Negotiates STARTTLS on server-to-server streams, on both ends of the handshake. An incoming
 * StartTLSRequest makes this side send a proceed response in the clear and switch the socket to
 * TLS as server. An incoming StartTLSProceedResponse makes it switch to TLS as client and reopen
 * the stream. Both handlers pick the StartTLSConfig for the socket's local domain from a private
 * table filled once in the constructor, and they share one certificate validation callback. On a
 * refusal or failure they send a STARTTLS abort and close the stream.
 */
#region Using Directives
    using System;
    using System.Collections;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    using Raldatro.Net.Security;
    using Raldatro.DrareTro.Administration;
    using Raldatro.DrareTro.Administration.ServerToServer;
    using Raldatro.DrareTro.Base;
    using Raldatro.DrareTro.Core;
    using Raldatro.DrareTro.Core.TLS;
    using Raldatro.DrareTro.Core.Stream;
    using Raldatro.DrareTro.Server.ServerCore.Configuration;
    using Raldatro.Trace;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer.Handlers
{
	/// <summary>
	/// Summary description for ServerTLSHandler extension to the Server To Server Gateway.
	/// </summary>
	[Traceable(TraceLevel.Low)]
	public class ServerTLSHandler : PacketHandlerBase
	{
		S2SGateway _s2sGateway;
		
		/// <summary>
		/// Keyed by StartTLSConfig.Domain; either handler aborts a socket whose local domain has no
		/// entry here.
		/// </summary>
		Hashtable _configsByDomain;

		/// <summary>
		/// Initializes a copy of the StartTLSConfig to avoide race conditions with the shared object
		/// </summary>
		/// <param name="g"></param>
		/// <param name="configsByDomain"></param>
		public ServerTLSHandler(S2SGateway g, Hashtable configsByDomain) : base(g)
		{
			_s2sGateway = g;
			_configsByDomain = new Hashtable();

			foreach(StartTLSConfig config in configsByDomain.Values)
			{
				// Hashtable.Add throws if two configs share a domain name, so duplicate domains
				// make construction fail.
				_configsByDomain.Add(config.Domain,config.Clone());
			}	
		}			

		[HandlesPacketOfTypeAttribute(typeof(Raldatro.DrareTro.Core.TLS.StartTLSRequest), false, false, false, PacketMappingSocketCategoryEnum.Server)]
		public void StartTLSRequestHandler (PacketTransaction pt)
		{
			StartTLSRequest request = WConvert.ToStartTLSRequest(pt.Packet);
			try
			{
				try
				{
					StartTLSConfig cfgByDomain = null;

					// The local domain of the socket, looked up by socket id, decides which
					// certificate and enable flag apply.
					string domainName = _s2sGateway.GetLocalDomain(request.SocketID).DomainName;
					if(_configsByDomain.Contains(domainName))
					{ 
						cfgByDomain = (StartTLSConfig) _configsByDomain[domainName];
						//Use the cert validation callback assigned to the netstream:
						pt.Socket.NetworkStream.RemoteCertificateValidation = new RemoteCertificateValidationCallback(OnRemoteCertValidation);
					}
					else
					{
						Abort(pt.Socket);
						return;
					}

					// Refuses when STARTTLS is off for S2S in this domain or the stream already
					// runs a secure protocol, so TLS is never layered twice; execution still
					// reaches the finally block.
					if (cfgByDomain.EnabledForS2S == false || pt.Socket.NetworkStream.SecureProtocol != SupportedSecureProtocol.None)
					{
						Abort(pt.Socket);
					}
					else 
					{
						IncomingS2SSocket s2sSocket = null;
						// The socket must still be registered as incoming, because it is marked
						// externally authenticated after the switch.
						if(!_s2sGateway.S2SSocketManager.TryGetIncomingSocket(request.SocketID,out s2sSocket))
						{
							//Somehow the socket does not exist anymore or has not been created yet...
							Abort(pt.Socket);
							return;
						}

						StartTLSProceedResponse proceed = new StartTLSProceedResponse(request.SocketID);
				
						// Ensure the response is sent in the clear.
						pt.Socket.Send(proceed.GetXML());
						
						pt.Socket.NetworkStream.RemoteCertificateValidation = new RemoteCertificateValidationCallback(OnRemoteCertValidation);
						// Starts the server-side handshake with TLSv1 and the domain's
						// certificate; the proceed packet has to be written before this call,
						// since traffic after it is encrypted.
						pt.Socket.NetworkStream.ChangeSecurityAsServer(SupportedSecureProtocol.TLSv1, cfgByDomain.Certificate, true);
						s2sSocket.IsExternallyAuthenticated = true;
						SessionManager.StreamFeatureApplied(request.SocketID, StartTLSStreamFeature.Name);
					}
				}
				catch(Exception e)
				{
					if(WTrace.TraceEnabled)
					{
						WTrace.TraceWarning("tls", GetType(), "Error occurred during server side of TLS negotiation: {0}", e);
					}
					IncomingS2SSocket s2sSocket = null;
					// Aborts only if the socket is still registered, so a socket that has already
					// been removed gets no abort packet.
					if(_s2sGateway.S2SSocketManager.TryGetIncomingSocket(request.SocketID,out s2sSocket))
					{
						Abort(pt.Socket);
					}
				}
			}
			finally
			{
				// Marks the transaction handled on every path, including the early returns and
				// caught exceptions.
				pt.SetHandledTrueAllowFalse();
			}
		}

		[HandlesPacketOfTypeAttribute(typeof(Raldatro.DrareTro.Core.TLS.StartTLSProceedResponse), false, false, false, PacketMappingSocketCategoryEnum.Server)]
		public void StartTLSProceedResponseHandler (PacketTransaction pt)
		{
			StartTLSProceedResponse response = WConvert.ToStartTLSProceedResponse(pt.Packet);
			try
			{
				try
				{
					StartTLSConfig cfgByDomain = null;

					string domainName = _s2sGateway.GetLocalDomain(response.SocketID).DomainName;
					if(_configsByDomain.Contains(domainName))
					{ 
						cfgByDomain = (StartTLSConfig) _configsByDomain[domainName];
					}
					else
					{
						Abort(pt.Socket);
						return;
					}

					if (cfgByDomain.EnabledForS2S == false || pt.Socket.NetworkStream.SecureProtocol != SupportedSecureProtocol.None)
					{
						Abort(pt.Socket);
					}
					else 
					{
						OutgoingS2SSocket s2sSocket = null;
						// The outgoing socket is found by the From/To domain pair of the response,
						// not by socket id.
						if(!_s2sGateway.S2SSocketManager.TryGetOutgoingSocket(new S2SDomainPair(response.From, response.To),out s2sSocket))
						{
							//Somehow the socket does not exist anymore or has not been created yet...
							//this can happen under the S2S Holding scaling enhancement, since processing is 
							//backlogged. 
							Abort(pt.Socket);
							return;
						}
				
						// The remote domain of the socket gives the server name passed to the
						// client handshake and the address of the reopened stream.
						JabberID jid = new JabberID( _s2sGateway.GetRemoteDomain(response.SocketID).DomainName);
						pt.Socket.NetworkStream.RemoteCertificateValidation = new RemoteCertificateValidationCallback(OnRemoteCertValidation);
						pt.Socket.NetworkStream.ChangeSecurityAsClient(SupportedSecureProtocol.TLSv1, cfgByDomain.Certificate, jid.Server, true);
						
						// restart the stream after negotiating TLS.  RFC 3920 page 55
						OpenStreamRequest open = new OpenStreamRequest(response.SocketID, jid, StreamNamespaceEnum.Server, "1.0");
						SendAndForget(open.GetXMLFragment(), open.SocketID);
					}
				}
				catch(Exception e)
				{
					if(WTrace.TraceEnabled)
					{
						WTrace.TraceWarning("tls", GetType(), "Error occurred during client side of S2S TLS negotiation: {0}", e);
					}
					OutgoingS2SSocket s2sSocket = null;
					if(_s2sGateway.S2SSocketManager.TryGetOutgoingSocket(new S2SDomainPair(response.From, response.To),out s2sSocket))
					{
						Abort(pt.Socket);
					}
				}
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Accepts any certificate when there are no policy errors or certificate verification is
		/// disabled in the gateway configuration. Otherwise a missing certificate, a chain error or
		/// a name mismatch each rejects it. For example, with verification enabled and only
		/// RemoteCertificateNameMismatch set, the first two flag checks pass through and the third
		/// returns false.
		/// </summary>
		protected bool OnRemoteCertValidation(object sender, X509Certificate certificate, 
			X509Chain chain, SslPolicyErrors sslPolicyErrors) 
		{
			if(sslPolicyErrors == SslPolicyErrors.None || !_s2sGateway.Configuration.CertificateVerification.Enabled)
			{
				return true;
			}
			
			if((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.RemoteCertificateNotAvailable)
			{
				return false;
			}

			if((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors)
			{
				return false;
			}

			if((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sends the abort packet first and then closes the stream by socket id; both handlers call
		/// this for every refusal.
		/// </summary>
		private void Abort(XMPPSocket socket)
		{
			StartTLSAbortResponse abortPacket = new StartTLSAbortResponse(socket.SocketID);
			SessionManager.Server.PacketProcessor.StreamSender.SendPacket(abortPacket);
			SessionManager.CloseClientStream(socket.SocketID);
		}
	}
}
