/*
 * Sends and receives files over peer-to-peer raw-byte sockets. SendFile hashes a local file, sends
 * a FileTransferRequest through the session and wraps the reply in an OutboundFileTransfer.
 * ReceiveFile answers an incoming request with the endpoint to connect to and opens the target
 * file. The constructors register this connector with the session's packet processor and make sure
 * the download folder exists. AllowRemoteConnection opens a listener whose accepted sockets are
 * subscribed here, so their bytes reach IncomingData and are relayed to the current inbound
 * transfer. DenyRemoteConnection and Dispose tear the listener down.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;

using Raldatro.Net.Security;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Implementation of XEP-0096 - SI File Transfer
	/// 
	/// http://www.jabber.org/jeps/jep-0096.html
	/// 
	/// Very simple, and quite sloppy right now.
	/// </summary>
	[Traceable(TraceLevel.Low)]
	public class FileTransfer : ByteStreamConnector, IDisposable
	{
		/// <summary>
		/// Used only by the session-only constructor, together with the first address DNS returns
		/// for the local machine name.
		/// </summary>
		public const int DEFAULT_RECEIVE_PORT = 9983;
		private string _downloadPath;
		/// <summary>
		/// Only one inbound transfer is tracked: each ReceiveFile call replaces it, and
		/// IncomingData relays to whichever one is current.
		/// </summary>
		private InboundFileTransfer _inbound;
		private XMPPSocketListener _listener;
		private Hashtable _pendingTransfers = new Hashtable();
		/// <summary>
		/// Stays null after the downloadPath-only constructor unless ListeningEndpoint is set
		/// before AllowRemoteConnection.
		/// </summary>
		private IPEndPoint _receivingEndpoint;
		private Session _session;
	
		public FileTransfer(Session session) : this(session, new IPEndPoint(Dns.GetHostByName(Environment.MachineName).AddressList[0], DEFAULT_RECEIVE_PORT),
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Mividor Downloads"))
		{}

		public FileTransfer(Session session, string downloadPath) : base(false)
		{
			_session = session;
			InternalPacketProcessor = _session.PacketProcessor;
			InternalPacketProcessor.RegisterConnector(this);

			_downloadPath = downloadPath;
			// Creates the download folder up front so that ReceiveFile can open files inside it.
			if (!Directory.Exists(_downloadPath))
				Directory.CreateDirectory(_downloadPath);
		}

		public FileTransfer(Session session, IPEndPoint listenerEndpoint, string downloadPath) : base(false)
		{
			_session = session;
			InternalPacketProcessor = _session.PacketProcessor;
			InternalPacketProcessor.RegisterConnector(this);
			
			_receivingEndpoint = listenerEndpoint;

			_downloadPath = downloadPath;
			if (!Directory.Exists(_downloadPath))
				Directory.CreateDirectory(_downloadPath);
		}

		#region Incoming

		public void AllowRemoteConnection()
		{
			// The listener carries raw bytes between peers with no secure protocol.
			_listener = PacketProcessor.SocketManager.CreateXMPPSocketListener(SupportedSecureProtocol.None, _receivingEndpoint, 
				SocketCategoryEnum.PeerToPeer, SocketDirectionEnum.BiDirectional, SocketStreamTypeEnum.RawBytes);
			_listener.Start();
			_listener.NewSocketAccepted += new XMPPSocketListener.NewSocketAcceptedEventHandler(NewSocketAcceptedByListener);
		}

		public void DenyRemoteConnection()
		{
			if(_listener != null)
			{
				// Each teardown step swallows its own exceptions, so a failed removal still lets
				// the listener be disposed and the field be cleared.
				try
				{
					PacketProcessor.SocketManager.SocketListeners.Remove(_listener);
				}
				catch
				{
					//Do Nothing
				}

				try
				{
					_listener.Dispose();
				}
				catch
				{
					//Do Nothing
				}
				_listener = null;
			}
		}

		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			if (_listener != null)
			{
				try
				{
					// Unhooks the accept handler and then lets DenyRemoteConnection do the rest;
					// Dispose does nothing when no listener is open.
					_listener.NewSocketAccepted -= new XMPPSocketListener.NewSocketAcceptedEventHandler(NewSocketAcceptedByListener);
				}
				catch
				{
					//Don't Care
				}
				DenyRemoteConnection();
			}
		}
		#endregion

		protected override void IncomingData(ref byte[] data, long socketID)
		{
			//relay to the inbound file transfer object
			if(_inbound != null)
				_inbound.Datareceived(ref data);
		}

		private void NewSocketAcceptedByListener(XMPPSocket sckt, XMPPSocketListener originatingListener)
		{
			// Ignores sockets that are already subscribed, so each socket ID is added once.
			if(IsSubscribedToSocketID(sckt.SocketID))
				return;
			AddSocketSubscription(sckt.SocketID);
		}

		public InboundFileTransfer ReceiveFile(FileTransferRequest TransferRequest, IPEndPoint PublishedEndpoint)
		{
			// Only the file-name part of the remote name is kept, so the file is created directly
			// in the download folder.
			string				filename	= Path.GetFileName(TransferRequest.FileName);
			string				filePath	= Path.Combine(_downloadPath, filename);
			FileStream			filestream	= new FileStream(filePath, FileMode.Create);
			
			FileTransferResponse response	= new FileTransferResponse(TransferRequest.From);
			response.Offset					= 0;
			response.Length					= filestream.Length;
			response.IPPort					= PublishedEndpoint.Port;
			response.IPAddress				= PublishedEndpoint.Address.ToString();
			response.ID						= TransferRequest.ID;

			// Sent without waiting for an answer; the reply reuses the request ID so the sender
			// can pair it with its request.
			_session.SendAndForget(response);

			// If the transfer object cannot be built, the open file is closed before rethrowing so
			// its handle is not left open.
			try
			{
				_inbound = new InboundFileTransfer(TransferRequest.FileSize, TransferRequest.FileHash, filePath, filestream); 
			}
			catch(Exception)
			{
				filestream.Close();
				throw;
			}
			return _inbound;
		}

		public OutboundFileTransfer SendFile(string FileName, JabberID ToJID, JabberID fromJID)
		{
			// Fails early instead of sending a request for a file that does not exist.
			if(!File.Exists(FileName))
				throw new FileNotFoundException(FileName);

			FileInfo info = new FileInfo(FileName);
			FileTransferRequest request	=new FileTransferRequest(ToJID, fromJID);
			request.FileSize				= info.Length;
			request.FileName				= Path.GetFileName(FileName);
			request.FileDate				= info.LastWriteTime.ToString();

			// The MD5 digest of the whole file is sent Base64 encoded; the read stream is closed
			// even if hashing throws.
			HashAlgorithm hasher = new MD5CryptoServiceProvider();
			System.IO.Stream newFileStream = File.OpenRead(FileName);
			try
			{
				byte[] hash = hasher.ComputeHash(newFileStream);
				request.FileHash = Convert.ToBase64String(hash, 0, hash.Length);
			}
			finally
			{
				newFileStream.Close();
			}

			// Blocks on the session with 120000 as its limit; any answer other than a
			// FileTransferResponse, including none at all, is raised as a TimeoutException.
			Packet response = _session.Send(request, 120000);

			if(!(response is FileTransferResponse))
				throw new Base.TimeoutException("No Response to file transfer request");
			return new OutboundFileTransfer(this.InternalPacketProcessor, FileName, WConvert.ToFileTransferResponse(response));
		}


		
		#region Get/Sets
		/// <summary>
		/// Changing this does not create the folder; only the constructors do that.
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
		#endregion
	}
}
