/*
 * Enforces the configured inbound connection cap by vetoing new sockets through the listener event
 * it subscribes to on construction, and Dispose unsubscribes it.
 */
using Raldatro.Trace;
using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore
{
	/// <summary>
	/// Manages inbound connection limits.
	/// </summary>
	[Traceable(TraceLevel.General, "admin", "Handles connection limits")]
	public sealed class Karma : IDisposable
	{
		private readonly Server _server;
		private readonly Type _myType;

		public Karma(Server s)
		{
			_server = s;
			_myType = GetType();
			_server.PacketProcessor.SocketManager.SocketListeners.AllowSocketToBeProcessed += AllowSocketToBeProcessed; 
		}
		private void AllowSocketToBeProcessed(XMPPSocket sckt, XMPPSocketListener originatingListener, ref bool AllowProcessing)
		{
			int maxConnections = _server.Configuration.MaxInboundConnections;
			// A configured limit of -1 turns the check off.
			if(maxConnections == -1)
				return;

			// Rejects only when the socket count exceeds the limit: with a limit of 100, a count
			// of 101 vetoes the socket while a count of exactly 100 lets it through.
			if (maxConnections < _server.PacketProcessor.SocketManager.Sockets.Count)
			{
				AllowProcessing = false;
				if(WTrace.TraceEnabled)
					WTrace.TraceWarning("Server", _myType, "Rejecting Inbound Connection from {0} due to Configured Connection Limits", sckt.Client.RemoteEndPoint);
			}
		}
		public void Dispose()
		{
			_server.PacketProcessor.SocketManager.SocketListeners.AllowSocketToBeProcessed -= AllowSocketToBeProcessed;
		}
	}
}
