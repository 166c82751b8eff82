/*
 * Handles server-to-server dialback packets that arrive on an incoming socket. The public
 * ProcessPacket checks the packet type and hands it to a typed private overload. An initiate
 * request passes its key to the socket manager's StartAuthority. A verify request looks up the key
 * stored for its dialback ID and domain pair, then answers with a valid or invalid key response.
 * Any other packet raises an internal server error on the stream.
 */
#region Using Directives
using System;
using System.Net.Security;
using System.Net.Sockets;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Dialback;
using System.Security.Cryptography.X509Certificates;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.DrareTro.Core;

using Raldatro.Trace;
#endregion
using System.Security.Cryptography;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{
[Traceable(TraceLevel.Admin, "admin", "Negotiates incoming connection dialback packets")]
public class IncomingDialbackNegotiator
	{
		#region Member vars
		private const string TraceCategory = "S2S";
		#endregion

		#region Constructors
		/// <summary>
		/// With a private constructor and only static members, the class is used without instances.
		/// </summary>
		private IncomingDialbackNegotiator()
			{
			}
		#endregion

		#region Public Static Methods
		static public void ProcessPacket(IncomingS2SSocket incomingSocket, Packet p, PacketTransaction pt)
			{
			try
				{
				if( (p is InitiateDialbackRequest))
					{
					// The converted argument has a more specific type, so this call binds to a
					// private overload instead of calling the public method again.
					ProcessPacket(incomingSocket, WConvert.ToInitiateDialbackRequest(p), pt);
					return;
					}
				else if( (p is VerifyDialbackKeyRequest))
					{
					ProcessPacket(incomingSocket, WConvert.ToVerifyDialbackKeyRequest(p), pt);
					return;
					}
				else
					{
					if(WTrace.TraceEnabled)
						{
						WTrace.TraceError(TraceCategory, _myType, 
							"Incoming dialback connection from domain '{0}' to domain '{1}' in an invalid state. Cannot handle incoming packet on outgoing socket.  Closing down the stream with an Internal Server Error. Packet XML: {2}", 
							p.From, p.To, p);
						}
					// The error goes to the socket's exception handling; the socket is not closed
					// directly on this path.
					incomingSocket.HandleException(new InternalServerErrorStreamException(p.SocketID));
					}
				return;
				}
			catch(Exception)
				{
				// Every exception from either typed handler ends up here. It is not rethrown; the
				// socket manager is only asked to try closing the socket.
				incomingSocket.SocketManager.TryClose(incomingSocket);
				return;
				}
			}

		static private void ProcessPacket(IncomingS2SSocket incomingSocket, VerifyDialbackKeyRequest vdkr, PacketTransaction pt)
			{
			string originalDialbackKey = null;
			// The domain pair is built as (To, From), the same order used at 339, so the lookup
			// matches the key stored when the dialback began. An unknown ID ends the stream with
			// an invalid-ID error.
			if(!incomingSocket.SocketManager.TryGetDialbackKey(vdkr.DialbackID, new S2SDomainPair(vdkr.To, vdkr.From), out originalDialbackKey))
				{
				if(WTrace.TraceEnabled)
					{
					WTrace.TraceError(TraceCategory, _myType, 
						"The dialback ID ({0}) provided from domain '{1}' to domain '{2}' did not match any dialback id previously found. Closing down the stream with an Invalid ID Error.", 
						vdkr.DialbackID, vdkr.From, vdkr.To);
					}
				incomingSocket.HandleException(new InvalidIDStreamException(vdkr.SocketID));
				return;
				}

			// A plain string comparison, so the two keys must match exactly.
			if(originalDialbackKey.Equals(vdkr.DialbackKey))
				{
				if(WTrace.TraceEnabled)
					{
					WTrace.TraceVerbose(TraceCategory, _myType, 
						"The dialback key provided from domain '{0}' to domain '{1}' matched the dialback key we generated.  Sending a Valid Key Response.", 
						vdkr.From, vdkr.To);
					}
				// To and From are swapped so the reply goes back to the asking domain, and it
				// repeats the same dialback ID.
				ValidDialbackKeyResponse vdkre = new ValidDialbackKeyResponse(vdkr.SocketID, vdkr.To, vdkr.From, vdkr.DialbackID);
				incomingSocket.TrySend(vdkre);
				return;
				}

			if(WTrace.TraceEnabled)
				{
				WTrace.TraceVerbose(TraceCategory, _myType, 
					"The dialback key provided from domain '{0}' to domain '{1}' did not match the dialback key we generated.  Sending an Invalid Key Response.", 
					vdkr.From, vdkr.To);
				}
			InvalidDialbackKeyResponse idk = new InvalidDialbackKeyResponse(vdkr.SocketID, vdkr.To,	vdkr.From, vdkr.DialbackID);
			incomingSocket.TrySend(idk);
			return;
			}

		static private void ProcessPacket(IncomingS2SSocket incomingSocket, InitiateDialbackRequest idr, PacketTransaction pt)
			{
			incomingSocket.SocketManager.StartAuthority(incomingSocket, new S2SDomainPair(idr.To, idr.From), idr.DialbackKey);
			return;
			}
		#endregion

		#region Class - Instance Variables
		/// <summary>
		/// Shared by all calls as the trace source type.
		/// </summary>
		static Type _myType = typeof(IncomingDialbackNegotiator);
		#endregion
		}
}
