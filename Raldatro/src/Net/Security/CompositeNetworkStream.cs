using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Raldatro.Compression;

namespace Raldatro.Net.Security
{
	/// <summary>
	/// The stream of a connected socket, on which TLS and then compression can be layered while the connection
	/// runs; reads and writes go through the topmost layer. Closing it closes the socket.
	/// </summary>
	public class CompositeNetworkStream : Stream
	{
		private const SslProtocols TlsProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
		private readonly Socket _socket;
		private readonly NetworkStream _networkStream;
		private Stream _stream;
		private Stream _readStream;
		private SslStream _sslStream;
		private CompressedStream _compressedStream;
		private SupportedSecureProtocol _secureProtocol = SupportedSecureProtocol.None;
		private readonly object _writeLock = new object();
		private Task<int> _lastWrite = Task.FromResult(0);

		public CompositeNetworkStream(Socket socket, GetBufferDelegate getSendBuffer, ReturnBufferDelegate returnSendBuffer,
			GetBufferDelegate getReceiveBuffer, ReturnBufferDelegate returnReceiveBuffer)
		{
			_socket = socket;
			_stream = _networkStream = new NetworkStream(socket, true);
		}

		/// <summary>
		/// Checks the peer's certificate when TLS starts; when none is set every certificate is accepted.
		/// </summary>
		public RemoteCertificateValidationCallback RemoteCertificateValidation { get; set; }

		public SupportedSecureProtocol SecureProtocol { get { return _secureProtocol; } }

		public X509Certificate RemoteCertificate { get { return _sslStream == null ? null : _sslStream.RemoteCertificate; } }

		public bool Compressed { get { return _compressedStream != null; } }

		public CompressedStream CompressedStream { get { return _compressedStream; } }

		public Socket Socket { get { return _socket; } }

		public void ChangeSecurityAsServer(SupportedSecureProtocol protocol, X509Certificate serverCertificate)
		{
			ChangeSecurityAsServer(protocol, serverCertificate, false);
		}

		/// <summary>
		/// Starts TLS as the server, with the handshake done before this returns.
		/// </summary>
		public void ChangeSecurityAsServer(SupportedSecureProtocol protocol, X509Certificate serverCertificate, bool clientCertificateRequired)
		{
			SslStream ssl = CreateSslStream();
			ssl.AuthenticateAsServer(serverCertificate, clientCertificateRequired, TlsProtocols, false);
			SecureWith(ssl, protocol);
		}

		public void ChangeSecurityAsClient(SupportedSecureProtocol protocol, string targetHost)
		{
			ChangeSecurityAsClient(protocol, null, targetHost, false);
		}

		/// <summary>
		/// Starts TLS as the client, offering the certificate when mutual authentication is asked for.
		/// </summary>
		public void ChangeSecurityAsClient(SupportedSecureProtocol protocol, X509Certificate clientCertificate, string targetHost, bool mutualAuthentication)
		{
			X509CertificateCollection certificates = new X509CertificateCollection();
			if (mutualAuthentication && clientCertificate != null)
				certificates.Add(clientCertificate);
			SslStream ssl = CreateSslStream();
			ssl.AuthenticateAsClient(targetHost, certificates, TlsProtocols, false);
			SecureWith(ssl, protocol);
		}

		/// <summary>
		/// Compresses everything from now on; a new compressor replaces the one in use.
		/// </summary>
		public void ChangeCompression(ISymmetricBinaryCompressor compressor)
		{
			_compressedStream = new CompressedStream((Stream)_sslStream ?? _networkStream, compressor);
			_stream = _compressedStream;
		}

		private SslStream CreateSslStream()
		{
			if (_compressedStream != null)
				throw new InvalidOperationException("TLS cannot start on a compressed stream.");
			RemoteCertificateValidationCallback validation = RemoteCertificateValidation ?? ((sender, certificate, chain, errors) => true);
			return new SslStream(_stream, false, validation);
		}

		private void SecureWith(SslStream ssl, SupportedSecureProtocol protocol)
		{
			_sslStream = ssl;
			_stream = ssl;
			_secureProtocol = protocol;
		}

		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			_readStream = _stream;
			if (_readStream == _networkStream)
				return _readStream.BeginRead(buffer, offset, count, callback, state);
			// Stream's own BeginRead and BeginWrite, which the TLS and compression layers keep, run one call at a
			// time, so a pending read would hold back every write: their reads run on a thread of their own.
			Stream layer = _readStream;
			return Begin(Task.Factory.StartNew(() => layer.Read(buffer, offset, count), TaskCreationOptions.LongRunning), callback, state);
		}

		public override int EndRead(IAsyncResult asyncResult)
		{
			Task<int> task = asyncResult as Task<int>;
			return task != null ? task.GetAwaiter().GetResult() : _networkStream.EndRead(asyncResult);
		}

		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
		{
			if (_stream == _networkStream)
				return _stream.BeginWrite(buffer, offset, count, callback, state);
			return Begin(QueueWrite(buffer, offset, count), callback, state);
		}

		// Writes on those layers run one after another, in the order they were begun.
		private Task<int> QueueWrite(byte[] buffer, int offset, int count)
		{
			Stream layer = _stream;
			lock (_writeLock)
				return _lastWrite = _lastWrite.ContinueWith(t => { layer.Write(buffer, offset, count); return 0; }, TaskScheduler.Default);
		}

		public override void EndWrite(IAsyncResult asyncResult)
		{
			Task<int> task = asyncResult as Task<int>;
			if (task != null)
				task.GetAwaiter().GetResult();
			else
				_networkStream.EndWrite(asyncResult);
		}

		private static IAsyncResult Begin(Task<int> task, AsyncCallback callback, object state)
		{
			TaskCompletionSource<int> result = new TaskCompletionSource<int>(state);
			task.ContinueWith(t =>
			{
				if (t.IsFaulted)
					result.TrySetException(t.Exception.InnerExceptions);
				else
					result.TrySetResult(t.Result);
				if (callback != null)
					callback(result.Task);
			}, TaskScheduler.Default);
			return result.Task;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return _stream.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (_stream == _networkStream)
				_stream.Write(buffer, offset, count);
			else
				QueueWrite(buffer, offset, count).GetAwaiter().GetResult();
		}

		public override void Flush()
		{
			_stream.Flush();
		}

		public override void Close()
		{
			try
			{
				_stream.Close();
			}
			finally
			{
				_socket.Close();
				base.Close();
			}
		}

		public override bool CanRead { get { return true; } }
		public override bool CanWrite { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
