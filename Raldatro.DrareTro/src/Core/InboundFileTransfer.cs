/*
 * Writes incoming file data to an open stream and raises StatusChanged as bytes arrive. Once the
 * expected byte count is reached, it closes the stream, reopens the file by path and compares its
 * Base64 MD5 hash with the expected hash. The constructor takes the already open stream, and
 * Datareceived must then be called with each chunk in order.
 */
namespace Raldatro.DrareTro.Core
{
	using System;
	using Raldatro.DrareTro.Base;
	using System.IO;

	/// <summary>
	/// Summary description for InboundFileTransfer.
	/// </summary>
	public class InboundFileTransfer
	{
		internal InboundFileTransfer( long totalBytes, string hash, string LongPathFileName, FileStream fs )
		{ 
			_totalbytes = totalBytes; 
			_hash = hash; 
			_longPathFileName = LongPathFileName; 
			_fileStream = fs; 
		}
	
		public virtual void Datareceived( ref byte[] data )
		{
			_fileStream.Write( data, 0, data.Length );	
			_bytesReceived += data.Length;
			_lastNotificationSize += data.Length;
			// Progress fires only after more than 1024 bytes have accumulated since the last
			// report; with 600-byte chunks, the second chunk brings the count to 1200, fires, and
			// resets it to 0.
			if ( _lastNotificationSize > _chunkSize )
			{
				_lastNotificationSize = 0;
				SetState( FileReceiveStateEnum.ReceivingData, false );
			}
			// Exact equality: if the received bytes overshoot the total, this branch never runs
			// and no completion state is raised.
			if ( _bytesReceived == _totalbytes )
			{
				_fileStream.Flush();
				_fileStream.Close();
				// Reopened read-only after the flush, so the hash covers what was actually written
				// to disk.
				FileStream receivedFileStream =  new FileStream( _longPathFileName, FileMode.Open ,FileAccess.Read );
                try
                {
                    System.Security.Cryptography.MD5CryptoServiceProvider md5Hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    SetState( FileReceiveStateEnum.CalculatingChecksum, false );
                    byte[] results =  md5Hasher.ComputeHash( receivedFileStream );
                    string expected = System.Convert.ToBase64String(results,0,results.Length);
                    // Compared case-insensitively; a mismatch still reports Completed, but with
                    // isValid false.
                    if ( _hash.ToLower().Equals( expected.ToLower() ) )
                    {
                        SetState( FileReceiveStateEnum.Completed, true );						
                    }
                    else
                    { 
                        SetState( FileReceiveStateEnum.Completed, false );			
                    }
                }
                finally
                {
                    receivedFileStream.Close();
                }
			}
		}

		public long BytesExpected{ get{ return _totalbytes;} }
		public long BytesReceived{ get{ return _bytesReceived;} }

		private void SetState( FileReceiveStateEnum newState, bool isValid )
		{
			lock(this)
			{
				this._status = newState;
			}		
			// The event is raised outside the lock, on the caller's thread.
			if ( this.StatusChanged != null )
			{
				this.StatusChanged( this, new InboundFileStateChangedEventArgs(newState, _bytesReceived, _totalbytes, isValid ) );
			}
		}
	
		private long _chunkSize =1024;
		private long _bytesReceived = 0;
		private long _totalbytes = 0;
		private long _lastNotificationSize = 0;
		private FileStream _fileStream;
		private string _longPathFileName;
		
		public delegate void StatusChangedEventHandler( InboundFileTransfer sender, InboundFileStateChangedEventArgs args );
		public event StatusChangedEventHandler StatusChanged;
		public FileReceiveStateEnum FileReceiveState
		{
			get
			{ 
				FileReceiveStateEnum results = _status;
				lock( this)
				{
					results = _status;
				}
				return  results; 
			}		
		}
		private string _hash;
		private FileReceiveStateEnum _status;
		public System.IO.FileStream FileStream { get { return this._fileStream; } }
	}
}
