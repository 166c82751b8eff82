/*
 * Drives the outgoing side of server-to-server dialback. The public ProcessPacket converts each
 * packet that arrives on an outgoing socket to its concrete dialback response type and passes it
 * to the matching overload. An open-stream response starts dialback: the overload records the
 * stream ID, then generates, registers and sends a key. Key responses are relayed to the incoming
 * socket found by DialbackID as connection responses. Connection responses either mark the
 * outgoing socket authenticated or fail its queued packets. An exception while handling any packet
 * closes the outgoing socket.
 */
using System;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Dialback;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{
	[Traceable(TraceLevel.Info,"admin","Negotiates outgoing connection dialback packets")]
	public class OutgoingDialbackNegotiator
	{
		#region Fields

		private const string TraceCategory = "S2S";
		private static System.Type _myType = typeof(OutgoingDialbackNegotiator);

		#endregion

		#region Constructors

		private OutgoingDialbackNegotiator()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// The is checks pick the packet's runtime type, and the WConvert call passes it to the
		/// overload written for that type.
		/// </summary>
		public static void ProcessPacket(OutgoingS2SSocket outgoingSocket, Packet p , PacketTransaction pt)
		{
			
			// Any exception, from a conversion or from an overload, is swallowed here and the
			// outgoing socket is closed instead.
			try
			{				
				if(p is DialbackOpenStreamResponse)
				{					
					ProcessPacket(outgoingSocket,WConvert.ToDialbackOpenStreamResponse(p),pt);					
				}
				else if(p is ValidDialbackKeyResponse)
				{					
					ProcessPacket(outgoingSocket,WConvert.ToValidDialbackKeyResponse(p),pt);							
				}
				else if(p is InvalidDialbackKeyResponse)
				{					
					ProcessPacket(outgoingSocket,WConvert.ToInvalidDialbackKeyResponse(p),pt);							
				}				
				else if(p is ValidDialbackConnectionResponse)
				{					
					ProcessPacket(outgoingSocket,WConvert.ToValidDialbackConnectionResponse(p),pt);							
				}				
				else if(p is InvalidDialbackConnectionResponse)
				{					
					ProcessPacket(outgoingSocket,WConvert.ToInvalidDialbackConnectionResponse(p),pt);							
				}
				else if(p is ErrorDialbackConnectionResponse)
				{					
					ProcessPacket(outgoingSocket,WConvert.ToErrorDialbackConnectionResponse(p),pt);							
				}
                else
				{
					if(WTrace.TraceEnabled)
					{
						WTrace.TraceError(TraceCategory,_myType,"Outgoing dialback connection from domain '{0}' to domain '{1}' in an invalid state. Cannot handle incoming packet on outgoing socket. "+
							" Closing down the stream with an Internal Server Error.", outgoingSocket.DomainPair.LocalDomain , outgoingSocket.DomainPair.RemoteDomain);
					}
					
					// A packet of any other type cannot be handled on an outgoing socket, so the
					// stream ends with an internal server error.
					outgoingSocket.HandleException(new InternalServerErrorStreamException(p.SocketID));
				}
			}
			catch(Exception)
			{
				outgoingSocket.SocketManager.TryClose(outgoingSocket);			
			}						
		}

		private static void ProcessPacket(OutgoingS2SSocket outgoingSocket, DialbackOpenStreamResponse dbosr , PacketTransaction pt)
		{		
			// The remote's stream ID is stored on the socket before GenerateDialbackKey runs,
			// since that call takes the socket as its input.
			outgoingSocket.StreamId = dbosr.ID;
			string DialbackKey = outgoingSocket.SocketManager.GenerateDialbackKey(outgoingSocket);
			// The key is registered with the socket manager under this socket's ID and domain
			// pair.
			outgoingSocket.SocketManager.AddDialbackKey(DialbackKey,dbosr.SocketID, outgoingSocket.DomainPair);

			InitiateDialbackRequest idr = new InitiateDialbackRequest(dbosr.SocketID, outgoingSocket.DomainPair.LocalDomainJID,outgoingSocket.DomainPair.RemoteDomainJID,DialbackKey);			
			
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TraceCategory,_myType,"Dialback open stream response received " +
					"from domain '{0}' to domain '{1}'.  Sending the following Initiate Dialback Request: {2}",
					outgoingSocket.DomainPair.RemoteDomain, outgoingSocket.DomainPair.LocalDomain, idr
					);
			}
			
			// The dialback request goes out before the packets queued during negotiation are sent.
			outgoingSocket.TrySend(idr);
			outgoingSocket.SendQueuedNegotiationPackets();
		}

		private static void ProcessPacket(OutgoingS2SSocket outgoingSocket, ErrorDialbackConnectionResponse edcr , PacketTransaction pt)
		{
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceWarning(TraceCategory,_myType,"Error Dialback Connection Response " +
					"received from domain '{0}' to domain '{1}'.",
					outgoingSocket.DomainPair.RemoteDomain, outgoingSocket.DomainPair.LocalDomain
					);
			}

			// Senders of queued packets are told RemoteServerNotFound with action Cancelled; this
			// overload does not close the socket.
			outgoingSocket.NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerNotFound,PacketExceptionActionTypeEnum.Cancelled);
		}
			
        
		private static void ProcessPacket(OutgoingS2SSocket outgoingSocket, InvalidDialbackConnectionResponse idcr , PacketTransaction pt)
		{			
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceWarning(TraceCategory,_myType,"Invalid Dialback Connection Response " +
					"received from domain '{0}' to domain '{1}'.",
					outgoingSocket.DomainPair.RemoteDomain, outgoingSocket.DomainPair.LocalDomain
					);
			}

			// Handled the same way as an error connection response.
			outgoingSocket.NotifySendersOfQueuedPacketsOfConnectionFailure(PacketExceptionTypeEnum.RemoteServerNotFound,PacketExceptionActionTypeEnum.Cancelled);
		}

		private static void ProcessPacket(OutgoingS2SSocket outgoingSocket, ValidDialbackConnectionResponse vdcr, PacketTransaction pt)
		{			
			// In this class, only a valid connection response marks the outgoing socket
			// authenticated.
			outgoingSocket.SetAuthenticated();
		}

		private static void ProcessPacket(OutgoingS2SSocket outgoingSocket, InvalidDialbackKeyResponse idkr , PacketTransaction pt)
		{
			IncomingS2SSocket creatingSocket = null;

			// If the incoming socket for this DialbackID still exists, it is told the connection
			// is invalid and then closed; the outgoing socket is closed either way.
			if(outgoingSocket.SocketManager.TryGetIncomingSocket(idkr.DialbackID,out creatingSocket))
			{
				InvalidDialbackConnectionResponse idcr = new InvalidDialbackConnectionResponse(creatingSocket.SocketId,outgoingSocket.DomainPair.LocalDomainJID,outgoingSocket.DomainPair.RemoteDomainJID);
				
				creatingSocket.TrySend(idcr);
				creatingSocket.SocketManager.TryClose(creatingSocket);
			}
			
			outgoingSocket.SocketManager.TryClose(outgoingSocket);
		}

		private static void ProcessPacket(OutgoingS2SSocket outgoingSocket, ValidDialbackKeyResponse vdkr, PacketTransaction pt)
		{				
			// The key result must be addressed to this server's local domain, or the stream fails
			// with host-unknown.
			if(!vdkr.To.Equals(outgoingSocket.DomainPair.LocalDomainJID))
			{
				outgoingSocket.HandleException(new HostUnknownStreamException(vdkr.SocketID));
				return;
			}
			
			IncomingS2SSocket creatingSocket = null;
		
			// If no incoming socket matches the DialbackID, the stream fails with an invalid-id
			// exception.
			if(!outgoingSocket.SocketManager.TryGetIncomingSocket(vdkr.DialbackID,out creatingSocket))
			{
				outgoingSocket.HandleException(new InvalidIDStreamException(vdkr.SocketID));
				return;
			}

			ValidDialbackConnectionResponse vdcr = new ValidDialbackConnectionResponse(creatingSocket.SocketId,outgoingSocket.DomainPair.LocalDomainJID,outgoingSocket.DomainPair.RemoteDomainJID);
	
			// On success the incoming socket gets a valid connection response, and the outgoing
			// socket stays open, unlike on the invalid-key path.
			creatingSocket.TrySend(vdcr,true);			
		}	

		#endregion
	}
}
