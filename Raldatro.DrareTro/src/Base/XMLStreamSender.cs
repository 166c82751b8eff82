namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;
	using Raldatro.Trace;

	/// <summary>
	/// Sends XML data via the XMPPSocket
	/// </summary>
	[Traceable(TraceLevel.Entry, "admin", "Sends XML data via the XMPPSocket")]
	public class XMLStreamSender : IDisposable, IManageable 
	{
		private static SafePerformanceCounter				_bytesSentPerformanceCounter;
		private static SafePerformanceCounter				_bytesSentPerSecondPerformanceCounter;
		private static SafePerformanceCounter				_exceptionCounter;
		private static Type							_myType;
		private PacketProcessor _packetProcessor;
		private bool _serverMode;
		private ManualResetEvent _shutdown;
		private ManageableState _state;
		private ManualResetEvent _unpaused;
		private static SafePerformanceCounter				_XMLPacketsSentPerformanceCounter;
		private static SafePerformanceCounter				_XMLPacketsSentPerSecondPerformanceCounter;

		#region Constructors
		static XMLStreamSender() 
		{
			_myType = typeof (XMLStreamSender);

			InitializeCounters();
		}

		/// <summary>
		/// Initializes a new instance of the <c>XMLStreamSender</c> class.
		/// </summary>
		/// <param name="packetProc">The packet processor</param>
		public XMLStreamSender(PacketProcessor packetProc) 
		{
			this._state = ManageableState.Stopped;
			this._unpaused = new ManualResetEvent(true);
			this._shutdown = new ManualResetEvent(false);
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(this.Category, _myType, "Creating New XMLStreamSender.");

			this._packetProcessor = packetProc;
		}

		/// <summary>
		/// Initializes a new instance of the <c>XMLStreamSender</c> class.
		/// </summary>
		/// <param name="packetProc">The packet processor</param>
		/// <param name="runAsServer">Whether this is running in server mode</param>
		public XMLStreamSender(PacketProcessor packetProc, bool runAsServer) 
		{
			this._state = ManageableState.Stopped;
			this._unpaused = new ManualResetEvent(true);
			this._shutdown = new ManualResetEvent(false);
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(this.Category, _myType, "Creating New XMLStreamSender.");

			this._packetProcessor = packetProc;
			this._serverMode = runAsServer;
		}
		#endregion

		#region Public

		#region Methods

		/// <summary>
		/// Begins the sending of a XML packet and returns.
		/// </summary>
		/// <param name="a_Packet">XML data packet to send</param>
		/// <param name="socketID">The socket to use to send the packet</param>
		/// <param name="cb">An AsyncCallback delegate which accepts the AsyncResult which is returned by <c>EndSendPacket</c>as an argument.</param>
		/// <param name="state">An object to associate data with the Async call.  The data can be retrieved with the AsyncState call from the AsynchResult.</param>
		/// <returns>The AsyncResult Object that contains information about the call, and is passed to EndSendPacket</returns>
		public IAsyncResult BeginSendPacket(string a_Packet, long socketID, AsyncCallback cb, object state) 
		{
			return this.BeginSendPacket(a_Packet, false, socketID, cb, state);
		}

		/// <summary>
		/// Begins the sending of a XML packet and returns.
		/// </summary>
		/// <param name="a_Packet">XML data packet to send</param>
		/// <param name="closeStream">Whether the stream should be closed after the packet is sent</param>
		/// <param name="socketID">The socket to use to send the packet</param>
		/// <param name="cb">An AsyncCallback delegate which accepts the AsyncResult which is returned by <c>EndSendPacket</c>as an argument.</param>
		/// <param name="state">An object to associate data with the Async call.  The data can be retrieved with the AsyncState call from the AsynchResult.</param>
		/// <returns>The AsyncResult Object that contains information about the call, and is passed to EndSendPacket</returns>
		public StreamSenderAsyncResult BeginSendPacket(string a_Packet, bool closeStream, long socketID, AsyncCallback cb, object state) 
		{
			// A null packet throws NullReferenceException here rather than ArgumentException.
			if (a_Packet.Equals(String.Empty)) 
			{
				throw new ArgumentException("Sending an empty packet is not allowed");
			}

			XMPPSocket socket = null;

			socket = this._packetProcessor.SocketManager.Sockets[socketID];
			if (socket == null)
			{
				throw new InvalidSocketIDException(socketID);
			}
			if (socket.Active == false)
			{
				throw new SocketIsNotValidForSendingException(socketID);
			}

			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(this._packetProcessor.TraceCategory, _myType, "Sending the following data through BeginSendPacket on SocketID {0}: {1}", socketID, a_Packet);

			this._packetProcessor.OnOutgoingXML(a_Packet, socketID);

			PacketSendData packetSendData = new PacketSendData(a_Packet, closeStream, socket, cb, state);
			StreamSenderAsyncResult streamSenderAsyncResult = new StreamSenderAsyncResult(packetSendData);

			// The events are reset before BeginSend, because WriteCompleteCallback may fire right
			// away and must not have its signal cleared afterwards.
			streamSenderAsyncResult.ResetEvents();

			// A null result is treated as a failed start; the result is completed with no socket
			// result, so the later EndSendPacket throws ArgumentNullException.
			if (socket.BeginSend(packetSendData.ByteStreamToSend, new AsyncCallback(this.WriteCompleteCallback), streamSenderAsyncResult) == null) 
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Send Error", _myType, "An error occurred sending the data.  The socket is most likely disposed.  Hiding any exceptions.");

				// Ok, The beginsend failed. 
				// Don't throw an exception, just set the asyncresult complete so
				//   the next call to the async function will be able to complete
				streamSenderAsyncResult.SetComplete(null);
			}

			return streamSenderAsyncResult;
		}

		/// <summary>
		/// Stops the connection.
		/// </summary>
		public void Dispose() 
		{
			if (this._state != ManageableState.Stopped) 
			{
				this.Stop();
			}
		}

		/// <summary>
		/// Should be called as part of the callback of the asynchronous send operation.  Verifies the correct data
		/// was passed to the callback, and merges any needed data to finish this packet.
		/// </summary>
		/// <param name="ar">The IAsyncResult returned by the BeginSendPacket</param>
		public void EndSendPacket(IAsyncResult ar) 
		{
			if (ar == null)
			{
				throw new ArgumentNullException();
			}
			if (!(ar is StreamSenderAsyncResult))
			{
				throw new Exception("Async State is not of type StreamSenderAsyncResult");
			}

			StreamSenderAsyncResult streamSenderAsyncResult = (StreamSenderAsyncResult) ar;
			PacketSendData packetSendData = streamSenderAsyncResult.PacketSendState;
			try 
			{
				// Blocks until WriteCompleteCallback or the failed-start path has completed the
				// result.
				streamSenderAsyncResult.AsyncWaitHandle.WaitOne();

				if (packetSendData.SocketAsyncResult == null)
				{
					throw new ArgumentNullException();
				}

				packetSendData.DestinationSocket.EndSend(packetSendData.SocketAsyncResult);

				// Only in client mode is the stream-close notification raised after a close
				// packet.
				if (packetSendData.IsCloseStreamPacket && this._serverMode == false) 
				{
					String packetString = packetSendData.StringData;
					this._packetProcessor.OnXMLStreamClose(packetString, packetSendData.DestinationSocket.SocketID);
				}

				XMLStreamSender._bytesSentPerformanceCounter.IncrementBy(packetSendData.Length);
				XMLStreamSender._bytesSentPerSecondPerformanceCounter.IncrementBy(packetSendData.Length);
				XMLStreamSender._XMLPacketsSentPerformanceCounter.Increment();
				XMLStreamSender._XMLPacketsSentPerSecondPerformanceCounter.Increment();
			}
			catch (ObjectDisposedException) 
			{
				//ignore these, due to a Race Condition during shutdown
				XMLStreamSender._exceptionCounter.Increment();
			}
			catch (Exception) 
			{
				XMLStreamSender._exceptionCounter.Increment();
				throw;
			}
		}

		/// <summary>
		/// Initializes the PerformanceCounters for this class
		/// </summary>
		private static void InitializeCounters() 
		{
			try 
			{
				XMLStreamSender._bytesSentPerformanceCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Bytes Sent"); 
				XMLStreamSender._bytesSentPerformanceCounter.RawValue = 0;
				XMLStreamSender._bytesSentPerSecondPerformanceCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Bytes Sent / Sec");
				XMLStreamSender._exceptionCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Exception Counter");
				XMLStreamSender._XMLPacketsSentPerformanceCounter = PerformanceMonitors.Instance.GetPerformanceCounter("XML Packets Sent");
				XMLStreamSender._XMLPacketsSentPerformanceCounter.RawValue = 0;
				XMLStreamSender._XMLPacketsSentPerSecondPerformanceCounter = PerformanceMonitors.Instance.GetPerformanceCounter("XML Packets Sent / Sec");
			}
			catch (Exception exception) 
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError(XMLStreamSender._myType, "Unable to create Performance Counters: {0}", exception);
			}
		}

		/// <summary>
		/// Pauses packet sending, but saves them in the queue.
		/// </summary>
		public void Pause() 
		{
			this._unpaused.Reset();

			if (WTrace.TraceEnabled)
				WTrace.TraceInfo(this.Category, _myType, "Pausing XMLStreamSender");

			this._state = ManageableState.Paused;
		}

		/// <summary>
		/// Resumes sending packets.
		/// </summary>
		public void Resume() 
		{
			// The state stays Resuming only while waiters are being released, then becomes
			// Started.
			this._state = ManageableState.Resuming;
			this._unpaused.Set();

			if (WTrace.TraceEnabled)
				WTrace.TraceInfo(this.Category, _myType, "Resuming XMLStreamSender");

			this._state = ManageableState.Started;
		}

		/// <summary>
		/// Sends a packet of data through the XMPPSocket, does not use the PacketQueue.
		/// </summary>
		/// <param name="a_Packet">data packet to be sent</param>
		/// <param name="socketID">The socket to use to send the packet</param>
		public void SendAndForget(byte[] a_Packet, long socketID) 
		{
			XMPPSocket s = this._packetProcessor.SocketManager.Sockets[socketID];
			if (s == null)
			{
				throw new InvalidSocketIDException(socketID);
			}

			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(this._packetProcessor.TraceCategory, _myType, "Sending the following data through SendAndForget on SocketID {0}: {1}", socketID, Encoding.UTF8.GetString(a_Packet, 0, a_Packet.Length));

			s.BeginSend(a_Packet, new AsyncCallback(this.SendAndForgetCallback), s);
		}

		/// <summary>
		/// Sends a packet of data through the XMPPSocket, does not use the PacketQueue.
		/// </summary>
		/// <param name="a_Packet">data packet to be sent</param>
		/// <param name="socketID">The socket to use to send the packet</param>
		public void SendAndForget(string a_Packet, long socketID) 
		{
			XMPPSocket s = this._packetProcessor.SocketManager.Sockets[socketID];
			if (s == null)
			{
				throw new InvalidSocketIDException(socketID);
			}

			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(this._packetProcessor.TraceCategory, _myType, "Sending the following data through SendAndForget on SocketID {0}: {1}", socketID, a_Packet);

			this._packetProcessor.OnOutgoingXML(a_Packet, socketID);

			byte[] ba = Encoding.UTF8.GetBytes(a_Packet);
			s.BeginSend(ba, new AsyncCallback(this.SendAndForgetCallback), s);
		}

		/// <summary>
		/// When the send is done, make sure the underlying socket doesn't also throw the error
		/// </summary>
		/// <param name="ar">Async result</param>
		private void SendAndForgetCallback(IAsyncResult ar) 
		{
			// Parameter is the client connection
			XMPPSocket sock = ar.AsyncState as XMPPSocket;
			try 
			{
				if(sock != null)
					sock.EndSend(ar);
			}
			catch (Exception ex) 
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(this._packetProcessor.TraceCategory, _myType, "Ignoring error in SendAndForget Callback: {0}", ex);
			}
		}

		/// <summary>
		/// Sends a packet of data through the XMPPSocket, does not use the PacketQueue.
		/// </summary>
		/// <param name="a_Packet">data packet to be sent</param>
		public void SendPacket(Packet a_Packet) 
		{
			this.SendPacket(a_Packet.GetXML(), false, a_Packet.SocketID);
		}

		/// <summary>
		/// Begins the sending thread.
		/// </summary>
		/// <param name="a_Packet">data packet to be sent</param>
		/// <param name="socketID">a unique numerical ID representing the socket that will be used for sending the packet</param>
		public void SendPacket(string a_Packet, long socketID) 
		{
			this.SendPacket(a_Packet, false, socketID);
		}

		/// <summary>
		/// Sends a packet of data through the XMPPSocket, does not use the PacketQueue.
		/// </summary>
		/// <param name="a_Packet">data packet to be sent</param>
		/// <param name="closeStream">Whether the stream should be closed after the packet is sent</param>
		/// <param name="socketID">a unique numerical ID representing the socket that will be used for sending the packet</param>
		public void SendPacket(string a_Packet, bool closeStream, long socketID) 
		{
			if (a_Packet.Equals(String.Empty)) 
			{
				throw new ArgumentException("Sending an empty packet is not allowed");
			}

			XMPPSocket socket = null;

			socket = this._packetProcessor.SocketManager.Sockets[socketID];
			if (socket == null)
			{
				throw new InvalidSocketIDException(socketID);
			}
			// An inactive socket is rejected unless the packet closes the stream; with an inactive
			// socket and a close request, the block below is skipped and nothing is sent.
			if (((closeStream == false) && (socket.Active == false)) == true)
			{
				throw new SocketIsNotValidForSendingException(socketID);
			}
			//If the socket is not active we will
			//Attempt to close the stream anyway

			if ((closeStream == false) || (socket.Active == true)) 
			{

				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(this._packetProcessor.TraceCategory, _myType, "Sending the following data through SendPacket on SocketID {0}: {1}", socketID, a_Packet);

				this._packetProcessor.OnOutgoingXML(a_Packet, socketID);

				try 
				{
					byte[] packet = Encoding.UTF8.GetBytes(a_Packet);
					socket.Send(packet);

					if (WTrace.TraceEnabled)
						WTrace.TraceVerbose(this._packetProcessor.TraceCategory, _myType, "Sent the following data through SendPacket on SocketID {0}: {1}", socketID, a_Packet);
					XMLStreamSender._XMLPacketsSentPerformanceCounter.Increment();
					XMLStreamSender._XMLPacketsSentPerSecondPerformanceCounter.Increment();
					// Reads as closeStream && !_serverMode, because == binds tighter than &&.
					if (closeStream && (this._serverMode == false) == true) 
					{
						this._packetProcessor.OnXMLStreamClose(a_Packet, socketID);
					}
				}
				catch (ObjectDisposedException) 
				{
					//ignore these, due to a Race Condition during shutdown
				}
				catch (SocketException ex) 
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceWarning(this.Category, _myType, "Exception During Send.  Data was not sent.  {0}.", ex);

					// A SocketException whose code is Success is swallowed; any other code is
					// rethrown.
					if (SocketError.Success != (SocketError) ex.ErrorCode)
						throw;
				}
				catch (Exception ex) 
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceWarning(this.Category, _myType, "Exception During Send.  Data was not sent.  {0}.", ex);

					throw;
				}
			}
		}

		/// <summary>
		/// Starts the sending thread.
		/// </summary>
		public void Start() 
		{
			this._shutdown.Reset();
			this._unpaused.Set();

			if (WTrace.TraceEnabled)
				WTrace.TraceInfo(this.Category, _myType, "Starting XMLStreamSender");

			this._state = ManageableState.Started;
		}

		/// <summary>
		/// Kills the running thread.
		/// </summary>
		public void Stop() 
		{
			// _unpaused is set as well so that nothing waiting on it stays blocked after shutdown.
			this._shutdown.Set();
			this._unpaused.Set();

			if (WTrace.TraceEnabled)
				WTrace.TraceInfo(this.Category, _myType, "Stopping XMLStreamSender");

			this._state = ManageableState.Stopped;
		}

		private void WriteCompleteCallback(IAsyncResult ar) 
		{
			((StreamSenderAsyncResult) ar.AsyncState).SetComplete(ar);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the category
		/// </summary>
		public string Category 
		{
			get 
			{
				return this._serverMode ? "Server" : "Client";
			}
		}

		/// <summary>
		/// Gets the state of the manageable object.
		/// </summary>
		/// <value></value>
		public ManageableState ManageableState 
		{
			get 
			{
				return this._state;
			}
		}
		#endregion

		#endregion
	}
}
