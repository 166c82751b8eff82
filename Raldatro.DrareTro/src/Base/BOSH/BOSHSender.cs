using System;
using System.Collections;
using System.Text;
using System.Threading;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Base.BOSH;
using Raldatro.DrareTro.Core;
using System.Collections.Generic;
using Raldatro.Caching;

namespace Raldatro.DrareTro.Base.BOSH
{
	/// <summary>
	/// The BoshSender class is used to send a BOSH packet to clients, it aids in the formatting of them too.
	/// </summary>
	[Traceable(TraceLevel.Info)]
	public class BOSHSender
	{
		/// <summary>
		/// Cached once for use in trace calls.
		/// </summary>
		private static Type _myType = typeof(BOSHSender);

		private BOSHProcessor _boshProcessor;
		private PacketProcessor _packetProcessor;
		/// <summary>
		/// Keyed by session SID and created lazily by QueuedResponses. For a session, its queue
		/// length should match that session's QueuedResponses counter.
		/// </summary>
		private Dictionary<string, Queue<BOSHPacket>> _queuedResponses = null;
		/// <summary>
		/// Shared by every session of this sender, so each add, remove, lookup and queue change of
		/// _queuedResponses is made under this one lock, taken inside any session lock.
		/// </summary>
		private readonly object _queuedResponsesLock = new object();

		/// <summary>
		/// Static, so timers are shared by every BOSHSender in the process, keyed by SID.
		/// </summary>
		private static Cache _responseWaitTimer = null;
		private static Cache _sessionWaitTimer = null;
		
		/// <summary>
		/// Construct an instance of BOSHSender, which is used in BOSH sessions when sending a response to a client 
		/// using the BOSH protocol.
		/// </summary>
		/// <param name="packetProc">The primary packet processor using boshSender.</param>
		public BOSHSender( PacketProcessor packetProc, bool runAsServer )
		{
			// The trace check avoids building the message when tracing is off.
			if (WTrace.TraceEnabled) 
			{
				WTrace.TraceInfo("Creating new BOSH Sender.", _myType);
			}
			
			this._boshProcessor = new BOSHProcessor();
			this._packetProcessor = packetProc;
		}

		/// <summary>
		/// Does a begin send operation, to allow the packets in BOSH to be sending cross-thread, as requests and responses don't necessarily have to 
		/// occur on the same thread. Also checks for outstanding responses awaiting the client.
		/// </summary>
		/// <param name="xmppContent">The XMPP data to send to the client, through the BOSH session.</param>
		/// <param name="callback">The callback to call when the request is finished to be sent.</param>
		/// <param name="state">The BOSH state of this request.</param>
		/// <param name="boshSessionInfo">The BOSH session information the request lies on.</param>
		/// <returns></returns>
		public IAsyncResult BeginSend(ref byte[] xmppContent, AsyncCallback callback, object state, BOSHSessionInformation boshSessionInfo )
		{
			return this.BeginSend(ref xmppContent, callback, state, boshSessionInfo, true);
		}

		/// <summary>
		/// Does a begin send operation, to allow the packets in BOSH to be sending cross-thread, as requests and responses don't necessarily have to 
		/// occur on the same thread. Also checks for outstanding responses awaiting the client ( or does it not, depending whether <i>checkQueuedRespones</i> is set not to )
		/// </summary>
		/// <param name="xmppContent">The XMPP data to send to the client, through the BOSH session.</param>
		/// <param name="callback">The callback to call when the request is finished to be sent.</param>
		/// <param name="state">The BOSH state of this request.</param>
		/// <param name="boshSessionInfo">The BOSH session information the request lies on.</param>
		/// <param name="checkQueuedResponses">Indicate whether to take into account outstanding responses that already need sending back to a client.</param>
		/// <returns></returns>
		public IAsyncResult BeginSend(ref byte[] xmppContent, AsyncCallback callback, object state, BOSHSessionInformation boshSessionInfo, bool checkQueuedResponses)
		{
			// The state change and cleanup happen under the session lock, so concurrent sends see
			// a single transition.
			lock( boshSessionInfo.SessionLock )
			{
				if( boshSessionInfo.SessionState == BOSHSessionState.StreamOpening )
				{
					boshSessionInfo.SessionState = BOSHSessionState.StreamOpened;
					// The first reply to a new session and the terminate reply carry no XMPP
					// payload; the session attributes travel in the BOSH wrapper instead.
					xmppContent = new byte[0];
				}
				else if( boshSessionInfo.SessionState == BOSHSessionState.Disconnecting )
				{
					boshSessionInfo.SessionState = BOSHSessionState.Disconnected;
					xmppContent = new byte[0];

					// On disconnect the session is dropped, its queued packets are discarded and
					// both timers are cancelled, so no expiry callback fires afterwards.
					_packetProcessor.BoshSessions.Remove( boshSessionInfo.SID );

					// clear out the outgoing site responses lookup and throw away outstanding requests
					lock( _queuedResponsesLock )
					{
						if (this.QueuedResponses.ContainsKey( boshSessionInfo.SID ))
						{
							this.QueuedResponses.Remove( boshSessionInfo.SID );
						}
					}

					if( ResponseWaitTimer.Get( boshSessionInfo.SID ) != null ) 
					{
						ResponseWaitTimer.Remove( boshSessionInfo.SID );
					}

					if( SessionWaitTimer.Get( boshSessionInfo.SID ) != null ) 
					{
						SessionWaitTimer.Remove( boshSessionInfo.SID );
					}
				}
			}

			BOSHPacket outgoingBoshPacket = this.CreateBoshPacket(ref xmppContent, boshSessionInfo);

			byte[] outgoingBytes = new byte[0];
			_boshProcessor.EncodePacket(outgoingBoshPacket, ref outgoingBytes);

			// if has outstanding responses, send it to this method
			if( checkQueuedResponses && boshSessionInfo.QueuedResponses > 0 && _packetProcessor.SocketManager.Sockets.IsSocketIDValidForWriting( boshSessionInfo.LastSocketId ) )
			{
				SendQueued( boshSessionInfo );
			}
			else if( _packetProcessor.SocketManager.Sockets.Contains(boshSessionInfo.LastSocketId) && _packetProcessor.SocketManager.Sockets.IsSocketIDValidForWriting( boshSessionInfo.LastSocketId ) )
			{
				// A response is about to be written, so the pending empty-response timer is no
				// longer needed.
				if( ResponseWaitTimer.Get( boshSessionInfo.SID ) != null ) 
				{
					ResponseWaitTimer.Remove( boshSessionInfo.SID );
				}

				XMPPSocket socket = _packetProcessor.SocketManager.Sockets[boshSessionInfo.LastSocketId];
				// The socket is closed later in EndSend, when the async write completes.
				return socket.BeginSend(outgoingBytes, callback, state);
			}

			// Reached when the packet was not sent directly. It is queued unless the session is
			// already disconnected, in which case it is dropped.
			if( boshSessionInfo.SessionState != BOSHSessionState.Disconnected )
			{
				if( ResponseWaitTimer.Get( boshSessionInfo.SID ) != null ) 
				{
					ResponseWaitTimer.Remove( boshSessionInfo.SID );
				}

				lock( boshSessionInfo.SessionLock )
				{
					lock( _queuedResponsesLock )
					{
						if (!_packetProcessor.BoshSender.QueuedResponses.ContainsKey( boshSessionInfo.SID ))
						{
							_packetProcessor.BoshSender.QueuedResponses.Add( boshSessionInfo.SID, new Queue<BOSHPacket>() );
						}

						_packetProcessor.BoshSender.QueuedResponses[boshSessionInfo.SID].Enqueue( outgoingBoshPacket );
					}
					boshSessionInfo.QueuedResponses += 1;
				}
			}

			// A null return means nothing was sent asynchronously, and the caller gets no
			// callback.
			return null;
		}

		private BOSHPacket CreateBoshPacket(ref byte[] xmppContent, BOSHSessionInformation boshSessionInfo)
		{
			// create the new BOSHPacket, setting its headers appropriately
			BOSHPacket outgoingBoshPacket = new BOSHPacket();
			outgoingBoshPacket.SetRawContent(ref xmppContent);

			outgoingBoshPacket.Header.HTTPVersion = "HTTP/1.1";
			outgoingBoshPacket.Header.StatusCode = "200";
			outgoingBoshPacket.Header.StatusString = "OK";

			outgoingBoshPacket.Header.Fields.Add(new Raldatro.DrareTro.Base.HTTP.HTTPHeader.Field("Content-Type", "text/xml; charset=utf-8"));

			// The session-creation reply carries wait, hold and inactivity as decimal strings; a
			// MaxWaitTime of 60 gives "60".
			if( boshSessionInfo.SessionState == BOSHSessionState.StreamOpened )
			{
				outgoingBoshPacket.SID = boshSessionInfo.SID;
				outgoingBoshPacket.AuthId = boshSessionInfo.AuthId;
				outgoingBoshPacket.Wait = boshSessionInfo.MaxWaitTime.ToString();
				outgoingBoshPacket.Hold = boshSessionInfo.MaxQueuedResponses.ToString();
				outgoingBoshPacket.BoshPacketType = BOSHPacketType.SessionCreationResponse;
				outgoingBoshPacket.Inactivity = boshSessionInfo.MaxInactivity.ToString();

				outgoingBoshPacket.Header.HeaderType = HTTP.HTTPHeaderType.Response;
			}
			else if( boshSessionInfo.SessionState == BOSHSessionState.Disconnected )
			{
				outgoingBoshPacket.Header.HeaderType = HTTP.HTTPHeaderType.Response;
				outgoingBoshPacket.Type = "terminated";

				outgoingBoshPacket.BoshPacketType = BOSHPacketType.SessionTerminateResponse;
			}
			return outgoingBoshPacket;
		}

		/// <summary>
		/// Called when the begin send has been completed, for a given socket connection.
		/// </summary>
		/// <param name="ar">The result of the asynchronous operation.</param>
		/// <param name="boshSessionInfo">The session information for this session.</param>
		public void EndSend( IAsyncResult ar, BOSHSessionInformation boshSessionInfo )
		{
			// Each HTTP request gets exactly one response, so its socket is closed after the
			// write.
			_packetProcessor.SocketManager.Sockets[boshSessionInfo.LastSocketId].Close();
		}

		/// <summary>
		/// Wakes up a waiting socket that has been created and is ready to connect. It can also work well with 
		/// BOSH sessions that are already connected.
		/// </summary>
		/// <param name="boshSessionInfo">The BOSH session information to refer for SID.</param>
		public void FreeWaitingSockets( BOSHSessionInformation boshSessionInfo )
		{
			// if the sockets ID is valid, and if it has already been set to the session information
			if( ResponseWaitTimer.Get( boshSessionInfo.SID ) != null )
			{
				ResponseWaitTimer.Remove( boshSessionInfo.SID );

				if( _packetProcessor.SocketManager.Sockets.IsSocketIDValidForWriting( boshSessionInfo.LastSocketId ) )
				{
					if( boshSessionInfo.QueuedResponses > 0 )
					{
						SendQueued( boshSessionInfo );
					}
					else
					{
						byte[] ignoreData = new byte[0];
						// With nothing queued, an empty body is sent without queuing, so the held
						// request is answered and the client can poll again.
						Send(ref ignoreData, boshSessionInfo, false, false );
					}
				}
			}	
		}

		/// <summary>
		/// Monitor a given response sent to a BOSH session.
		/// </summary>
		/// <param name="boshSessionInfo">The session information of the BOSH session to monitor the response of.</param>
		public void MonitorResponse( BOSHSessionInformation boshSessionInfo )
		{			
			// Absolute expiry after MaxWaitTime seconds; when it expires, ResponseExpired answers
			// the held request.
			CacheItem<BOSHSessionInformation> citm = new CacheItem<BOSHSessionInformation>( boshSessionInfo.SID, boshSessionInfo, DateTime.Now.AddSeconds(boshSessionInfo.MaxWaitTime ), Cache.NoSlidingExpiration, new CacheItemRemovedCallback<BOSHSessionInformation>( this.ResponseExpired ) );
			ResponseWaitTimer.Add<BOSHSessionInformation>(citm, true);
		}

		/// <summary>
		/// Monitor the actual session response.
		/// </summary>
		/// <param name="boshSessionInfo">The session information of the BOSH session to monitor the response of.</param>
		public void MonitorSession( BOSHSessionInformation boshSessionInfo )
		{
			// Sliding expiry of MaxInactivity seconds, restarted on access; when it expires,
			// SessionExpired ends the session.
			CacheItem<BOSHSessionInformation> citm = new CacheItem<BOSHSessionInformation>( boshSessionInfo.SID, boshSessionInfo, Cache.NoAbsoluteExpiration, new TimeSpan(0, 0, boshSessionInfo.MaxInactivity ), new CacheItemRemovedCallback<BOSHSessionInformation>( this.SessionExpired ) );
			SessionWaitTimer.Add<BOSHSessionInformation>(citm, true);
		}

		/// <summary>
		/// Called when a cached response object has expired.
		/// </summary>
		/// <param name="SID">The SID of the session.</param>
		/// <param name="boshSessionInfo">The session information in the cache that has expired.</param>
		/// <param name="reason">The reason the item has been removed from the cache.</param>
		public void ResponseExpired(string SID, BOSHSessionInformation boshSessionInfo, CacheItemRemovedReason reason)
		{
			// Only a real timeout triggers a reply. An explicit Remove also raises this callback,
			// and that must not send anything.
			if(reason == CacheItemRemovedReason.Expired)
			{
				if( _packetProcessor.SocketManager.Sockets.IsSocketIDValidForWriting( boshSessionInfo.LastSocketId ) )
				{
					if( boshSessionInfo.QueuedResponses > 0 )
					{
						SendQueued( boshSessionInfo );
					}
					else
					{
						byte[] ignoreData = new byte[0];
						Send(ref ignoreData, boshSessionInfo, false, false );
					}
				}
			}
		}

		/// <summary>
		/// Send a BOSH packet to the session specified by the session information, and send it on the XMPP socket bound to the BOSH session. 
		/// Also it monitors queued responses to send to the user, using this method will also check for outstanding messages for this user. 
		/// </summary>
		/// <param name="outgoingBoshPacket">The outgoing BOSH packet to send.</param>
		/// <param name="boshSessionInfo">The BOSH session information to base the sending operation on.</param>
		public void Send(BOSHPacket outgoingBoshPacket, BOSHSessionInformation boshSessionInfo)
		{
			this.Send( outgoingBoshPacket, boshSessionInfo, true );
		}

		/// <summary>
		/// Send a BOSH packet to the session specified by the session information, and send it on the XMPP socket bound to the BOSH session. 
		/// Also it monitors queued responses to send to the user, using this method will also check for outstanding messages for this user. 
		/// </summary>
		/// <param name="xmppContent">The raw data to write to the XMPP socket through the BOSH protocol.</param>
		/// <param name="boshSessionInfo">The BOSH session information to base the sending operation on.</param>
		public void Send(ref byte[] xmppContent, BOSHSessionInformation boshSessionInfo)
		{
			this.Send( ref xmppContent, boshSessionInfo, true );
		}

		/// <summary>
		/// Send a BOSH packet to the session specified by the session information, and send it on the XMPP socket bound to the BOSH session. 
		/// Also it monitors queued responses to send to the user, using this method will also check for outstanding messages for this user. 
		/// </summary>
		/// <param name="xmppContent">The raw data to write to the XMPP socket through the BOSH protocol.</param>
		/// <param name="boshSessionInfo">The BOSH session information to base the sending operation on.</param>
		/// <param name="checkQueuedResponses">Indicate whether to check queued responses yet to be sent, for this session.</param>
		public void Send(ref byte[] xmppContent, BOSHSessionInformation boshSessionInfo, bool checkQueuedResponses)
		{
			Send( ref xmppContent, boshSessionInfo, checkQueuedResponses, true );
		}

		/// <summary>
		/// Send a BOSH packet to the session specified by the session information, and send it on the XMPP socket bound to the BOSH session. 
		/// Also it monitors queued responses to send to the user ( depending on whether <i>checkQueuedResponses</i> is set to true. 
		/// </summary>
		/// <param name="outgoingBoshPacket">The outgoing BOSH packet to send.</param>
		/// <param name="boshSessionInfo">The BOSH session information to base the sending operation on.</param>
		/// <param name="checkQueuedResponses">Indicate whether to check queued responses yet to be sent, for this session.</param>
		public void Send(BOSHPacket outgoingBoshPacket, BOSHSessionInformation boshSessionInfo, bool checkQueuedResponses)
		{
			Send( outgoingBoshPacket, boshSessionInfo, checkQueuedResponses, true );
		}
		
		/// <summary>
		/// Send a BOSH packet to the session specified by the session information, and send it on the XMPP socket bound to the BOSH session. 
		/// Also it monitors queued responses to send to the user ( depending on whether <i>checkQueuedResponses</i> is set to true. 
		/// </summary>
		/// <param name="outgoingBoshPacket">The outgoing BOSH packet to send.</param>
		/// <param name="boshSessionInfo">The BOSH session information to base the sending operation on.</param>
		/// <param name="checkQueuedResponses">Indicate whether to check queued responses yet to be sent, for this session.</param>
		/// <param name="allowQueuing">Indicate whether data can be queued, if the BOSH session doesn't allow the send operation to occur.</param>
		public void Send(BOSHPacket outgoingBoshPacket, BOSHSessionInformation boshSessionInfo, bool checkQueuedResponses,bool allowQueuing)
		{
			byte[] outgoingBytes = new byte[0];
			_boshProcessor.EncodePacket(outgoingBoshPacket, ref outgoingBytes);

			lock( boshSessionInfo.SessionLock )
			{
				// if has outstanding responses, send it to this method
				if( checkQueuedResponses && boshSessionInfo.QueuedResponses > 0 && _packetProcessor.SocketManager.Sockets.IsSocketIDValidForWriting( boshSessionInfo.LastSocketId ) )
				{
					// Only one queued packet is sent here, and the current packet is neither sent
					// nor queued in this branch.
					SendQueued( boshSessionInfo );
				}
				else if( _packetProcessor.SocketManager.Sockets.Contains(boshSessionInfo.LastSocketId) && _packetProcessor.SocketManager.Sockets.IsSocketIDValidForWriting( boshSessionInfo.LastSocketId ) )
				{
					if( ResponseWaitTimer.Get( boshSessionInfo.SID ) != null ) 
					{
						ResponseWaitTimer.Remove( boshSessionInfo.SID );
					}

					XMPPSocket socket = _packetProcessor.SocketManager.Sockets[boshSessionInfo.LastSocketId];
					// This write is synchronous, and the socket closes immediately after it, one
					// response per request.
					socket.Send(outgoingBytes);
					socket.Close();

					return;
				}

				// When queuing is not allowed and no socket is writable, the packet is dropped.
				if( allowQueuing )
				{
					if( boshSessionInfo.SessionState != BOSHSessionState.Disconnected )
					{
						if( ResponseWaitTimer.Get( boshSessionInfo.SID ) != null ) 
						{
							ResponseWaitTimer.Remove( boshSessionInfo.SID );
						}

						lock( _queuedResponsesLock )
						{
							if (!_packetProcessor.BoshSender.QueuedResponses.ContainsKey( boshSessionInfo.SID ))
							{
								_packetProcessor.BoshSender.QueuedResponses.Add( boshSessionInfo.SID, new Queue<BOSHPacket>() );
							}

							Queue<BOSHPacket> queuedResponses = _packetProcessor.BoshSender.QueuedResponses[boshSessionInfo.SID];
							// The counter and the queue are updated together under the session lock.
							boshSessionInfo.QueuedResponses += 1;

							queuedResponses.Enqueue( outgoingBoshPacket );
						}
					}
				}

				
			}
		}

		/// <summary>
		/// Send a BOSH packet to the session specified by the session information, and send it on the XMPP socket bound to the BOSH session. 
		/// Also it monitors queued responses to send to the user ( depending on whether <i>checkQueuedResponses</i> is set to true. 
		/// </summary>
		/// <param name="xmppContent">The raw data to write to the XMPP socket through the BOSH protocol.</param>
		/// <param name="boshSessionInfo">The BOSH session information to base the sending operation on.</param>
		/// <param name="checkQueuedResponses">Indicate whether to check queued responses yet to be sent, for this session.</param>
		/// <param name="allowQueuing">Indicate whether data can be queued, if the BOSH session doesn't allow the send operation to occur.</param>
		public void Send(ref byte[] xmppContent, BOSHSessionInformation boshSessionInfo, bool checkQueuedResponses,bool allowQueuing)
		{
			if( boshSessionInfo.SessionState == BOSHSessionState.StreamOpening )
			{
				boshSessionInfo.SessionState = BOSHSessionState.StreamOpened;
				// The stream header is scanned for the first " id=" attribute, and the value
				// starts 5 characters later, after the quote. For ` id="abc"`, the value is "abc".
				// If no closing quote is found, the length is negative and Substring throws.
				string contentStr = System.Text.Encoding.UTF8.GetString(xmppContent, 0,xmppContent.Length);

				int startOfAuthorize = contentStr.IndexOf(" id=");
				int length = ( contentStr.IndexOf('"', ( startOfAuthorize + 5 ) ) - ( startOfAuthorize + 5 ) );

				boshSessionInfo.AuthId = contentStr.Substring(startOfAuthorize + 5, length );

				xmppContent = new byte[0];
			}
			else if( boshSessionInfo.SessionState == BOSHSessionState.Disconnecting )
			{
				boshSessionInfo.SessionState = BOSHSessionState.Disconnected;
				xmppContent = new byte[0];

				this._packetProcessor.BoshSessions.Remove( boshSessionInfo.SID );

				// clear out the outgoing site responses lookup and throw away outstanding requests
				lock( _queuedResponsesLock )
				{
					if (this.QueuedResponses.ContainsKey( boshSessionInfo.SID ))
					{
						this.QueuedResponses.Remove( boshSessionInfo.SID );
					}
				}

				if( ResponseWaitTimer.Get( boshSessionInfo.SID ) != null ) 
				{
					ResponseWaitTimer.Remove( boshSessionInfo.SID );
				}

				if( SessionWaitTimer.Get( boshSessionInfo.SID ) != null ) 
				{
					SessionWaitTimer.Remove( boshSessionInfo.SID );
				}
			}

			// Built after the state change above, so the header reflects the new state.
			BOSHPacket outgoingBoshPacket = this.CreateBoshPacket( ref xmppContent, boshSessionInfo);
			Send(outgoingBoshPacket, boshSessionInfo, checkQueuedResponses, allowQueuing );
		}

		/// <summary>
		/// Get the queued responses from site, that have not yet been sent to the user.
		/// </summary>
		public Dictionary<string, Queue<BOSHPacket>> QueuedResponses
		{
			get
			{
				// Lazy creation, under the dictionary's lock, so every session sees the same one.
				lock( _queuedResponsesLock )
				{
					if (this._queuedResponses == null) 
					{
						this._queuedResponses = new Dictionary<string,Queue<BOSHPacket>>();
					}
				
					return this._queuedResponses;
				}
			}
		}

		/// <summary>
		/// Gets the cache timing the responses that are waiting to be sent.
		/// </summary>
		internal static Cache ResponseWaitTimer
		{
			get
			{
				if (_responseWaitTimer == null)
				{
					_responseWaitTimer = new Cache();
				}

				return _responseWaitTimer;
			}
		}

		/// <summary>
		/// Gets the cache timing the inactivity of the sessions.
		/// </summary>
		internal static Cache SessionWaitTimer
		{
			get
			{
				if (_sessionWaitTimer == null)
				{
					_sessionWaitTimer = new Cache();
				}

				return _sessionWaitTimer;
			}
		}

		/// <summary>
		/// Send the queued responses for a given session.
		/// </summary>
		/// <param name="boshSessionInfo">The session information of the 
		/// BOSH session that has queued responses.</param>
		public void SendQueued(BOSHSessionInformation boshSessionInfo)
		{
			// One call sends at most one packet. If the counter and the queue disagree, the
			// counter is reset to 0. The packet is taken under the dictionary's lock and sent
			// after it is released, as Send takes the session lock.
			if( boshSessionInfo.QueuedResponses > 0 )
			{
				BOSHPacket queuedPacket = null;
				lock( _queuedResponsesLock )
				{
					if (QueuedResponses.ContainsKey(boshSessionInfo.SID))
					{
						Queue<BOSHPacket> queuedResponses = QueuedResponses[boshSessionInfo.SID];

						if (queuedResponses == null || queuedResponses.Count == 0 )
						{
							boshSessionInfo.QueuedResponses = 0;
						}
						else
						{
							boshSessionInfo.QueuedResponses -= 1;
							queuedPacket = queuedResponses.Dequeue();
						}
					}
					else
					{
						boshSessionInfo.QueuedResponses = 0;
					}
				}

				if (queuedPacket != null)
				{
					// checkQueuedResponses is false, so this does not recurse back into
					// SendQueued.
					this.Send(queuedPacket, boshSessionInfo, false);
				}
			}
		}

		/// <summary>
		/// Called when a session has expired, because of inactivity. Sends a Close stream request to the socket, and stops any outstanding responses from trying to be sent.
		/// </summary>
		/// <param name="SID">The SID of the session that has expired.</param>
		/// <param name="boshSessionInfo">The session informaiton of the session that has expired.</param>
		/// <param name="reason">The reason why the session has been removed from the cache.</param>
		public void SessionExpired(string SID, BOSHSessionInformation boshSessionInfo, CacheItemRemovedReason reason)
		{
			if(reason == CacheItemRemovedReason.Expired)
			{
				// fake a close stream request through the XmppSocket corresponding to this BOSH session 
				// this should automatically set the session to be Disconnected, and therefore stop responses from trickling down
				CloseStreamRequest closeStreamReq = new CloseStreamRequest( boshSessionInfo.BoundXmppSocketId );
				string rawContent = closeStreamReq.GetXMLFragment();

				boshSessionInfo.SessionState = BOSHSessionState.Disconnecting;

				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(rawContent);
					
				XMPPBuffer incomingBuffer = new XMPPBuffer();

				incomingBuffer.Append(bytes, 0, bytes.Length);

				// If the bound socket is missing or is not a BOSHSocket, the close request is
				// skipped.
				BOSHSocket xmlSocket = _packetProcessor.SocketManager.Sockets[ boshSessionInfo.BoundXmppSocketId ] as BOSHSocket;
				if( xmlSocket != null )
				{
					xmlSocket.ReceiveData( incomingBuffer );
				}

				// if the socket is still in the SocketManager.Sockets, send a Stream Terminated packet this will do nothing if the client isn't waiting
				if( _packetProcessor.SocketManager.Sockets.IsSocketIDValidForWriting( boshSessionInfo.LastSocketId ) )
				{
					// The state is set before the packet is built so that CreateBoshPacket marks
					// it as terminated.
					boshSessionInfo.SessionState = BOSHSessionState.Disconnected;
					byte[] emptyContent = new byte[0];
					BOSHPacket terminatePacket = this.CreateBoshPacket( ref emptyContent, boshSessionInfo );
					this.Send(terminatePacket, boshSessionInfo, false, true );
				}
			}
		}
	}
}
