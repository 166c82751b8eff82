/*
 * Moves files peer to peer over raw byte sockets for a session. To send, SendFile hashes the file
 * with MD5, sends a request through the session, waits up to two minutes for a
 * LegacyFileTransferResponse and then returns an OutboundFileTransfer. To receive,
 * AllowRemoteConnection starts a listener, and each accepted socket is subscribed so that
 * IncomingData passes its bytes to the InboundFileTransfer created by the latest ReceiveFile call.
 * Bytes that arrive before ReceiveFile has run are dropped. Dispose detaches the accept handler
 * and tears down the listener.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net;
using System.IO;
using Raldatro.Net;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core
{
    [Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.API)]
    public class LegacyFileTransfer : ByteStreamConnector, IDisposable
    {
        /// <summary>
        /// Port used by the single-argument constructor's default endpoint, which takes the first
        /// address resolved for the machine name.
        /// </summary>
        public const int DEFAULT_RECEIVE_PORT = 9983;
        private Session _session;
        private XMPPSocketListener _listener = null;
        /// <summary>
        /// Only one inbound transfer is tracked at a time: each ReceiveFile call replaces it, and
        /// IncomingData feeds bytes from every subscribed socket into it.
        /// </summary>
        private InboundFileTransfer _inbound = null;
        private Hashtable _pendingTransfers = new Hashtable();

        /// <summary>
        /// Stays null unless the three-argument constructor or ListeningEndpoint sets it;
        /// AllowRemoteConnection passes it to the listener unchanged.
        /// </summary>
        private IPEndPoint _receivingEndpoint = null;
        private string _downloadPath = null;

        /// <summary>
        /// Setup a LegacyFile transfer asset with default listener and download paths
        /// </summary>
		public LegacyFileTransfer( Session session )
			:
			this(session, new IPEndPoint(Dns.GetHostEntry(Environment.MachineName).AddressList[0],DEFAULT_RECEIVE_PORT), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Raldatro Downloads"))
		{
		}
        
        /// <summary>
        /// Setup a LegacyFile transfer asset with default listener and custom download paths
        /// </summary>
        public LegacyFileTransfer(Session session, string downloadPath) : base(false)
        {
            _session = session;
            // Uses the session's packet processor and registers this connector with it.
            InternalPacketProcessor = _session.PacketProcessor;
            InternalPacketProcessor.RegisterConnector(this);
            // This overload never sets _receivingEndpoint, so it stays null until
            // ListeningEndpoint is assigned.
            _downloadPath = downloadPath;
            // The download folder is created here if absent, so that ReceiveFile can create files
            // in it later.
            if (!Directory.Exists(_downloadPath))
            {
                Directory.CreateDirectory(_downloadPath);
            }
        }

        /// <summary>
        /// Setup a LegacyFile transfer asset with defined listener and custom download paths
        /// </summary>
        public LegacyFileTransfer(Session session, IPEndPoint listenerEndpoint, string downloadPath) : base(false)
        {
            _session = session;
            InternalPacketProcessor = _session.PacketProcessor;
            InternalPacketProcessor.RegisterConnector(this);
            _receivingEndpoint = listenerEndpoint;
            _downloadPath = downloadPath;
            if (!Directory.Exists(_downloadPath))
            {
                Directory.CreateDirectory(_downloadPath);
            }
        }

        /// <summary>
        /// Creates a bidirectional peer-to-peer listener on _receivingEndpoint that handles raw
        /// bytes with no secure protocol, starts it and hooks its accept event.
        /// </summary>
        public void AllowRemoteConnection()
        {
            _listener = PacketProcessor.SocketManager.CreateXMPPSocketListener(Raldatro.Net.Security.SupportedSecureProtocol.None, _receivingEndpoint, SocketCategoryEnum.PeerToPeer, SocketDirectionEnum.BiDirectional, SocketStreamTypeEnum.RawBytes);
            _listener.Start();
            _listener.NewSocketAccepted += new XMPPSocketListener.NewSocketAcceptedEventHandler(NewSocketAcceptedByListener);
        }

        /// <summary>
        /// Removes the listener from the socket manager and disposes it; errors from either step
        /// are swallowed so that _listener is cleared in every case. Does nothing when no listener
        /// exists.
        /// </summary>
        public void DenyRemoteConnection()
        {
            if (_listener != null)
            {
                try
                {
                    PacketProcessor.SocketManager.SocketListeners.Remove(_listener);
                }
                catch
                {
                }
                try
                {
                    _listener.Dispose();
                }
                catch
                {
                }
                _listener = null;
            }
        }

        /// <summary>
        /// Unhooks the accept handler before tearing the listener down; does nothing when no
        /// listener exists.
        /// </summary>
        public void Dispose()
        {
            if (_listener != null)
            {
                try
                {
                    _listener.NewSocketAccepted -= new XMPPSocketListener.NewSocketAcceptedEventHandler(NewSocketAcceptedByListener);
                }
                catch
                {
                }
                DenyRemoteConnection();
            }
        }

        /// <summary>
        /// Bytes from any subscribed socket go to the current inbound transfer; when there is none,
        /// they are discarded.
        /// </summary>
        protected override void IncomingData(ref byte[] data, long socketID)
        {
            if (_inbound != null)
            {
                _inbound.Datareceived(ref data);
            }
        }

        private void NewSocketAcceptedByListener(XMPPSocket sckt, XMPPSocketListener originatingListener)
        {
            // The ID check keeps a socket from being subscribed twice.
            if (!IsSubscribedToSocketID(sckt.SocketID))
            {
                AddSocketSubscription(sckt.SocketID);
            }
        }

        /// <summary>
        /// Accepts a transfer request: creates or truncates the target file under the download
        /// folder, sends a response back to the sender, and wraps the open stream in a new
        /// InboundFileTransfer that becomes the current one.
        /// </summary>
        public InboundFileTransfer ReceiveFile(LegacyFileTransferRequest TransferRequest, IPEndPoint PublishedEndpoint)
        {

            // GetFileName drops any directory part of the remote name, so "a/b/c.txt" is saved as
            // "c.txt" directly in _downloadPath.
            string fName = Path.GetFileName(TransferRequest.FileName);
            string fullPath = Path.Combine(_downloadPath, fName);


            FileStream stream = new FileStream(fullPath, FileMode.Create);

            LegacyFileTransferResponse response = new LegacyFileTransferResponse(TransferRequest.From);
            response.Offset = 0;
            // FileMode.Create leaves the file empty, so the length reported here is 0.
            response.Length = stream.Length;
            response.IPPort = PublishedEndpoint.Port.ToString();
            response.IPAddress = PublishedEndpoint.Address.ToString();
            response.ID = TransferRequest.ID;

            _session.SendAndForget(response);

            // The response has already been sent at this point; if construction throws, the stream
            // is closed and the exception propagates to the caller.
            try
            {
                _inbound = new InboundFileTransfer(TransferRequest.FileSize, TransferRequest.FileHash, fullPath, stream);
            }
            catch (Exception)
            {
                stream.Close();
                throw;
            }
            return _inbound;
        }

        public OutboundFileTransfer SendFile(string FileName, JabberID ToJID, JabberID fromJID)
        {
            // A missing file raises FileNotFoundException before any packet is sent.
            if (!File.Exists(FileName))
            {
                throw new FileNotFoundException(FileName);
            }
            FileInfo info = new FileInfo(FileName);
            LegacyFileTransferRequest request = new LegacyFileTransferRequest(ToJID, fromJID);
            request.FileSize = info.Length;
            request.FileName = Path.GetFileName(FileName);
            request.FileDate = info.LastWriteTime.ToString();

            // The whole file is read once to compute its MD5, which is stored Base64-encoded in
            // FileHash; the finally block closes the stream even if hashing throws.
            System.Security.Cryptography.MD5CryptoServiceProvider hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
            FileStream stream = File.OpenRead(FileName);
            try
            {
                byte[] hash = hasher.ComputeHash(stream);
                request.FileHash = Convert.ToBase64String(hash, 0, hash.Length);
            }
            finally
            {
                stream.Close();
            }

            // Send this request to the target.
            // This is sent via session send to ensure we are targeting the correct path and destination of the message.
            Packet rspPkt = _session.Send(request, 120000);
            // Any result that is not a LegacyFileTransferResponse, null included, is reported as a
            // timeout.
            if (!(rspPkt is LegacyFileTransferResponse))
            {
                throw new Base.TimeoutException("No Response to file transfer request");
            }

            return new OutboundFileTransfer(InternalPacketProcessor, FileName, WConvert.ToFileTransferResponse(rspPkt));
        }

        /// <summary>
        /// Unlike the constructors, the setter does not create the directory.
        /// </summary>
        public string DownloadDirectory
        {
            get
            {
                return _downloadPath;
            }
            set
            {
                _downloadPath = value;
            }
        }

        /// <summary>
        /// The setter only changes the stored value; a listener that is already running keeps the
        /// endpoint it was created with.
        /// </summary>
        public IPEndPoint ListeningEndpoint
        {
            get
            {
                return _receivingEndpoint;
            }
            set
            {
                _receivingEndpoint = value;
            }
        }
    }
}
