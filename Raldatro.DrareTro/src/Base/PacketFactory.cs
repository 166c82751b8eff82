using System;
using System.Xml;
using System.Collections.Generic;
using System.Threading;

using Raldatro.Caching;
using Raldatro.Trace;
using Raldatro.Threading;
using Raldatro.PerformanceCounters;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Abstract class that extends <code>IncomingDataConnector</code> and provides an API to
	/// allow the user to open an incoming or outgoing connection, send, and respond to <code>Packets</code>.
	/// This class should be subclassed with a concrete implementation that will create <code>Packet</code> instances
	/// that can be sent or responded to. The XML representation of the packet is determined by the concrete
	/// <code>PacketFactory</code> implementation that its associated with.
	/// </summary>
	[Traceable(TraceLevel.Method)]
	public abstract class PacketFactory : XMLPacketConnector
	{
		private static Type _myType = typeof(PacketFactory);
		private static Type TypeOfPacket = typeof(Packet);
		/// <summary>
		/// Delegate signature for Packet received notification delegates.
		/// </summary>
		public delegate void PacketReceivedDelegate (Packet p);
		private delegate void SendPacketDelegate (Packet Packet, int Timeout);
		/// <summary>
		/// Delegate signature for Asynchronous Exception notification delegate
		/// </summary>
		public delegate void AsynchronousExceptionDelegate(Exception ex);
		/// <summary>
		/// Delegate signature for Asynchronous Exception notification delegate that includes the SocketID that caused the exception
		/// </summary>
		public delegate void AsynchronousExceptionWithSocketIDDelegate(Exception ex, long socketID);

		private AsynchronousExceptionDelegate _asynchronousExceptionDelegate;
		private AsynchronousExceptionWithSocketIDDelegate _asynchronousExceptionWithSocketIDDelegate;

		private PacketExtensions _extensions;
		private SafePerformanceCounter _packetMatchFailureCounter;
		private PacketHandlerDictionary _packetNotificationHandlers;
		private PacketHandlerDictionary _packetSendNotificationHandlers;
		private SafePerformanceCounter _packetsMatchedCounter;
		private ReaderWriterLock _rwLock;
		private static int _sendID;
		private bool _serverMode;
		private SafePerformanceCounter _timeoutCounter;
		private SafePerformanceCounter _totalWaitingPackets;
		private ReaderWriterLock _waitingPacketLock;
		private Packets _waitingPackets;
		/// <summary>
		/// Serves as the IAsyncResult for BeginSend. It has two events: one for when the socket
		/// write ends, and one for when the whole operation is complete, meaning a response, a
		/// timeout, a send with no response, or an error.
		/// </summary>
		private class SendPacketDelegateInvokeHelper : IAsyncResult
		{
			private string _id;
            private Packet _packet;
            private Exception _asyncException;
			private bool _TimedOut = false;
            private object _userState;
			private int _Timeout;
			private bool _ISCompleted = false;
			private ManualResetEvent _socketAsyncWaitHandle = new ManualResetEvent(false);
			private ManualResetEvent _completedEvent = new ManualResetEvent(false);
			private System.AsyncCallback _callback;

            #region publicmethods
            /// <summary>
            /// The completion flag and event are set before the user callback, so a callback that
            /// calls EndSend does not block on its own completion.
            /// </summary>
            public void SetComplete()
			{
				// inform the system of completion
				_ISCompleted = true;

				// set the wait event
				_completedEvent.Set();

				// invoke the callback if there is one
                if (Callback != null)
                {
                    Callback(this);
                }
			}

			/// <summary>
			/// The exception is stored before completion is signalled so waiters can observe it.
			/// EndSend rethrows it.
			/// </summary>
			public void SetComplete(Exception ex)
			{
                _asyncException = ex;
				SetComplete();
			}

			public void SetSocketSendCallbackReceived()
			{
				_socketAsyncWaitHandle.Set();
			}

            #region IAsyncResult implementation
            public Exception AsyncException { get { return _asyncException; } }

            public object AsyncState { get { return _userState; } }

            public WaitHandle AsyncWaitHandle { get { return _completedEvent; } }

            public System.AsyncCallback Callback { get { return _callback; } set { _callback = value; } }

            /// <summary>
            /// Always false, because completion is signalled from socket or cache callbacks and
            /// never on the calling thread.
            /// </summary>
            public bool CompletedSynchronously { get { return false; } }


            public bool IsCompleted { get { return _ISCompleted; } }
            #endregion IAsyncResult implementation
            #endregion publicmethods

            #region publicproperties
			public WaitHandle SocketAsyncWaitHandle { get { return _socketAsyncWaitHandle; } }

            public string ID { get { return _id; } set { _id = value; } }

            public Packet Packet { get { return _packet; } set { _packet = value; } }

            public bool TimedOut { get { return _TimedOut; } set { _TimedOut = value; } }

            public int Timeout { get { return _Timeout; } set { _Timeout = value; } }

            public object UserState { get { return _userState; } set { _userState = value; } }
            #endregion publicproperties
        }

		/// <summary>
		/// finishes the constructor
		/// </summary>
		public PacketFactory(string[] nodes) : base (nodes)
		{			
			_packetNotificationHandlers = new PacketHandlerDictionary();
			_packetSendNotificationHandlers = new PacketHandlerDictionary();

			_rwLock = new ReaderWriterLock();

			_waitingPacketLock = new ReaderWriterLock();
			// Handler dictionaries share _rwLock; the waiting list has its own lock, so response
			// matching does not contend with handler registration.
			_extensions = new PacketExtensions();
			_waitingPackets = new Packets();

			// lets setup our performance monitors
			ResourceTimeout.AssertNotTimedOut();
			PerformanceMonitors monitors = PerformanceMonitors.Instance;
			_timeoutCounter = monitors.GetPerformanceCounter("Number of Packet Timeouts");
			// The counters are reset on every construction, so a second factory resets counts that
			// an earlier one has been keeping.
			_timeoutCounter.RawValue = 0;

			_packetsMatchedCounter = monitors.GetPerformanceCounter("Number of Packets Matched By Type");
			_packetsMatchedCounter.RawValue = 0;

			_packetMatchFailureCounter = monitors.GetPerformanceCounter("Number of Packet Not Matched");
			_packetMatchFailureCounter.RawValue = 0;

			_totalWaitingPackets = monitors.GetPerformanceCounter("Packets Awaiting Responses");
			_totalWaitingPackets.RawValue = 0;
		}

		/// <summary>
		/// Adds a <code>PacketExtension</code> to the collection of <code>Extensions</code> recognized by this <code>PacketFactory</code>.
		/// </summary>
		/// <param name="extension">The <code>PacketExtension</code> to add to the collection of <code>Extensions</code>.</param>
		public virtual void AddExtension(PacketExtension extension)
		{
			_extensions.Add(extension);
		}

		/// <summary>
		/// Searches the incoming Packet for any supported packet extensions.
		/// </summary>
		/// <param name="XMLPacket">The raw XML packet received from the wire.</param>
		/// <param name="p">The object representation of the raw XML packet.</param>
		private void AddExtensionsToPacket(XmlDocument XMLPacket, Packet p)
		{
			for (int i=0, _count = _extensions.Count; i<_count; i++)
			{
				PacketExtension pe = _extensions[i];
				// Is this extension not already in the packet and does the XML contain it?
				if (!p.Extensions.Contains(pe) && pe.ContainedInXML(XMLPacket))
				{
					// add a new instance to the incoming packet
					p.Extensions.Add(pe.CreateInstance());
				}
			}
		}

		/// <summary>
		/// Add the specified callback delegate for the given packet type to the <code>PacketFactory</code>.
		/// </summary>
        /// <param name="packetType">The Type of Packet to add a handler</param>
        /// <param name="handler">The delegate that will receive notification when an event related to the specified Packet occurs</param>		
        public virtual void AddHandler(Type packetType, PacketReceivedDelegate handler)
		{
			AddHandler(null, packetType, handler, null, false);
		}

		/// <summary>
		/// Add the specified callback delegate for the given packet type to the <code>PacketFactory</code>.
		/// </summary>
		/// <param name="fromJID">The Jabber address from which the packet must originate in order to notify the delegate</param>
        /// <param name="packetType">The Type of Packet to add a handler</param>
        /// <param name="handler">The delegate that will receive notification when an event related to the specified Packet occurs</param>		
        public virtual void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler)
		{
			AddHandler(fromJID, packetType, handler, null, false);
		}

		/// <summary>
		/// Add the specified callback delegate for the given packet type to the <code>PacketFactory</code>.
		/// </summary>	
		/// <param name="fromJID">The Jabber address from which the packet must originate in order to notify the delegate</param>
		/// <param name="packetType">The Type of Packet to add a handler</param>
		/// <param name="handler">The delegate that will receive notification when an event related to the specified Packet occurs</param>
		/// <param name="matchSubclass">True if this handler should also be notified for subclasses of the specified type, false if this handler should only be notified for the exact type</param>
        public virtual void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, bool matchSubclass)
		{
			AddHandler(fromJID, packetType, handler, null, matchSubclass);
		}

		/// <summary>
		/// Add the specified callback delegate for the given packet type to the <code>PacketFactory</code>.
		/// </summary>	
		/// <param name="packetType">The Type of Packet to add a handler</param>
		/// <param name="handler">The delegate that will receive notification when an event related to the specified Packet occurs</param>
		/// <param name="state">A user specified object that is associated with this delegate. The object returned by the state property of the delegate notification packet will be this object</param>
		public virtual void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, object state)
		{
			AddHandler(fromJID, packetType, handler, state, false);
		}

		/// <summary>
		/// Add the specified callback delegate for the given packet type to the <code>PacketFactory</code>.
		/// </summary>	
		/// <param name="fromJID">The Jabber address from which the packet must originate in order to notify the delegate</param>
		/// <param name="packetType">The Type of Packet to add a handler</param>
		/// <param name="handler">The delegate that will receive notification when an event related to the specified Packet occurs</param>
		/// <param name="state">A user specified object that is associated with this delegate. The object returned by the state property of the delegate notification packet will be this object</param>		
		/// <param name="matchSubclass">True if this handler should also be notified for subclasses of the specified type, false if this handler should only be notified for the exact type</param>
		public virtual void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, object state, bool matchSubclass)
		{
			AddHandler(fromJID, packetType, handler, state, matchSubclass, false);
		}

		/// <summary>
		/// Add the specified callback delegate for the given packet type to the <code>PacketFactory</code>.
		/// </summary>	
		/// <param name="fromJID">The Jabber address from which the packet must originate in order to notify the delegate</param>
		/// <param name="packetType">The Type of Packet to add a handler</param>
		/// <param name="handler">The delegate that will receive notification when an event related to the specified Packet occurs</param>
		/// <param name="state">A user specified object that is associated with this delegate. The object returned by the state property of the delegate notification packet will be this object</param>		
		/// <param name="matchSubclass">True if this handler should also be notified for subclasses of the specified type, false if this handler should only be notified for the exact type</param>
		/// <param name="oneTime">True if this handler should be removed after one packet notification, false if the handler should never be removed</param>
		public virtual void AddHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, object state, bool matchSubclass, bool oneTime)
		{
			AssertPacketHandler(packetType);

			PacketHandlerInstance instance = new PacketHandlerInstance(fromJID, handler, packetType, state, matchSubclass, oneTime);
			_rwLock.AcquireWriterLock(-1);

			try
			{
				PacketHandlerInstanceCollection handlers = null;
				if (_packetNotificationHandlers.ContainsKey(packetType))
				{
					handlers = _packetNotificationHandlers[packetType];
				}
				else
				{
					handlers = new PacketHandlerInstanceCollection();
					_packetNotificationHandlers[packetType] = handlers;
				}
				handlers.Add(instance);
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}

			if (WTrace.TraceEnabled) WTrace.TraceVerbose("Packet Handlers", _myType, "Added handler {0}.{1} for packet type {2}", handler.Method.DeclaringType.FullName, handler.Method.Name, packetType.Name);
		}

		/// <summary>
		/// Add the specified callback delegate for the given packet type to the <code>PacketFactory</code>.
		/// </summary>	
		/// <param name="fromJID">The Jabber address from which the packet must originate in order to notify the delegate</param>
		/// <param name="packetType">The Type of Packet to add a handler</param>
		/// <param name="handler">The delegate that will receive notification when an event related to the specified Packet occurs</param>
		/// <param name="state">A user specified object that is associated with this delegate. The object returned by the state property of the delegate notification packet will be this object</param>		
		/// <param name="matchSubclass">True if this handler should also be notified for subclasses of the specified type, false if this handler should only be notified for the exact type</param>
		public virtual void AddOneTimeHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler, object state, bool matchSubclass)
		{
			AddHandler(fromJID, packetType, handler, state, matchSubclass, true);
		}

		/// <summary>
		/// Adds the specified callback delegate for the given packet type to be called any time the given <code>Packet</code> is sent.
		/// </summary>
		/// <param name="packetType">The Type of Packet to add a sent handler</param>
		/// <param name="handler">The delegate that will receive notification when an event related to the specified Packet occurs</param>
		public virtual void AddSendHandler(Type packetType, PacketReceivedDelegate handler)
		{
			AssertPacketHandler(packetType);

			PacketHandlerInstance instance = new PacketHandlerInstance(null, handler, packetType, null, false, false);
			_rwLock.AcquireWriterLock(-1);

			try
			{
				PacketHandlerInstanceCollection handlers = null;
				if (_packetSendNotificationHandlers.ContainsKey(packetType))
				{
					handlers = _packetSendNotificationHandlers[packetType];
				}
				else
				{
					handlers = new PacketHandlerInstanceCollection();
					_packetSendNotificationHandlers[packetType] = handlers;
				}
				handlers.Add(instance);
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Asserts that the given packetType is acceptable for addition of handlers
		/// <exception cref="ArgumentException">Thrown when packetType isn't handled by this PacketFactory.</exception>
		/// </summary>
		/// <param name="packetType">The Type of Packet to add a handler</param>
		private void AssertPacketHandler(Type packetType)
		{
			// Packet itself is always accepted, so a handler can be registered for every packet;
			// CanHandlePacketType is consulted only for subclasses.
			if (!packetType.Equals(TypeOfPacket) && !packetType.IsSubclassOf(TypeOfPacket))
			{
				throw new ArgumentException("Specified Type does not derive from Packet.");
			}

			if (!packetType.Equals(TypeOfPacket) && !CanHandlePacketType(packetType))
			{
				throw new ArgumentException("This PacketFactory does not know how to handle Packets of type " + packetType.Name);
			}
		}


		/// <summary>
		/// Notification of any exception that occurs on this thread.
		/// </summary>
		/// <param name="ex">The exception that occurred.</param>
		protected override void AsynchronousException(Exception ex)
		{
			// A delegate whose target is this factory is skipped, so a subclass that routes the
			// callback back to itself does not recurse.
			if (_asynchronousExceptionDelegate != null && _asynchronousExceptionDelegate.Target != this)
			{
				_asynchronousExceptionDelegate(ex);
			}
		}

		/// <summary>
		/// Notification of any exception that occurs on this thread.
		/// </summary>
		/// <param name="ex">The exception that occurred.</param>
		/// <param name="socketID">The socket ID that is associated with the exception, if available</param>
		protected override void AsynchronousException(Exception ex, long socketID)
		{
			if (_asynchronousExceptionWithSocketIDDelegate != null && _asynchronousExceptionWithSocketIDDelegate.Target != this)
			{
				_asynchronousExceptionWithSocketIDDelegate(ex, socketID);
			}
		}

		/// <summary>
		/// Begins an asynchronous packet send operation, returning immediately and invoking the specified delegate on completion.
		/// </summary>
		/// <param name="packet">The packet to send. The <code>SocketID</code> of this delegate must contain a valid value, that is one that is returned from an accepted socket or a returned Packet from a connection established via the <code>Send()</code> method.</param>
		/// <returns>An System.IAsyncResult instance that represents the status of the asynchronous operation.</returns>
        public virtual IAsyncResult BeginSend(Packet packet)
        {
            return BeginSend(packet, 5000, null, null);
        }

		/// <summary>
		/// Begins an asynchronous packet send operation, returning immediately and invoking the specified delegate on completion.
		/// </summary>
		/// <param name="packet">The packet to send. The <code>SocketID</code> of this delegate must contain a valid value, that is one that is returned from an accepted socket or a returned Packet from a connection established via the <code>Send()</code> method.</param>
		/// <param name="callback">The callback delegate to invoke when the asynchronous send operation is completed</param>
		/// <returns>An System.IAsyncResult instance that represents the status of the asynchronous operation.</returns>
        public virtual IAsyncResult BeginSend(Packet packet, AsyncCallback callback)
        {
            return BeginSend(packet, 5000, callback, null);
        }

		/// <summary>
		/// Begins an asynchronous packet send operation, returning immediately and invoking the specified delegate on completion.
		/// </summary>
		/// <param name="packet">The packet to send. The <code>SocketID</code> of this delegate must contain a valid value, that is one that is returned from an accepted socket or a returned Packet from a connection established via the <code>Send()</code> method.</param>
        /// <param name="Timeout">The time in Milliseconds to wait for the packet to send</param>
        /// <param name="callback">The callback delegate to invoke when the asynchronous send operation is completed</param>
		/// <returns>An System.IAsyncResult instance that represents the status of the asynchronous operation.</returns>
        public virtual IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback callback)
        {
            return BeginSend(packet, Timeout, callback, null);
        }

		/// <summary>
		/// Begins an asynchronous packet send operation, returning immediately and invoking the specified delegate on completion.
		/// </summary>
		/// <param name="packet">The packet to send. The <code>SocketID</code> of this delegate must contain a valid value, that is one that is returned from an accepted socket or a returned Packet from a connection established via the <code>Send()</code> method.</param>
        /// <param name="Timeout">The time in Milliseconds to wait for the packet to send</param>
        /// <param name="callback">The callback delegate to invoke when the asynchronous send operation is completed</param>
		/// <param name="state">The user state object that will be set at the AsyncState of the returned IAsyncResult instance</param>
		/// <returns>An System.IAsyncResult instance that represents the status of the asynchronous operation.</returns>
        public virtual IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback callback, object state)
        {
			try
			{
				SendPacketDelegateInvokeHelper instance = new SendPacketDelegateInvokeHelper();
				instance.Packet = packet;
                instance.Timeout = Timeout;
                instance.Callback = callback;
                instance.UserState = state;
				instance.ID = GetNextSendID();
				// The send ID is copied onto the packet because the response path looks up the
				// cache entry by originalPacket.SendID.
				instance.Packet.SendID = instance.ID;

				// Only client-mode sends that expect a response are tracked. They go in the
				// waiting list for matching and in the shared expiring cache keyed by send ID, so
				// a missing reply ends in a timeout completion.
				if (packet.ResponseRequired && !ServerMode)
				{
					_waitingPacketLock.AcquireWriterLock(-1); 
					try
					{
						_waitingPackets.Add(instance.Packet);
					}
					finally
					{
						_waitingPacketLock.ReleaseWriterLock();
					}

					_totalWaitingPackets.Increment();

					// The cache expiry is the timeout measured from now. For example a 5000 ms
					// timeout creates an entry that expires five seconds after BeginSend, and
					// CacheRemoved then marks the result timed out.
					DateTime expires = DateTime.Now.AddMilliseconds(instance.Timeout);
					CacheItem<SendPacketDelegateInvokeHelper> item = new CacheItem<SendPacketDelegateInvokeHelper>(instance.ID, instance, expires, Cache.NoSlidingExpiration, new CacheItemRemovedCallback<SendPacketDelegateInvokeHelper>(CacheRemoved));

					// We must add the delegate to the cache
					PendingOutgoingPackets.Add<SendPacketDelegateInvokeHelper>(item, true);

					// For tracked sends the completion callback only records that the socket write
					// finished; the result is completed later by the response or by cache expiry.
					this.PacketProcessor.BeginSendPacket(instance.Packet.GetXML(), instance.Packet.SocketID, new AsyncCallback(this.BeginSendCompletePacketAwaitingResponse), instance);
				}
				else
				{
					this.PacketProcessor.BeginSendPacket(instance.Packet.GetXML(), instance.Packet.SocketID, new AsyncCallback(this.BeginSendCompleteCallback), instance);
				}

				// We can return the instance to the user negating security concerns
				// about access to the Packet after send since any prop they try
				// to access will go directly to the Packet property of the Packet
				return instance;
			}
			catch (Exception ex)
			{
				this.AsynchronousException(ex);
				return null;
			}
        }

		/// <summary>
		/// Callback method that fires after the packet has been sent if the send operation will not be waiting for a response.
		/// </summary>
		/// <param name="ar">The async result that gets passed to the async callback delegate</param>
		private void BeginSendCompleteCallback(IAsyncResult ar)
		{
			SendPacketDelegateInvokeHelper instance = ar.AsyncState as SendPacketDelegateInvokeHelper;

			try
			{

				// The socket-sent handle is signalled before EndSendPacket, so EndSend's first
				// wait is released even when EndSendPacket throws; the exception then comes
				// through SetComplete(ex).
				instance.SetSocketSendCallbackReceived();

                this.PacketProcessor.EndSendPacket(ar);
				
				// call back the user
				instance.SetComplete();

				// They must not require response, lets notify and call back the user now
				NotifyPacketSentDelegate(instance.Packet);

			}
			catch (Exception ex)
			{
				instance.SetComplete(ex);
			}
		}

		/// <summary>
		/// Callback method that fires after the packet has been sent if the send operation will be waiting for a response.
		/// </summary>
		/// <param name="ar">The async result that gets passed to the async callback delegate</param>
		private void BeginSendCompletePacketAwaitingResponse(IAsyncResult ar)
		{
			SendPacketDelegateInvokeHelper instance = ar.AsyncState as SendPacketDelegateInvokeHelper;
			
			try
			{

				instance.SetSocketSendCallbackReceived();

                this.PacketProcessor.EndSendPacket(ar);
			}
			catch (Exception ex)
			{
				// Only failures complete a tracked send here; on success it stays pending until
				// the response or the timeout.
				if (PendingOutgoingPackets.Remove<SendPacketDelegateInvokeHelper>(instance.ID) != null)
				{
					RemoveWaitingPacket(instance.Packet);
					instance.SetComplete(ex);
				}
			}
		}

		/// <summary>
		/// Removes a packet from the waiting list and decrements the waiting counter if it was present.
		/// </summary>
		/// <param name="p">The packet to remove.</param>
		/// <returns>True if this call removed the packet.</returns>
		private bool RemoveWaitingPacket(Packet p)
		{
			bool removed = false;
			_waitingPacketLock.AcquireWriterLock(-1);
			try
			{
				// The Contains check under the writer lock makes removal happen once even if two
				// threads remove the same packet, so the waiting counter is decremented only once.
				if (_waitingPackets.Contains(p))
				{
					removed = true;
					_waitingPackets.Remove(p);
				}
			}
			finally
			{
				_waitingPacketLock.ReleaseWriterLock();
			}

			if (removed)
			{
				_totalWaitingPackets.Decrement();
			}
			return removed;
		}

		/// <summary>
		/// Callback that notifies the send async result that it has timed out.
		/// </summary>
		/// <param name="key">The raw cache key that was passed when the cache item was inserted.</param>
		/// <param name="value">The raw cache item that has expired.</param>
		/// <param name="reason">The reason why the item was removed from the cache.</param>
		private void CacheRemoved(string key, SendPacketDelegateInvokeHelper value, CacheItemRemovedReason reason)
		{
			try
			{
				// Only expiry means a timeout; explicit removal by the response path is ignored
				// because that path completes the result itself.
				if (reason == CacheItemRemovedReason.Expired)
				{
					RemoveWaitingPacket(value.Packet);
					// Notify the IAsyncResult instance that it has timed out
					value.TimedOut = true;
					value.SetComplete();
				}
			}
			catch (Exception ex)
			{
				if (WTrace.TraceEnabled) WTrace.TraceError(this.Category, _myType, "Encountered an error notifying the user of the completed send: {0}", ex);
				AsynchronousException(ex, value.Packet.SocketID);
			}
		}

		/// <summary>
		/// Disposes the packet factory.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			// Extensions and handler maps are cleared without their locks. Pending cache entries
			// in the static cache are not removed and may still expire into CacheRemoved
			// afterwards.
			_extensions.Clear();

			_waitingPacketLock.AcquireWriterLock(-1);
			try
			{
				_waitingPackets.Clear();
			}
			finally
			{
				_waitingPacketLock.ReleaseWriterLock();
			}

			_packetNotificationHandlers.Clear();
			_packetSendNotificationHandlers.Clear();

			_timeoutCounter.Dispose();
			_packetsMatchedCounter.Dispose();
			_packetMatchFailureCounter.Dispose();
			_totalWaitingPackets.Dispose();
		}

		/// <summary>
		/// Ends a pending asynchronous packet send operation.
		/// </summary>
		/// <param name="result">The result returned from a call to BeginSend.</param>
		/// <returns>The received packet in response to the sent packet</returns>
		public virtual Packet EndSend(IAsyncResult result)
		{
			if (result is SendPacketDelegateInvokeHelper)
			{
				//we will block here until the msec timeout has expired
				SendPacketDelegateInvokeHelper instance = (SendPacketDelegateInvokeHelper)result;

				// EndSend waits in two stages, each with the full timeout: first for the socket
				// write and then for completion. The total wait can therefore reach twice the
				// timeout, for example 10 seconds with the 5000 ms default.
				if (!instance.SocketAsyncWaitHandle.WaitOne(instance.Timeout, false))
				{
					throw new TimeoutException("Timeout waiting for data to be sent.");
				}
				
				if (!instance.AsyncWaitHandle.WaitOne(instance.Timeout, false))
				{
					instance.TimedOut = true;
				}

				if (instance.TimedOut)
				{
					throw new TimeoutException("Timeout waiting for response packet.");
				}

				if (instance.AsyncException != null)
				{
					throw instance.AsyncException;
				}

				// If the packet returned an IErrorPacket, throw its encapsulated exception
				if (instance.Packet.Response != null && instance.Packet.Response.IsErrorPacket && instance.Packet.Response is IErrorPacket)
				{
					IErrorPacket errorPacket = (IErrorPacket)instance.Packet.Response;
					if (errorPacket.UnderlyingException != null)
					{
						throw errorPacket.UnderlyingException;
					}
				}	

				// For sends without a response this is whatever the packet's Response holds, which
				// may be null.
				return instance.Packet.Response;
			}
			else
			{
				if (WTrace.TraceEnabled) WTrace.TraceError(this.Category, _myType, "Unknown Type in Async Result: " + result.GetType().FullName);
			}
			// Reached only when the result did not come from BeginSend.
			throw new Exception("Unknown Type in Async Result" + result.GetType().FullName);
		}

		/// <summary>
		/// Provides the next available send ID for packets sent via this factory
		/// </summary>
		protected virtual string GetNextSendID()
		{
			// The counter is static, so IDs are unique across all factories in the process. They
			// are also the keys in the static PendingOutgoingPackets cache, so they must not
			// repeat while entries are alive. Interlocked keeps concurrent sends from getting the
			// same ID.
			return Interlocked.Increment(ref _sendID).ToString();
		}

		/// <summary>
		/// A utility method to find a concrete packet matching the given XML
		/// </summary>
		/// <param name="XMLPacket">The XML to match to a prototype packet</param>
		/// <param name="originalMatchingPacket">An out parameter that will contain the original matching packet if found, otherwise <code>null</code></param>
		/// <returns>A clone of the prototype packet if a match is found, <code>null</code> otherwise</returns>
		public Packet MatchToXML(XmlDocument XMLPacket, ref Packet originalMatchingPacket)
		{
			if (PrototypePackets.MatchPacketToXML(XMLPacket, ref originalMatchingPacket))
			{
				// A fresh instance is created from the prototype. Extensions are attached before
				// LoadXML, so the packet's XML loading can fill them in.
				Packet p = originalMatchingPacket.CreateInstance();
				AddExtensionsToPacket(XMLPacket, p);
				p.LoadXML(XMLPacket);
				return p;
			}
			else
			{
				return null;
			}			
		}

		/// <summary>
		/// Notifies any registered handler that a Packet of a given type has been
		/// received.
		/// </summary>
		/// <param name="p">The <code>Packet</code> that was received.</param>
		protected void NotifyPacketReceivedDelegate(Packet p) 
		{
			List<CallDelegateState> delegates;
			Type packetType = p.GetType();

			_rwLock.AcquireReaderLock(-1);
			try 
			{
				delegates = _packetNotificationHandlers.GetMatchingDelegates(packetType, p.From);
			} 
			finally 
			{
				_rwLock.ReleaseReaderLock();
			}

			// One-time handlers are gathered during dispatch and removed only afterwards under the
			// writer lock. Handlers run outside any lock, so they may add or remove handlers
			// without deadlocking. A second packet arriving concurrently can still call a one-time
			// handler before it is removed.
			List<PacketHandlerInstance> oneTimeHandlers = new List<PacketHandlerInstance>();
			
			foreach(CallDelegateState callDelegateState in delegates)
			{
				if (callDelegateState.Instance.OneTime)
				{
					oneTimeHandlers.Add(callDelegateState.Instance);
				}

				if (WTrace.TraceEnabled) WTrace.TraceVerbose(this.Category, _myType, "Begin processing handler {1}.{2} for packet type {0}", p.GetType(), callDelegateState.Delegate.Method.DeclaringType.FullName, callDelegateState.Delegate.Method.Name);

				// Invoke the user's delegate
				try
				{
					// Prevent duplicate state in AsyncState when we clone
					if (delegates.Count == 1)
					{
						p.AsyncState = callDelegateState.State;
						callDelegateState.Delegate(p);
					}
					else
					{
						Packet clonedPacket = p.CloneAsPacket();
						clonedPacket.AsyncState = callDelegateState.State;
						callDelegateState.Delegate(clonedPacket);
					}

					p.AsyncState = null;
				}
				catch (Exception ex)
				{
					IncomingDataConnector.DataConnectorExceptionCounter.Increment();
					if (WTrace.TraceEnabled) WTrace.TraceError(this.Category, _myType, "Notification Delegate Exception: {0}", ex);
					// A failing handler is counted and reported, and the remaining handlers still
					// run.
					AsynchronousException(new XMPPSocketException(p.SocketID, "Exception while calling packet received delegate.", ex));
				}

				if (WTrace.TraceEnabled) WTrace.TraceVerbose(this.Category, _myType, "Done processing handler {1}.{2} for packet type {0}", packetType, callDelegateState.Delegate.Method.DeclaringType.FullName, callDelegateState.Delegate.Method.Name);
			}

			if (oneTimeHandlers.Count > 0)
			{
				_rwLock.AcquireWriterLock(-1);
				try
				{
					foreach (PacketHandlerInstance instance in oneTimeHandlers)
					{
						RemoveHandler(instance);
					}
				}
				finally
				{
					_rwLock.ReleaseWriterLock();
				}
			}
		}

		/// <summary>
		/// Notifies any registered handler that a Packet of a given type has been
		/// sent.
		/// </summary>
		/// <param name="p">The <code>Packet</code> that was sent.</param>
        protected void NotifyPacketSentDelegate(Packet p) 
		{
			List<CallDelegateState> delegates;
			Type packetType = p.GetType();

			_rwLock.AcquireReaderLock(-1);
			try 
			{
				delegates = _packetSendNotificationHandlers.GetMatchingDelegates(packetType, null);
			} 
			finally 
			{
				_rwLock.ReleaseReaderLock();
			}
			
			foreach(CallDelegateState callDelegateState in delegates)
			{
				// Invoke the user's delegate
				try
				{
					if (WTrace.TraceEnabled) WTrace.TraceVerbose(this.Category, _myType, "Sending Packet of type '{0}' to {1}", packetType, callDelegateState.GetType());
					
					// Prevent duplicate state in AsyncState when we clone
					if (delegates.Count == 1)
					{
						p.AsyncState = callDelegateState.State;
						callDelegateState.Delegate(p);
					}
					else
					{
						Packet clonedPacket = p.CloneAsPacket();
						clonedPacket.AsyncState = callDelegateState.State;
						callDelegateState.Delegate(clonedPacket);
					}

					p.AsyncState = null;
				}
				catch (Exception ex)
				{
					IncomingDataConnector.DataConnectorExceptionCounter.Increment();
					if (WTrace.TraceEnabled) WTrace.TraceError(this.Category, _myType, "Notification Delegate Exception: {0}", ex);
					AsynchronousException(ex);
				}
			}
        }

		/// <summary>
		/// A method that allows for more flexible packet processing logic to be subclassed without having to replace base class method implementations.
		/// </summary>
		/// <param name="receivedPacket">A well-formed Packet that has been sent by an external party.</param>
		protected virtual void OnPacketReceived(Packet receivedPacket) {}

		/// <summary>
		/// A method that allows for custom packet handling code for unrecognized XML sent to this packet factory.
		/// </summary>
		/// <param name="XMLPacket">Unrecognized XML received by this packet factory.</param>
		protected virtual void OnUnknownXMLPacket(string XMLPacket) {}

		/// <summary>
		/// Callback that fires when a command (for example a stream opening or closing) is received by the data connector.
		/// This method fires before the packet processing logic executes and is intended for application developers
		/// to execute code that is generic to all XML that is received.
		/// </summary>
		/// <param name="XMLCommand">A fragment of legal XML that was received.</param>
		/// <param name="socketID">The unique identifier for the communications channel.</param>
		protected override void PreProcessorCommandReceived(string XMLCommand, long socketID)
		{
			// nothing to override
		}

		/// <summary>
		/// Removes the specified <code>PacketExtension</code> from the collection of <code>Extensions</code> recognized by this <code>PacketFactory</code>.
		/// </summary>
		/// <param name="extension">The <code>PacketExtension</code> to remove from the collection of <code>Extensions</code>.</param>
		public virtual void RemoveExtension(PacketExtension extension)
		{
			_extensions.Remove(extension);
		}

		/// <summary>
		/// Removes the specified callback delegate for the given packetType from the <code>PacketFactory</code>.
		/// </summary>
		/// <param name="instance">The PacketHandlerInstance to remove.</param>
		protected virtual void RemoveHandler(PacketHandlerInstance instance)
		{
			// This scans every type's collection and has no lock of its own; callers must hold the
			// writer lock, as NotifyPacketReceivedDelegate does. Empty collections are left in the
			// dictionary.
			foreach (PacketHandlerInstanceCollection handlers in _packetNotificationHandlers.Values)
			{
				if (handlers.Contains(instance))
				{
					handlers.Remove(instance);
				}
			}
		}

		/// <summary>
		/// Removes all callback delegates for the given packet type from the <code>PacketFactory</code>.
		/// </summary>
		/// <param name="packetType">The Type of Packet to remove the handlers for</param>
		public virtual void RemoveHandler(Type packetType)
		{
			AssertPacketHandler(packetType);

			bool removed = false;

			_rwLock.AcquireWriterLock(-1);
			try
			{
				// This removes only receive handlers; send handlers for the type are kept.
				if (_packetNotificationHandlers.ContainsKey(packetType))
				{
					_packetNotificationHandlers.Remove(packetType);
					removed = true;
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}

			if (removed)
			{
				if (WTrace.TraceEnabled) WTrace.TraceVerbose("Packet Handlers", _myType, "Removed all handlers for packet type {0}", packetType.Name);
			}
			else
			{
				if (WTrace.TraceEnabled) WTrace.TraceWarning("Packet Handlers", _myType, "Attempted to remove all handlers for unregistered packet type {0}", packetType.Name);
			}
        }

		/// <summary>
		/// Removes the specified callback delegate for the given packet type from the <code>PacketFactory</code>.
		/// </summary>
		/// <param name="packetType">The Type of Packet to remove the handler</param>
		/// <param name="handler">The delegate to remove for this packet type</param>
        public virtual void RemoveHandler(Type packetType, PacketReceivedDelegate handler)
		{
			RemoveHandler(null, packetType, handler);
		}

		/// <summary>
		/// Removes the specified callback delegate for the given packet type from the <code>PacketFactory</code>.
		/// </summary>
		/// <param name="fromJID">The Jabber address from which the packet must originate in order to notify the delegate</param>
		/// <param name="packetType">The Type of Packet to remove the handler</param>
		/// <param name="handler">The delegate to remove for this packet type</param>
        public virtual void RemoveHandler(JabberID fromJID, Type packetType, PacketReceivedDelegate handler)
		{
			AssertPacketHandler(packetType);

			bool removed = false;

			_rwLock.AcquireWriterLock(-1);
			try
			{
				if (_packetNotificationHandlers.ContainsKey(packetType))
				{
					PacketHandlerInstanceCollection handlers = _packetNotificationHandlers[packetType];
					if (handlers.Contains(fromJID, handler))
					{
						handlers.Remove(fromJID, handler);
						// An empty collection is dropped so the type key no longer shows handlers
						// registered.
						if (handlers.Count == 0)
						{
							_packetNotificationHandlers.Remove(packetType);
						}
						removed = true;
					}
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}

			if (removed)
			{
				if (WTrace.TraceEnabled) WTrace.TraceVerbose("Packet Handlers", _myType, "Removed handler {0}.{1} for packet type {2}", handler.Method.DeclaringType.FullName, handler.Method.Name, packetType.Name);
			}
			else
			{
				if (WTrace.TraceEnabled) WTrace.TraceVerbose("Packet Handlers", _myType, "Attempted to remove unregistered handler {0}.{1} for packet type {2}", handler.Method.DeclaringType.FullName, handler.Method.Name, packetType.Name);
			}
		}

		/// <summary>
		/// Removes the callback delegates for the given packet type to be called any time the given <code>Packet</code> is sent.
		/// </summary>
		/// <param name="packetType">The Type of Packet to remove the sent handler</param>
		public virtual void RemoveSendHandler(Type packetType)
		{
			AssertPacketHandler(packetType);

			_rwLock.AcquireWriterLock(-1);

			try
			{
				if (_packetSendNotificationHandlers.ContainsKey(packetType))
				{
					_packetSendNotificationHandlers.Remove(packetType);
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Removes the callback delegates for the given packet type to be called any time the given <code>Packet</code> is sent.
		/// </summary>
		/// <param name="packetType">The Type of Packet to remove the sent handler</param>
		/// <param name="handler">The send handler to remove for this packet type</param>
		public virtual void RemoveSendHandler(Type packetType, PacketReceivedDelegate handler)
		{
			AssertPacketHandler(packetType);

			_rwLock.AcquireWriterLock(-1);

			try
			{
				if (_packetSendNotificationHandlers.ContainsKey(packetType))
				{
					PacketHandlerInstanceCollection handlers = _packetSendNotificationHandlers[packetType];
					if (handlers.Contains(null, handler))
					{
						handlers.Remove(null, handler);
                        if (handlers.Count == 0)
						{
							_packetSendNotificationHandlers.Remove(packetType);
						}
					}
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Sends a <code>Packet</code> to the recepient associated with the packet.
		/// </summary>
        /// <param name="PacketToSend">The packet to send. The <code>SocketID</code> of this delegate must contain a valid value, that is one that is returned from an accepted socket or a returned Packet from a connection established via the <code>Send()</code> method.</param>
		/// <returns>A <code>Packet</code> in response to the sent packet if one exists, null otherwise.</returns>
		public virtual Packet Send(Packet PacketToSend)
		{
			// The default blocking wait is 100000 ms (100 seconds), much longer than the 5000 ms
			// default of BeginSend.
			return Send(PacketToSend, 100000);
		}
		
		/// <summary>
		/// Sends a <code>Packet</code> to the recepient associated with the packet.
		/// </summary>
		/// <param name="PacketToSend">The packet to send. The <code>SocketID</code> of this delegate must contain a valid value, that is one that is returned from an accepted socket or a returned Packet from a connection established via the <code>Send()</code> method.</param>
		/// <param name="maxMSWaitTime">The maximum number of milliseconds to wait for a response packet if the packet requires one to be sent back</param>
		/// <returns>A <code>Packet</code> in response to the sent packet if one exists, null otherwise.</returns>
		public virtual Packet Send(Packet PacketToSend, int maxMSWaitTime)
		{
			// -1 is treated as "no socket"; a packet must carry the socket ID of an accepted or
			// established connection.
			if (PacketToSend.SocketID == -1)
				throw new ArgumentException("PacketToSend did not contain a valid SocketID.", new SocketIDRequiredException(-1));

			// BeginSend can return null after reporting an exception, in which case the next line
			// throws a NullReferenceException.
			IAsyncResult result = BeginSend(PacketToSend, maxMSWaitTime, null, null);
			// assume the wait handle was a manual reset event
            if (!(result.AsyncWaitHandle is ManualResetEvent))
            {
                throw new ArgumentException("The Wait handling from IAsyncResult is not of type ManualResetEvent");
            }

            ManualResetEvent completedEvent = (ManualResetEvent)result.AsyncWaitHandle;

			// wait for the completion
			if (!completedEvent.WaitOne(maxMSWaitTime, false))
			{
				IncomingDataConnector.DataConnectorExceptionCounter.Increment();
				_timeoutCounter.Increment();
				throw new TimeoutException("Begin Send timed out");
			}

			// call the endreceive method
			try
			{
				return EndSend(result);
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Sends a <code>Packet</code> to the recipient associated with the packet.
		/// </summary>
		/// <param name="PacketToSend">The packet to send. The <code>SocketID</code> of this delegate must contain a valid value, that is one that is returned from an accepted socket or a returned Packet from a connection established via the <code>Send()</code> method.</param>
		public virtual void SendAndForget(Packet PacketToSend)
		{
			if (PacketToSend.SocketID == -1)
			{
				throw new ArgumentException("PacketToSend did not contain a valid SocketID.", new SocketIDRequiredException(-1));
			}

			// Send handlers run before the data is handed to the processor, so they see the packet
			// even if the send then fails. The socketID overloads below do not notify handlers.
			NotifyPacketSentDelegate(PacketToSend);
			this.PacketProcessor.SendAndForget(PacketToSend.GetXML(), PacketToSend.SocketID);
		}

		
		/// <summary>
		/// Sends a <code>Packet</code> to the specified socketID.
		/// </summary>
		/// <param name="PacketToSend">The packet to send.</param>
		/// <param name="socketID">The socket ID to which the packet will be sent on</param>
		public virtual void SendAndForget(Packet PacketToSend, long socketID)
		{
			if (socketID == -1)
			{
				throw new ArgumentException("Specified Socket Id did not contain a valid value.", new SocketIDRequiredException(-1));
			}

			this.PacketProcessor.SendAndForget(PacketToSend.GetXML(), socketID);
		}
		
		
		/// <summary>
		/// Sends a <code>string</code> to the specified socketID.
		/// </summary>
		/// <param name="dataToSend">The string of xml to send.</param>
		/// <param name="socketID">The socket ID to which the packet will be sent on</param>
		public virtual void SendAndForget(string dataToSend, long socketID)
		{
			if (socketID == -1)
			{
				throw new ArgumentException("PacketToSend did not contain a valid SocketID.", new SocketIDRequiredException(-1));
			}
			
			this.PacketProcessor.SendAndForget(dataToSend, socketID);
		}


		/// <summary>
		/// Sends a byte array to the specified socketID.
		/// </summary>
		/// <param name="dataToSend">The bytes to send.</param>
		/// <param name="socketID">The socket ID to which the packet will be sent on</param>
		public virtual void SendAndForget(byte[] dataToSend, long socketID)
		{
			if (socketID == -1)
			{
				throw new ArgumentException("PacketToSend did not contain a valid SocketID.", new SocketIDRequiredException(-1));
			}

			this.PacketProcessor.SendAndForget(dataToSend, socketID);
		}

		/// <summary>
		/// Send the delegate over the wire
		/// </summary>
		/// <param name="packet">The delegate to send</param>
		/// <param name="maxMSWaitTime">The timeout in milliseconds to wait for a response delegate</param>
		private void SendPacket(Packet packet, int maxMSWaitTime)
		{
			// send the packet out
			string xml = packet.GetXML();
			if (WTrace.TraceEnabled) WTrace.TraceVerbose(this.Category, _myType, "Sending Packet: {0}", xml);

			this.PacketProcessor.SendPacket(xml, packet.SocketID);

			// The response wait uses the packet's own event and is separate from the async path.
			if (packet.ResponseRequired && !packet.ResponseEvent.WaitOne(maxMSWaitTime, false))
			{
				IncomingDataConnector.DataConnectorExceptionCounter.Increment();
				_timeoutCounter.Increment();
				throw new TimeoutException("Timeout waiting for response packet");
			}
		}

		/// <summary>
		/// Callback method that fires when an opening or closing stream XML fragment is received by this DataConnector.
		/// </summary>
		/// <param name="XMLStream">The string representation of the XML received at stream open/close time.</param>
		/// <param name="socketID">A unique value identifying the communications channel.</param>
		protected override void StreamClose(string XMLStream, long socketID){}

		/// <summary>
		/// Callback method that fires when an opening or closing stream XML fragment is received by this DataConnector.
		/// </summary>
		/// <param name="XMLStream">The string representation of the XML received at stream open/close time.</param>
		/// <param name="socketID">A unique value identifying the communications channel.</param>
		protected override void StreamOpen(string XMLStream, long socketID){}
	
		/// <summary>
		/// Callback method that fires when a new XML message arrives from the external party.
		/// </summary>
		/// <param name="XMLPacket">The raw XML packet that was received for processing.</param>
		/// <param name="socketID">A unique value that identifies the communications channel.</param>
		protected override void XMLPacketReceived(string XMLPacket, long socketID)
		{
			// Incoming XML is matched in two stages on a client: first against packets awaiting a
			// response, then against the prototype tree. In server mode no waiting list is kept,
			// so only the prototype tree is consulted. LoadXml runs outside the try block, so
			// malformed XML throws to the caller instead of reaching AsynchronousException.
			Packet matchingPacket = null;
			Packet originalPacket = null;
			XmlDocument xmlPacket = new XmlDocument();
			xmlPacket.LoadXml(XMLPacket);

			bool stopProcessing = false;

			try
			{
				// ServerMode does not keep a waiting list, so replies are never correlated to
				// requests.
				if (ServerMode)
				{
					matchingPacket = MatchToXML(xmlPacket, ref originalPacket);
				}
				else
				{
					bool foundPacket = false;

					// See if we find a packet waiting for a response match
					_waitingPacketLock.AcquireReaderLock(-1);
					try
					{
						foundPacket = _waitingPackets.FindMatchingResponsePacket(xmlPacket, ref originalPacket);
					}
					finally
					{
						_waitingPacketLock.ReleaseReaderLock();
					}

					if (foundPacket)
					{
						// CreateResponsePacket may set stopProcessing, which suppresses the
						// registered received handlers below while still calling OnPacketReceived
						// and still completing the waiting send.
						Packet response = originalPacket.CreateResponsePacket(xmlPacket, ref stopProcessing);
						// Response packets take extensions from their own scan instead of
						// AddExtensionsToPacket.
						response.ScanForPacketExtensions(_extensions);
						originalPacket.OnResponsePacket(response);
						matchingPacket = response;
					}
					else
					{
						matchingPacket = MatchToXML(xmlPacket, ref originalPacket);
					}
				}

				// Unmatched XML is counted and handed to OnUnknownXMLPacket; no handler runs and
				// the waiting list is not touched.
				if (matchingPacket == null)
				{
					_packetMatchFailureCounter.Increment();
					if (WTrace.TraceEnabled) WTrace.TraceInfo(this.Category, _myType, "Unknown XML Packet : {0} ", XMLPacket);
					this.OnUnknownXMLPacket(XMLPacket);
					return;
				}

				_packetsMatchedCounter.Increment();

				// The socket ID is taken from the channel the XML arrived on, overriding anything
				// the matched or cloned packet carried, so handlers can reply on the same
				// connection.
				matchingPacket.SocketID = socketID;
				if (!stopProcessing)
				{
					NotifyPacketReceivedDelegate(matchingPacket);
				}

				this.OnPacketReceived(matchingPacket);
				
				if (!ServerMode)
				{
					// A request can collect several responses; it stays in the waiting list until
					// IsComplete reports true, and only then is its pending async result
					// completed.
					if (originalPacket != null && originalPacket.IsComplete())
					{
						// Two responses for the same request may arrive on different threads; only
						// the one that removes the request completes it.
						if (RemoveWaitingPacket(originalPacket))
						{
							// Removing the cache entry before SetComplete keeps the expiry
							// callback from also firing for this send. If the entry has already
							// expired and been removed, instance is null and the timeout path has
							// completed the result instead.
							SendPacketDelegateInvokeHelper instance = PendingOutgoingPackets.Remove<SendPacketDelegateInvokeHelper>(originalPacket.SendID);
							if (instance != null)
							{
								// Reset in case an expiry raced with this response, so EndSend
								// reports the response and not a timeout.
								instance.TimedOut = false;
								instance.SetComplete();
							}
							
							if (WTrace.TraceEnabled) WTrace.TraceVerbose(this.Category, _myType, "Packet removed from the response queue: {0}", originalPacket);
						}
					}
					else if (originalPacket != null && WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose(this.Category, _myType, "A Packet received the following response but is still awaiting more responses: {0}", XMLPacket);
					}
				}
			}
			catch (Exception ex)
			{
				AsynchronousException(ex, socketID);
			}
        }

		/// <summary>
		/// The callback that is invoked any time any exception that happens on the network processing thread occurs.  This property is not recommended for use, and the <code>AsyncExceptionWithSocketIDCallback</code> should be used instead.
		/// </summary>
		public AsynchronousExceptionDelegate AsyncExceptionCallback
		{
			get { return _asynchronousExceptionDelegate; }
			set { _asynchronousExceptionDelegate = value; }
		}

		/// <summary>
		/// The callback that is invoked any time any exception that happens on the network processing thread occurs.
		/// </summary>
		public AsynchronousExceptionWithSocketIDDelegate AsyncExceptionWithSocketIDCallback
		{
			get { return _asynchronousExceptionWithSocketIDDelegate; }
			set { _asynchronousExceptionWithSocketIDDelegate = value; }
		}

		/// <summary>
		/// Returns "Server" if <code>ServerMode</code> is true, "Client" otherwise.
		/// </summary>
		public string Category
		{
			get
			{
				if (_serverMode) 
				{
					return "Server";
				}
				else 
				{
					return "Client";
				}
			}
		}

		/// <summary>
		/// A collection of <code>Extensions</code> supported by this instance of the <code>PacketFactory</code>.
		/// </summary>
		public PacketExtensions Extensions
		{
			get { return _extensions; }
		}

		protected PacketHandlerDictionary PacketNotificationHandlers
		{
			get { return _packetNotificationHandlers; }
		}

		protected PacketHandlerDictionary PacketSendNotificationHandlers
		{
			get { return _packetSendNotificationHandlers; }
		}

		/// <summary>
		/// One cache is shared by every factory; this is why send IDs come from a static counter.
		/// </summary>
		internal static Cache PendingOutgoingPackets
		{
			get
			{
				if (_pendingOutgoingPackets == null)
				{
					_pendingOutgoingPackets = new Cache();
				}
				return _pendingOutgoingPackets;
			}
		}

		// whether to store waiting response packets
		protected bool ServerMode
		{
			get { return _serverMode; }
			set { _serverMode = value; }
		}

		private static Cache _pendingOutgoingPackets = new Cache();

		/// <summary>
		/// Provides a method for subclasses to determine whether 
		/// this <code>Packet Factory</code> is supported to handle
		/// a given <code>Packet</code>.
		/// </summary>
		/// <param name="p">The <code>Packet</code>that is being examined.</param>
		/// <returns>True if this factory is suitable for processing the given packet; false otherwise.</returns>
		public abstract bool CanHandlePacketType(Packet p);

		/// <summary>
		/// Provides a method for subclasses to determine whether 
		/// this <code>Packet Factory</code> is supported to handle
		/// a given <code>Packet</code> type.
		/// </summary>
		/// <param name="packetType">The <code>Packet</code> type to be examined.</param>
		/// <returns>True if this factory knows how to handle the specified packet type; false otherwise.</returns>
		public abstract bool CanHandlePacketType(Type packetType);

		/// <summary>
		/// Provides an opportunity for subclasses to initialize the
		/// <code>PacketPriorityTree</code>.
		/// </summary>
		public abstract void InitializePacketPriorityTree();

		/// <summary>
		/// The <code>PacketPriorityTree</code> of prototype packets used to match incoming XML.
		/// </summary>
		public abstract PacketPriorityTree PrototypePackets
		{
			get;
		}
	}
}
