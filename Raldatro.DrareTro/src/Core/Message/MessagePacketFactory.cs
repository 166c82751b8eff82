using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing;
using Raldatro.DrareTro.Core.PublishSubscribe.Message;
using Raldatro.DrareTro.Core.MultiUserChat.Message;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Message
{
	/// <summary>
	/// Summary description for MessagePacketFactory.
	/// </summary>
	[Traceable(TraceLevel.Api, "admin", "The class that is responsible for sending and receiving all message packets")]
	public class MessagePacketFactory : PacketFactory
	{
		#region Delegates
		public delegate void OnIncomingMessagePacketDelegate(AbstractMessagePacket p);
		#endregion

		#region Static Members
		/// <summary>
		/// One lock guards the lazy creation of the static prototype tree shared by all factory
		/// instances.
		/// </summary>
		private static Object _prototypeLock = new Object();
		#endregion
		#region declare

		SafePerformanceCounter	_MessagePacketsReceivedCounter;
		SafePerformanceCounter	_MessagePacketsSentCounter;
		SafePerformanceCounter	_MessageErrorPacketsReceivedCounter;
		SafePerformanceCounter	_MessageErrorPacketsSentCounter;

		/// <summary>
		/// The tree is static, so every factory in the process shares one set of prototype packets.
		/// </summary>
		private static PacketPriorityTree _prototypePackets;
		#endregion

		#region declare
		OnIncomingMessagePacketDelegate _serverCallback;
		private Type _myType;
		#endregion

		#region Declarations
		/// <summary>
		/// Cache the type of a null client state object to allow high performance processing of receiving packets.
		/// </summary>
		private Type _abstractMessagePacketType;
		#endregion

		#region Constructor

		/// <summary>
		/// Initialized the Message Packet Factory
		/// </summary>
		public MessagePacketFactory():base(new string[] {"message"})
		{
			// The base type is cached so that CanHandlePacketType does not evaluate typeof on
			// every received packet.
			this._abstractMessagePacketType = typeof(AbstractMessagePacket);
			
			this._myType = this.GetType();

			if(WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose("Initializing Message Packet Factory", this.GetType());
			}

			this._MessagePacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Message Packets Received");
			this._MessagePacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Message Packets Sent");	
			
			this._MessageErrorPacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Message Error Packets Received");
			this._MessageErrorPacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter("Message Error Packets Sent");	

			// Creating a factory resets the shared counters to zero, so a second instance erases
			// the first one's totals.
			this._MessagePacketsReceivedCounter.RawValue = 0;
			this._MessagePacketsSentCounter.RawValue = 0;	
			
			this._MessageErrorPacketsReceivedCounter.RawValue = 0;
			this._MessageErrorPacketsSentCounter.RawValue = 0;
		}

		public MessagePacketFactory(bool RunInServerMode, OnIncomingMessagePacketDelegate callback): this()
		{
			this.ServerMode = RunInServerMode;
			this._serverCallback = callback;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Send a message packet
		/// </summary>
		/// <param name="packet">the packet to send</param> 
		/// <returns>The DrareTroAsyncResult associated with this async operation.</returns>
		public override IAsyncResult BeginSend(Packet packet)
		{
			// The default send timeout is 5000, passed through as the Timeout argument.
			return this.BeginSend(packet, 5000, null);
		}

		/// <summary>
		/// Send a message packet
		/// </summary>
		/// <param name="packet">the packet to send</param> 
		/// <returns>The DrareTroAsyncResult associated with this async operation.</returns>
		public override IAsyncResult BeginSend(Packet packet, AsyncCallback callback)
		{
			return this.BeginSend(packet, 5000, callback);
		}

		/// <summary>
		/// Send a message packet
		/// </summary>
		/// <param name="packet">the packet to send</param> 
		/// <returns>The DrareTroAsyncResult associated with this async operation.</returns>
		public override IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback callback)
		{
			return this.BeginSend(packet, Timeout, callback, null);
		}
		
		/// <summary>
		/// Send a message packet
		/// </summary>
		/// <param name="packet">the packet to send</param> 
		/// <returns>The DrareTroAsyncResult associated with this async operation.</returns>
		public override IAsyncResult BeginSend(Packet packet, int Timeout, AsyncCallback callback, object state)
		{
			// Every send counts toward the total, and error packets are also counted separately,
			// so the error count is a subset of the sent count.
			this._MessagePacketsSentCounter.Increment();
			if(WTrace.TraceEnabled)
			{
				WTrace.TraceInfo(this._myType, "Sending Message Packet of Type {0}", packet.GetType().Name);
			}

			if(packet is MessageErrorPacket)
				this._MessageErrorPacketsSentCounter.Increment();
		

			return base.BeginSend (packet, Timeout, callback, state);
		}

		public override bool CanHandlePacketType(System.Type packetType)
		{
			// Only AbstractMessagePacket or a subclass of it is accepted.
			if(!packetType.IsSubclassOf(_abstractMessagePacketType) && packetType != _abstractMessagePacketType)
			{
				return false;
			}
			return true;
		}
		
		public override bool CanHandlePacketType (Packet p)
		{
			return (this.CanHandlePacketType (p.GetType ()));
		}


		public override void InitializePacketPriorityTree()
		{
			// Extensions are registered only once, on the first call while the list is empty.
			if(this.Extensions.Count == 0)
			{
				//ADD DATA EXTENSIONS
				AddExtension(new DataForm());
				AddExtension(new DataSubmit());

				AddExtension(new Raldatro.DrareTro.Core.Extensions.PacketDelayProperties());
				AddExtension(new DataResult());
				AddExtension(new Raldatro.DrareTro.Core.Extensions.RecordLimitAndPagingExtension());
				AddExtension(new DataCancel());
				AddExtension(new Raldatro.DrareTro.Core.Extensions.PacketExpirationProperties());
				AddExtension(new Raldatro.DrareTro.Core.Extensions.LanguageTranslationExtension());
				AddExtension(new ExtendedStanzaAddressingExtension()); //XEP-0033 Multiple Recipient Addressing
			}
			// The tree is filled only once because it is static; later factories reuse the
			// existing roots.
			if(!this.PrototypePackets.HasRootPackets)
			{
				Packet messagePacket;

				messagePacket = new MessagePacket(); //BASE LEVEL MESSAGE PACKET
				// The plain message is the root; the more specific types below hang under it as
				// children.
				this.PrototypePackets.AddRoot(messagePacket);
				
				this.PrototypePackets.AddRelationship(messagePacket, new ChatMessagePacket());

				Packet normalMessagePacket = new NormalMessagePacket();				
				this.PrototypePackets.AddRelationship(messagePacket, normalMessagePacket);		
				this.PrototypePackets.AddRelationship(normalMessagePacket, new InbandBytestreamMessage());
				this.PrototypePackets.AddRelationship(normalMessagePacket, new InvitationMessage());
				this.PrototypePackets.AddRelationship(normalMessagePacket, new DeclineInvitationMessage());				
				// Retract notifications carry an items element, not the event element of item
				// notifications, so they hang beside them under the normal message.
				Packet itemsEventNotificationMessagePacket = new ItemsEventNotificationMessage();
				this.PrototypePackets.AddRelationship(normalMessagePacket, itemsEventNotificationMessagePacket);
				this.PrototypePackets.AddRelationship(normalMessagePacket, new DeleteEventNotificationMessage());
				this.PrototypePackets.AddRelationship(normalMessagePacket, new PurgeEventNotificationMessage());
				this.PrototypePackets.AddRelationship(normalMessagePacket, new DeleteNodeEventNotificationMessage());

				// These are separate roots rather than children of the base message, so they are
				// matched independently of it.
				this.PrototypePackets.AddRoot(new GroupChatMessage()); //Message for MUC groups
				this.PrototypePackets.AddRoot(new MessageErrorPacket()); //Message Error Packets
				this.PrototypePackets.AddRoot(new ChangeSubjectMessage()); //Message Subject Packets 
		
				this.PrototypePackets.AddRoot(new HeadlineMessagePacket()); //Add in headline message support
			}
		}


		protected override void OnPacketReceived(Packet receivedPacket)
		{
			this._MessagePacketsReceivedCounter.Increment();

			if(WTrace.TraceEnabled)
			{
				WTrace.TraceInfo(this._myType, "Received Message Packet of Type {0}", receivedPacket.GetType().Name);
			}
			if(receivedPacket is MessageErrorPacket)
				this._MessageErrorPacketsReceivedCounter.Increment();		

			// In server mode the callback must be set, otherwise a null delegate call throws; it
			// runs before the base class dispatches the packet.
			if(this.ServerMode)
			{
				// The cast holds because CanHandlePacketType admits only AbstractMessagePacket
				// types.
				this._serverCallback((AbstractMessagePacket)receivedPacket);
			}

			base.OnPacketReceived (receivedPacket);
		}
		#endregion

		#region Properties
		public override PacketPriorityTree PrototypePackets
		{
			get
			{
				// The null check without a lock is the fast path; the second check inside the lock
				// stops two threads from each creating a tree.
				if(_prototypePackets == null)
				{
					lock(_prototypeLock)
					{
						// We have to check _prototypePackets here again.  We didn't check
						// inside the lock so it may have changed since we checked it before.
						if(_prototypePackets == null)
							_prototypePackets = new PacketPriorityTree();
					}
				}
				return _prototypePackets;
			}		
		}
		#endregion
	}
}
