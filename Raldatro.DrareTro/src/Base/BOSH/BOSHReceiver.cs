using System;
using System.Text;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Core;
using Raldatro.Trace;


namespace Raldatro.DrareTro.Base.BOSH
{
	/// <summary>
	/// The receiver class reads data from a socket passed to it via the ParseData method.
	/// </summary>
	[Traceable(TraceLevel.Flow)]
	public class BOSHReceiver : StreamParser
	{
		#region Fields

		private BOSHProcessor _boshProcessor;
		
		private static Type _myType = typeof(BOSHReceiver);

		#endregion

		#region (Public) Methods
	
		public BOSHReceiver(PacketProcessor packetProc, bool runAsServer) : base(packetProc)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Creating new BOSH Receiver.", _myType);
			}
			
			_boshProcessor = new BOSHProcessor();
		}
	
		/// <summary>
		/// This is a special message that is sent to trigger the shutdown of a session.
		/// </summary>
		/// <param name="boshSessionInfo"></param>
		/// <param name="socketID"></param>
		public void CloseSessionStream(BOSHSessionInformation boshSessionInfo, long socketID)
		{
			BOSHPacket bp = new BOSHPacket();
			bp.BoshPacketType = BOSHPacketType.SessionTerminateRequest;
			bp.SID = boshSessionInfo.SID;
			
			ParseBoshPacket(bp, socketID);
		}

		public virtual void ParseBoshPacket(BOSHPacket bp, long socketID)
		{
			XMPPSockets socketList = PacketProcessor.SocketManager.Sockets;
			
			socketList[socketID].StopReading();
			
			BOSHSessionInformation sessionInfo = null;
			BOSHSocket boshSocket = null;
			
			//SESSION INITIALIZATION REQUEST
			if (bp.BoshPacketType == BOSHPacketType.SessionCreationRequest)
			{
				//Create new bosh session and related socket
				boshSocket = new BOSHSocket(PacketProcessor, XMPPSocketManager.NextSocketID, SocketCategoryEnum.Client, SocketDirectionEnum.BiDirectional, SocketStreamTypeEnum.XMPP);
				socketList.Add(boshSocket);

				//create a new session
				bp.SID = Guid.NewGuid().ToString(); //SID must be a GUID
				sessionInfo = new BOSHSessionInformation(bp.SID, int.Parse(bp.Hold), int.Parse(bp.Wait), 
					bp.Ver, bp.XmlLang, boshSocket.SocketID);
				sessionInfo.MaxInactivity = PacketProcessor.SocketManager.Sockets[socketID].BoshSessionInactivityLimit;
				PacketProcessor.BoshSessions.Add(sessionInfo.SID, sessionInfo);
				
				boshSocket.BoshSessionInfo = sessionInfo;
				sessionInfo.SessionState = BOSHSessionState.Connected;
			}
				//SESSION TERMINATION REQUEST
			else if (bp.BoshPacketType == BOSHPacketType.SessionTerminateRequest)
			{
				if (!PacketProcessor.BoshSessions.ContainsKey(bp.SID))
					throw new Exception("Cannot find session Id in order to terminate.");
				
				sessionInfo = PacketProcessor.BoshSessions[bp.SID];
				boshSocket = socketList[sessionInfo.BoundXmppSocketId] as BOSHSocket;
			}
				//REQUEST THAT CAN RESUME OR ADVANCE SESSION
			else
			{
				if (bp.SID == null || bp.SID.Length < 1)
					throw new Exception("Invalid Bosh request.");
			
				if (!PacketProcessor.BoshSessions.ContainsKey(bp.SID))
					throw new Exception("Invalid Bosh request.");
				
				sessionInfo = PacketProcessor.BoshSessions[bp.SID];
				boshSocket = socketList[sessionInfo.BoundXmppSocketId] as BOSHSocket;
			}

			//if at this point we do not have a session, then we are in trouble
			if (sessionInfo == null)
				throw new Exception("Unable to find existing or create new Bosh Session");

			//let bosh thread know that the stream is active so it will monitor 
			//for inactivity errors
			PacketProcessor.BoshSender.MonitorSession(sessionInfo);

			//Release all waiting sockets if there are any.
			if (socketList.IsSocketIDValidForWriting(sessionInfo.LastSocketId))
			{
				if (sessionInfo.QueuedResponses > 0) {
					PacketProcessor.BoshSender.SendQueued(sessionInfo);
				} else {
					PacketProcessor.BoshSender.FreeWaitingSockets(sessionInfo);
				}
			}
			
			//update the last socket id for the session so the session knows when
			//the bosh thread needs to send back content
			sessionInfo.LastSocketId = socketID;
			
			//Process Request
			string XMPPRequest = String.Empty;

			//SESSION INITIALIZATION REQUEST
			if (bp.BoshPacketType == BOSHPacketType.SessionCreationRequest)
			{
				XMPPRequest = new OpenStreamRequest(boshSocket.SocketID, 
					JabberID.Parse(bp.To), 
					StreamNamespaceEnum.Client).GetXMLFragment();
				sessionInfo.SessionState = BOSHSessionState.StreamOpening;
			}
			//SESSION TERMINATION REQUEST
			else if (bp.BoshPacketType == BOSHPacketType.SessionTerminateRequest)
			{
				XMPPRequest = new CloseStreamRequest(boshSocket.SocketID).GetXMLFragment();
				sessionInfo.SessionState = BOSHSessionState.Disconnecting;
			}
			//STREAM RESTART REQUEST (after SASL)
			else if (bp.XmppRestart == "true")
			{
				XMPPRequest = new OpenStreamRequest(boshSocket.SocketID, 
					JabberID.Parse(bp.To), 
					StreamNamespaceEnum.Client).GetXMLFragment();
				sessionInfo.SessionState = BOSHSessionState.StreamOpening;
			}
			//REQUEST THAT CAN RESUME OR ADVANCE SESSION
			else if (bp.Content != null && bp.Content.Length >= 1)
			{
				XMPPRequest = bp.Content;
			}

			//only work with the xmpp request if it is not empty or null
			if (XMPPRequest != null && XMPPRequest.Length > 0)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(XMPPRequest);
	
				//process the xmpp request/response
				XMPPBuffer buffer = new XMPPBuffer();
				buffer.Append(bytes, 0, bytes.Length);
				
				//recursively parse input and raise packet events
				boshSocket.ReceiveData(buffer);
			}
			
			//queue new messages that would be on the queue and
			//indicate sockets to be open for processing
			if (sessionInfo.SessionState != BOSHSessionState.Disconnecting 
				&& sessionInfo.SessionState != BOSHSessionState.Disconnected)
			{
				if (sessionInfo.QueuedResponses > 0 && socketList.IsSocketIDValidForWriting(sessionInfo.LastSocketId))
				{
					PacketProcessor.BoshSender.SendQueued(sessionInfo);
				}

				//send any qeued responses for other sessions in the background
				foreach(BOSHSessionInformation thisInfo in PacketProcessor.BoshSessions.Values)
				{
					if (!sessionInfo.SID.Equals(thisInfo.SID))
					{
						if (thisInfo.QueuedResponses > 0 && socketList.IsSocketIDValidForWriting(thisInfo.LastSocketId))
						{
							PacketProcessor.BoshSender.SendQueued(thisInfo);
						}
					}
				}
			
				//if socket is still valid, then we can send if the count of queued
				//messages is not zero.   But, we need to wait a few moments before
				//doing this to allow messages to queue in rapid succession and be sent.
				if (socketList.IsSocketIDValidForWriting(sessionInfo.LastSocketId))
				{
					//setup method to monitor the response
					PacketProcessor.BoshSender.MonitorResponse(sessionInfo);
				}
			}
			
		}
		
		public override void ParseData(XMPPBuffer dataToParse, long socketID)
		{
			BOSHPacket bp = null;
			bool requestLeftOverBytes = false;
			
			string bufferString = String.Empty;
			
			bufferString = dataToParse.ToString();
			
			if (!_boshProcessor.TryCreateBOSHPacket(bufferString, out bp, out requestLeftOverBytes) || requestLeftOverBytes)
			{
				//in this case, we will wait for more data, so just return
				return;
			}

			ParseBoshPacket(bp, socketID);
		}
		

		#endregion

	}
}
