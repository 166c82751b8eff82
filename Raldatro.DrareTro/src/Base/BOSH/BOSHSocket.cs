using System;
using System.Net;
using Raldatro.Net.Security;
using System.Net.Sockets;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Base.BOSH
{
	/// <summary>
	/// This class is an XMPP socket specialised to work over BOSH
	/// </summary>
	public class BOSHSocket : XMPPSocket
	{
		/// <summary>
		/// Stays null until BoshSessionInfo is set; every send, close and stream lookup below reads
		/// it without a check, so it must be assigned before the socket is used.
		/// </summary>
		private BOSHSessionInformation _boshSessionInfo;
		private PacketProcessor _packetProcessor;

		/// <summary>
		/// Creates a BOSHSocket
		/// </summary>
		/// <param name="packetProc">The packet processor for this socket</param>
		/// <param name="uniqueSocketID">The ID for this socket</param>
		/// <param name="category">The category of this socket</param>
		/// <param name="direction">The direction of this socket</param>
		public BOSHSocket(PacketProcessor packetProc, long uniqueSocketID, SocketCategoryEnum category, SocketDirectionEnum direction)
			: base(packetProc, uniqueSocketID, category, direction)
		{
			// Kept here as well as in the base so the BOSH sender, receiver and socket manager can
			// be reached from the overrides.
			_packetProcessor = packetProc;
			StreamTypes = StreamTypesEnum.XMPP;
		} // BOSHSocket()

		/// <summary>
		/// Creates a BOSHSocket
		/// </summary>
		/// <param name="packetProc">The packet processor for this socket</param>
		/// <param name="uniqueSocketID">The ID for this socket</param>
		/// <param name="category">The category of this socket</param>
		/// <param name="direction">The direction of this socket</param>
		/// <param name="socketStreamType">The type of stream</param>
		public BOSHSocket(PacketProcessor packetProc, long uniqueSocketID, SocketCategoryEnum category, SocketDirectionEnum direction, SocketStreamTypeEnum socketStreamType)
			: base(packetProc, uniqueSocketID, category, direction, socketStreamType)
		{
			_packetProcessor = packetProc;
			StreamTypes = StreamTypesEnum.XMPP;
		} // BOSHSocket()

		public override IAsyncResult BeginConnect(IPEndPoint remoteEndPoint, IPEndPoint localEndPoint, SupportedSecureProtocol securityProtocol, AsyncCallback cb, Object state)
		{
			return base.BeginConnect(remoteEndPoint, localEndPoint, securityProtocol, cb, state);
		}
		/// <summary>
		/// Sends data to the stream asynchronously.
		/// </summary>
		/// <param name="data">The data to send to the stream</param>
		/// <param name="callback">The AsyncCallback to be invoked when this operation has completed.</param>
		/// <param name="state">The user defined state object.</param>
		/// <returns>Returns an IAsyncResult instance</returns>
		protected override IAsyncResult BeginStreamSend(byte[] data, AsyncCallback callback, Object state)
		{
			// Data is not written to a network stream of this object; the BOSH sender queues it
			// against the session, which picks the HTTP connection.
			return _packetProcessor.BoshSender.BeginSend(ref data, callback, state, _boshSessionInfo);
		}

		protected override void CloseSessionStream(string CloseType)
		{
			// The close type is not passed on; the BOSH receiver decides how the session is
			// closed.
			_packetProcessor.BoshReceiver.CloseSessionStream(_boshSessionInfo, SocketID);

		}

		public override void Connect(IPEndPoint remoteEndPoint, IPEndPoint localEndPoint, SupportedSecureProtocol securityProtocol, string targetHost)
		{
			base.Connect(remoteEndPoint, localEndPoint, securityProtocol, targetHost);
		}
		public override void EndConnect(IAsyncResult ar, string targetHost)
		{
			base.EndConnect(ar, targetHost);
		}

		protected override void EndStreamSend(IAsyncResult ar)
		{
			base.EndStreamSend(ar);
			// The base completion runs first, then the BOSH sender finishes its own bookkeeping
			// for the same result.
			_packetProcessor.BoshSender.EndSend(ar, _boshSessionInfo);
		}
		 /// <summary>
		 /// This socket owns no stream of its own: it borrows the stream of the last HTTP socket
		 /// the session used, and returns null when that socket can no longer be written to.
		 /// </summary>
		 protected override CompositeNetworkStream GetNetworkStream()
		{
			if (Active)
				return _packetProcessor.SocketManager.Sockets[_boshSessionInfo.LastSocketId].NetworkStream;
			return null;
		}
		protected override bool IsActive()
		{
			// Activity follows the last HTTP socket of the session, so it can change between calls
			// as connections come and go.
			return _packetProcessor.SocketManager.Sockets.IsSocketIDValidForWriting(_boshSessionInfo.LastSocketId);
		}
		protected override bool IsCompressed()
		{
			return Active && _packetProcessor.SocketManager.Sockets[_boshSessionInfo.LastSocketId].Compressed;
		}
		protected override void Receive(XMPPBuffer buffer)
		{
			base.Receive(buffer);
		}
		/// <summary>
		/// This method is used to inform the BOSH client socket that data has been received on its socket.
		/// </summary>
		/// <param name="buffer">The XMPPBuffer containinging received data.</param>
		public void ReceiveData(XMPPBuffer buffer)
		{
			Receive(buffer);
		}

		/// <summary>
		/// The length argument is ignored; the whole array is handed to the BOSH sender.
		/// </summary>
		protected override void StreamSend(byte[] dataToSend, int length)
		{
			_packetProcessor.BoshSender.Send(ref dataToSend, _boshSessionInfo);
		}
		
		public BOSHSessionInformation BoshSessionInfo
		{
			get { return _boshSessionInfo; }
			set { _boshSessionInfo = value; }
		} // BoshSessionInfo
	} // BOSHSocket
} // namespace Raldatro.DrareTro.Base.BOSH
