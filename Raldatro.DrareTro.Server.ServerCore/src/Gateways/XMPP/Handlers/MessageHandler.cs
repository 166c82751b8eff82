/*
 * Receives every message packet type the XMPP gateway registers here, plain, chat, normal,
 * headline, the multi-user chat variants and in-band bytestream messages, and sends each through
 * one shared routine. That routine converts the packet to an abstract message, bumps two shared
 * performance counters, reports non-compliant messages through the server's exception handling and
 * otherwise passes the message to the router with a broadcast flag and the gateway's
 * offline-storage setting. The transaction is marked handled on every path.
 */
using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
	/// <summary>
	/// Message handler for handling messages in the XMPP Domain.
	/// </summary>
	[Traceable(TraceLevel.Verbose)] 
	public class MessageHandler : MessagePacketHandlerBase
	{
		/// <summary>
		/// Static, so all handler instances share these counters; they are fetched once in the
		/// static constructor.
		/// </summary>
		private static SafePerformanceCounter _messagesReceivedCounter;
		private static SafePerformanceCounter _messagesReceivedPerSecond;
		private XMPPGateway _gw;

		#region Initialization

		static MessageHandler()
		{
			_messagesReceivedCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Messages Received");
			_messagesReceivedPerSecond = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Messages Received / Sec");
		}

		public MessageHandler(XMPPGateway g) : base(g)
		{
			this._gw = g;
			// Every new instance resets the shared total to zero, so it counts only messages since
			// the latest handler was built.
			MessageHandler._messagesReceivedCounter.RawValue = 0;
		}

		#endregion

		#region Handlers

		[HandlesPacketOfType(typeof(MessagePacket))]
		protected void MessagePacketHandler(PacketTransaction pt)
		{
			HandleMessagePacket(pt);
		}

		[HandlesPacketOfType(typeof(ChatMessagePacket))]
		protected void ChatMessagePacketHandler(PacketTransaction pt)
		{
			HandleMessagePacket(pt);
		}

		[HandlesPacketOfType(typeof(NormalMessagePacket))]
		protected void NormalMessagePacketHandler(PacketTransaction pt)
		{
			HandleMessagePacket(pt);
		}

		[HandlesPacketOfType(typeof(HeadlineMessagePacket))]
		protected void HeadlingMessageHandler(PacketTransaction pt)
		{
			HandleMessagePacket(pt);
		}

		[HandlesPacketOfType(typeof(Raldatro.DrareTro.Core.MultiUserChat.Message.ChangeSubjectMessage))]
		protected void ChangeSubjectMessageHandler(PacketTransaction pt)
		{
			HandleMessagePacket(pt);
		}

		[HandlesPacketOfType(typeof(Raldatro.DrareTro.Core.MultiUserChat.Message.DeclineInvitationMessage))]
		protected void DeclineInvitationMessageHandler(PacketTransaction pt)
		{
			HandleMessagePacket(pt);
		}

		[HandlesPacketOfType(typeof(Raldatro.DrareTro.Core.MultiUserChat.Message.GroupChatMessage))]
		protected void GroupChatMessageHandler(PacketTransaction pt)
		{
			HandleMessagePacket(pt);
		}

		[HandlesPacketOfType(typeof(Raldatro.DrareTro.Core.MultiUserChat.Message.InvitationMessage))]
		protected void InvitationMessageHandler(PacketTransaction pt)
		{
			HandleMessagePacket(pt);
		}


		[HandlesPacketOfType(typeof(InbandBytestreamMessage))]
		protected void InbandBytestreamMessageHandler(PacketTransaction pt)
		{
			HandleMessagePacket(pt);
		}


		#endregion

		#region Private Methods
		/// <summary>
		/// Counting happens before the compliance check, so rejected messages are still counted.
		/// </summary>
		private void HandleMessagePacket(PacketTransaction pt)
		{
			AbstractMessagePacket amp = WConvert.ToAbstractMessagePacket(pt.Packet);
			try
			{
				_messagesReceivedCounter.Increment();
				_messagesReceivedPerSecond.Increment();

				if (!amp.IsCompliant)
				{
					// Reported as a bad request and not routed.
					SessionManager.Server.HandleException(new BadRequestPacketException(amp.ComplianceFailureMessage, amp));
					return;
				}

                // Broadcast only when the target has a resource matching the configured broadcast
                // resource exactly, with case-sensitive ordinal comparison, and the target's
                // server is a supported domain.
                bool broadcastMessage = amp.To.HasResource && _gw.Configuration.BroadcastResource.Equals(amp.To.Resource, StringComparison.Ordinal) && SessionManager.IsDomainSupported(amp.To.Server);
				MessageRouting.MessageRouter.RouteMessageToEndpoint(amp, broadcastMessage, _gw.Configuration.StoreOfflineMessages, true, SessionManager);
			}
			finally
			{
				// In finally so the transaction is marked handled after an early return or an
				// exception.
				pt.SetHandledTrueAllowFalse();
			}
		}
		#endregion
	}
}
