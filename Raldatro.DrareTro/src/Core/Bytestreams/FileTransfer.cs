/*
 * Sends or receives one file over a negotiated bytestream and reports progress, completion and
 * failure through events. For sending, Execute negotiates and writes in a blocking loop, while
 * BeginExecute negotiates asynchronously and StreamOpenCallback starts a chain of
 * BeginSendNextBlock and EndSendNextBlock calls. For receiving, InitWithNegotiatedStream creates
 * the destination file and subscribes BytestreamData to incoming data. InitTransferState must run
 * only after Stream is set, because it sizes the send buffer from that stream's block size.
 */
using System;
using System.ComponentModel;
using System.IO;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Bytestreams
{
	public class FileTransfer : BytestreamTransaction, ICloneable
	{
		#region Fields

		/// <summary>
		/// Receive-side countdown. It starts at FileSize and drops by each chunk written, and the
		/// transfer completes when it reaches zero or below.
		/// </summary>
		private long _bytesRemaining = 0;
		private long _bytesToTransfer;
		private long _bytesTransferred;
		private System.IO.Stream _destinationFile = null;
		private byte[] _sendbuffer = null;
		private readonly Session _session;
		private System.IO.Stream _sourceFile = null;

		#endregion Fields

		#region Events

		public event ProgressChangedEventHandler ProgressChanged;
		public event EventHandler<EventArgs> TransferComplete;
		public event EventHandler<StreamErrorEventArgs> TransferFailed;

		#endregion Events

		#region Constructors

		public FileTransfer()
			: this(new FileTransferOptions())
		{
		}

		public FileTransfer(Bytestream bytestream)
			: base(bytestream, new FileTransferOptions())
		{
		}

		public FileTransfer(FileTransferOptions options)
			: base(null, options)
		{
		}

		public FileTransfer(Bytestream bytestream, string filepath)
			: base(bytestream, new FileTransferOptions(filepath))
		{
		}

		public FileTransfer(Bytestream bytestream, string filepath, string description)
			: base(bytestream, new FileTransferOptions(filepath, description))
		{
		}

		#endregion Constructors

	    #region Properties
	    public FileTransferOptions FileOptions => Options as FileTransferOptions;
        #endregion

        #region Overrides

        public override IAsyncResult BeginExecute(StreamInitiationManager siManager, JabberID to)
		{
			return siManager.BeginInitiateAndOpenStream(Options, to, StreamOpenCallback, siManager);
		}

	    void BeginSendNextBlock()
	    {
	        // A zero-byte read means end of file and leads to Finalizetransfer instead of another
	        // write.
	        var read = _sourceFile.Read(_sendbuffer, 0, _sendbuffer.Length);
	        if (read > 0)
	        {
	            // Only one write is pending at a time, because the next read happens in
	            // EndSendNextBlock. For example, 3072 of 10240 bytes sent reports 30 percent.
	            Stream.BeginWrite(_sendbuffer, 0, read, new AsyncCallback(EndSendNextBlock), null);
	            _bytesTransferred += read;
	            if (ProgressChanged != null)
	                ProgressChanged(this, new ProgressChangedEventArgs((int) (_bytesTransferred*100/_bytesToTransfer),
	                    Stream));
	        }
	        else
	            Finalizetransfer();
	    }

	    private void BytestreamData(object sender, BytestreamDataEventArgs e)
	    {
	        int read = 0;

	        var buffer = Buffers.CheckOut();


	        try
	        {
	            // The chunk is read into a pooled buffer, and the finally block returns the buffer
	            // to the pool even if the file write throws.
	            read = e.Stream.Read(buffer, 0, e.DataSize);
	            _destinationFile.Write(buffer, 0, read);
	        }
	        finally
	        {
	            Buffers.CheckIn(buffer);
	        }

	        _bytesRemaining -= read;


	        if (ProgressChanged != null)
	            ProgressChanged(this, new ProgressChangedEventArgs(
	                (int) ((FileOptions.FileSize - _bytesRemaining)*100/FileOptions.FileSize), Stream));

	        // The destination file is closed before TransferComplete is raised.
	        if (_bytesRemaining <= 0)
	        {
	            _destinationFile.Close();
	            OnTransferComplete();
	        }
	    }

	    public object Clone()
		{
			// Passes the same FileOptions object to a new instance that has no bytestream.
			return new FileTransfer(FileOptions);
		}

	    void EndSendFinalBlock(IAsyncResult result)
	    {
	        Stream.EndWrite(result);
	        Finalizetransfer();
	    }

	    void EndSendNextBlock(IAsyncResult result)
	    {
	        try
	        {
	            Stream.EndWrite(result);
	            BeginSendNextBlock();
	        }
	        catch (Exception ex)
	        {
	            // Any failure in EndWrite or in the next read closes both streams and raises
	            // TransferFailed. Nothing is rethrown from the callback.
	            CloseAndFail(ex);
	        }
	    }

	    void CloseAndFail(Exception ex)
	    {
	        if (_sourceFile != null)
	            _sourceFile.Close();
	        if (Stream != null)
	            Stream.Close();
	        OnTransferFailed(ex);
	    }

	    public override void Execute(StreamInitiationManager siManager, JabberID to)
		{
			try
			{
				InitiateAndOpenStream(siManager, to);

				if (Stream != null)
				{
					InitTransferState();

					var bytesRead = 0;
					bytesRead = _sourceFile.Read(_sendbuffer, 0, _sendbuffer.Length);

			        // Repeats until Read returns zero, then finishes through Finalizetransfer.
			        while (bytesRead > 0)
			        {
			            Stream.Write(_sendbuffer, 0, bytesRead);
			            bytesRead = _sourceFile.Read(_sendbuffer, 0, _sendbuffer.Length);
			            _bytesTransferred += bytesRead;
			            if (ProgressChanged != null)
			                ProgressChanged(this, new ProgressChangedEventArgs((int) (_bytesTransferred*100/_bytesToTransfer),
			                    Stream));
			        }
			        Finalizetransfer();
			    }
			}
			catch (Exception ex)
			{
				CloseAndFail(ex);
				// After cleanup and TransferFailed, the exception still reaches Execute's caller.
				throw;
			}
		}

	    /// <summary>
	    /// Raises TransferComplete first, then closes the source file and the bytestream.
	    /// </summary>
	    void Finalizetransfer()
	    {
	        OnTransferComplete();

	        if (_sourceFile != null)
	            _sourceFile.Close();

	        Stream.Close();
	    }

	    void InitTransferState()
	    {
	        _sourceFile = new FileStream(FileOptions.FilePath, FileMode.Open, FileAccess.Read);
	        // For example, a block size of 4096 gives a 3072-byte buffer.
	        _sendbuffer = new byte[((InbandBytestream)Stream).BlockSize*3/4]; // Make smaller than the block size due to base64 encoding
	        _bytesTransferred = 0;
	        _bytesToTransfer = FileOptions.FileSize;
	    }

	    public override void InitWithNegotiatedStream(Bytestream bytestream)
	    {
	        base.InitWithNegotiatedStream(bytestream);
	        // The receiver takes exactly FileSize bytes as the expected total.
	        _bytesRemaining = FileOptions.FileSize;

	        // FileMode.Create replaces any existing file at FilePath.
	        _destinationFile = new FileStream(FileOptions.FilePath, FileMode.Create, FileAccess.Write);

	        bytestream.Data += BytestreamData;
	    }

	    public override void OnTransferComplete()
	    {
	        if (TransferComplete != null)
	            TransferComplete(this, EventArgs.Empty);
	    }

	    public override void OnTransferFailed(Exception ex)
	    {
	        if (TransferFailed != null)
	        {
	            var e = new StreamErrorEventArgs(ex);
	            TransferFailed(this, e);
	        }
	    }

	    void StreamOpenCallback(IAsyncResult result)
		{
			// AsyncState holds the StreamInitiationManager passed as state in BeginExecute. If no
			// stream is returned, nothing is sent and no event is raised.
			Stream = (result.AsyncState as StreamInitiationManager).EndInitiateAndOpenStream(result);

			if (Stream != null)
			{
				InitTransferState();
				BeginSendNextBlock();
			}
		}

		#endregion Overrides
	}
}
