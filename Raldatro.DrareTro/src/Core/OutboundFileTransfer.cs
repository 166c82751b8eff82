using System;
using System.IO;
using System.Net;
using System.Threading;
using Raldatro.Net.Security;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.FileTransfer;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// When sending a file through the FileTransfer service, this class
	/// is generally where it happens. This class operates asynchronously
	/// using the standard .NET BeginX and EndX model.
	/// </summary>
	public class OutboundFileTransfer
	{
		#region Event stuff

		public delegate void StateChangedEventHandler( OutboundFileTransfer sender, 
			OutboundFileStateChangedEventArgs args );

		public event StateChangedEventHandler StateChanged;

		#endregion


		//used to prematurely stop the transfer process

		private ManualResetEvent		_abort = new ManualResetEvent( false );
		private long					_bytesSent;
		/// <summary>
		/// Default chunk of 16384 bytes; the ChunkSize setter replaces the buffer when changed.
		/// </summary>
		private int						_chunkSize = 16384; //how much to read from the
		//file at once (and how much to send
		//at a time);
		private FileSendStateEnum		_currentState;
		private byte[]					_dataChunkToSend;
		private long					_endOfFile;
		private long					_fileSize;
		private FileStream				_fileStream;
		private FileTransferResponse	_ftr;
		private string					_fullFileName;
		private PacketProcessor			_packetProcessor;
		private IPEndPoint				_remoteEndpoint;
		private XMPPSocket				_socket;
		
		internal OutboundFileTransfer( 
			PacketProcessor packetProc,
			string FullFileName,
			FileTransferResponse FTR)
		{
			_fullFileName = FullFileName;
			_ftr = FTR;
			_packetProcessor = packetProc;
			// IPAddress.Parse throws on a malformed address, so a bad response fails at
			// construction and no file is opened.
			_remoteEndpoint = new IPEndPoint( IPAddress.Parse(_ftr.IPAddress ), _ftr.IPPort );
			_dataChunkToSend = new byte[_chunkSize];
			_fileStream = File.OpenRead( _fullFileName );
			// Resumes from the offset the peer gave, so bytes before it are never sent.
			_fileStream.Position = _ftr.Offset;
			_fileSize = _fileStream.Length;
			// Sending stops once the stream position reaches this value, which equals the file
			// length.
			_endOfFile = _fileStream.Length;
		}

		public void Abort()
		{
			_abort.Set();
		}

		//this function is called when an asynchronous write operation has been
		//completed.  The first thing to do is check to see if the user aborted
		//the operation.
		private void AsyncChunkSent(IAsyncResult ar)
		{
			var transState = (FileSendAsyncResult)ar.AsyncState;

			try
			{
				// Abort is checked before EndSend, so an aborted chunk ends the transfer through
				// the error path without completing its send.
				if ( _abort.WaitOne(0, false) )
					throw new UserAbortedTransferException();

				_socket.EndSend( ar );

				// Reports the current position; after a 16384 byte chunk from offset 0
				// this reads 16384.
				_bytesSent = _fileStream.Position;
				SetState( FileSendStateEnum.SendingData );

				// The last chunk leaves the position exactly at the end, so the file, socket and
				// manager entry are released once, before the callback fires.
				if (_fileStream.Position == _endOfFile)
				{
					_fileStream.Close();
					_socket.Close();
					_packetProcessor.SocketManager.RemoveXMPPSocket( _socket.SocketID );

					SetState( FileSendStateEnum.Completed );
					transState.SetComplete();
					transState.FileSendState.CallBack.Invoke(transState);
				}
				else
				{
					SendNextFileChunk(transState);
				}
			}
			catch ( Exception ex )
			{
				HandleAsyncException(ex, transState);
			}
		}

		//this function is called after the stream has been opened asynchronously.
		//any packets that need to be sent to the remote endpoint can now be sent.
		//This function also checks to see if the user has aborted the operation.
		private void AsyncConnectionComplete( IAsyncResult ar )
		{
			var transState = (FileSendAsyncResult)ar.AsyncState;

			try
			{
				// The connection is completed before checking abort, so an abort during connect
				// still ends the pending connect operation.
				_socket.EndConnect( ar, null );

				if ( _abort.WaitOne(0, false) )
					throw new UserAbortedTransferException();

				SetState( FileSendStateEnum.Connected );
				SendNextFileChunk(transState );
			}
			catch ( Exception ex )
			{
				HandleAsyncException(ex, transState);
			}
		}

		public IAsyncResult BeginSend( AsyncCallback cb, object state )
		{
			var sendState = new FileSendAsyncState( state, cb );
			var asyncResult = new FileSendAsyncResult( sendState );

			// Each transfer gets its own outbound peer-to-peer socket; AsyncChunkSent and the
			// error path rely on this field being set before the connect completes.
			_socket = _packetProcessor.SocketManager.CreateXMPPSocket( 
				XMPPSocketManager.NextSocketID, 
				SocketCategoryEnum.PeerToPeer, 
				SocketDirectionEnum.Outbound);

			SetState( FileSendStateEnum.Connecting );
			_socket.BeginConnect( 
				_remoteEndpoint, 
				SupportedSecureProtocol.Default, 
				AsyncConnectionComplete, 
				asyncResult);
			return asyncResult; 
		}

		public void EndSend(IAsyncResult ar)
		{
			var result = (FileSendAsyncResult)ar;
			// Rethrows on the caller's thread any exception the asynchronous steps stored; without
			// one, returns normally.
			if ( result.FileSendState.AsyncException != null)
			{
				throw result.FileSendState.AsyncException;
			}
		}

		private void HandleAsyncException( Exception ex, FileSendAsyncResult ar )
		{
			// Records the error and completes the result before calling back, so EndSend inside
			// the callback sees the exception.
			_fileStream.Close();
			_socket.Close();
			_packetProcessor.SocketManager.RemoveXMPPSocket( _socket.SocketID );
			SetState( FileSendStateEnum.ErrorOccurred );
			ar.FileSendState.AsyncException = ex;
			ar.SetComplete();
			ar.FileSendState.CallBack.Invoke( ar );
		}

		//This function grabs a certain amount of data from the file
		//segment passed in at ConfigurableChunkSize bytes at a time
		//and sends it away through the stream.  It also sets up the next
		//asynchronous operation so the file transfer can continue and completes
		//setting up the prerequisites for the next function call to issue the next
		//asynchronous stream.
		private void SendNextFileChunk(FileSendAsyncResult ar)
		{
			try
			{
				// Locked so a ChunkSize change cannot swap the buffer between reading and sending.
				lock ( this )
				{
					int sendChunkSize = _chunkSize;

					long fileEnd = _endOfFile;

					// Code for fixed size buffer when working with files that are
					// not exact multiples of the chunk size.
					var remain = fileEnd - _fileStream.Position;
					// For a tail shorter than a chunk the buffer is shrunk to fit, because the
					// whole buffer is sent; 40000 bytes with 16384 chunks ends with a 7232 byte
					// buffer.
					if ( remain < _chunkSize )
					{
						sendChunkSize = Convert.ToInt32(remain);
						_dataChunkToSend = new byte[sendChunkSize];
					}

					// The return value is not checked; the send always uses the full buffer
					// length.
					_fileStream.Read( _dataChunkToSend, 0, sendChunkSize );

					//set up the next async chunk send
					_socket.BeginSend( 
						_dataChunkToSend, 
						AsyncChunkSent, 
						ar );
				}
			}
			catch ( Exception ex )
			{
				HandleAsyncException(ex, ar);
			}
		}

		//provides thread-safe method for setting the current status
		//and fires the state changed event to inform people of the
		//new state.
		private void SetState( FileSendStateEnum newState )
		{
			// Only the assignment is locked; handlers run outside the lock, so they can read state
			// without deadlocking.
			lock ( this )
				_currentState = newState;

			//fire off the event handler
			var evt = StateChanged;
			if ( evt != null) 
				evt( this, 
				     new OutboundFileStateChangedEventArgs( 
				     	newState, _bytesSent, _fileSize ) );
		}

		public long BytesSent
		{
			get
			{
				return _bytesSent;
			}
		}

		/// <summary>
		/// This is how much of a chunk to send through each time.  The larger the
		/// chunk size, the lesser the processing overhead per chunk.  However, this
		/// increases the memory overhead per chunk.  By default it is 16K.  Note, 
		/// however, that when setting this value, should you set it to a value 
		/// greater than the Maximum Transmission Unit (MTU) for the network, the 
		/// transfer speed may not necessarily increase.  There is a certain level
		/// of interrelationship between chunk size and the size of these 
		/// TCP/IP packets that could warrant diving a bit deeper into.  If you try
		/// to set the chunk size to be a large value such as 128K, TCP will break
		/// down the chunk into 1518-byte (for instance) packets to send along its way.
		/// </summary>
		public int ChunkSize
		{
			get
			{
				lock ( this )
					return _chunkSize;
			}
			set
			{
				lock ( this )
				{
					_chunkSize = value;
					// A new buffer is allocated, discarding any shortened tail buffer.
					_dataChunkToSend = new byte[_chunkSize];
				}
			}
		}

		public string FileName
		{
			get
			{
				return _fullFileName;
			}
		}

		public FileSendStateEnum FileSendState
		{
			get
			{
				lock ( this )
					return _currentState;
			}
		}

		public long FileSize
		{
			get
			{
				return _fileSize;
			}
		}

		public IPEndPoint RemoteEndpoint
		{
			get
			{
				return _remoteEndpoint;
			}
		}
	}
}
