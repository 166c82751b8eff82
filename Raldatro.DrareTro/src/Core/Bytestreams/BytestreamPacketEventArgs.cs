using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.Bytestreams {
	public class BytestreamPacketEventArgs : BytestreamEventArgs {
		/// <summary>
		/// The field initializer is always overwritten by the constructor, which pairs sender as
		/// Left and receiver as Right.
		/// </summary>
		private JabberIDPair _jidPair = new JabberIDPair(JabberID.Empty, JabberID.Empty);
		private Packet _packet;
		private BytestreamPacketStatus _packetStatus;
		private bool _sentComplete;

		/// <summary>
		/// Packet status defaults to Unknown.
		/// </summary>
		public BytestreamPacketEventArgs(JabberID sender, JabberID receiver, Bytestream stream,
			Exception error, BytestreamStatus status, Packet packet)
			: this(sender, receiver, stream, error, status, packet, BytestreamPacketStatus.Unknown) { }

		public BytestreamPacketEventArgs(JabberID sender, JabberID receiver, Bytestream stream,
			Exception error, BytestreamStatus status, Packet packet, BytestreamPacketStatus packetStatus)
			: base(stream, error, status) {
			this.Packet = packet;
			this.PacketStatus = packetStatus;
			_jidPair = new JabberIDPair(sender, receiver);
		}

		//// <summary>
		//// Representing the packet between the sender and receiver associated with this packet.
		//// </summary>
		public Packet Packet {
			get { return _packet; }
			private set { _packet = value; }
		}

		//// <summary>
		//// Retrieving the packet status between the sender and receiver associated with this packet.
		//// </summary>
		public BytestreamPacketStatus PacketStatus {
			get { return _packetStatus; }
			private set { _packetStatus = value; }
		}

		//// <summary>
		//// Retrieving the jid of the receiver involved in this bytestream packet event
		//// </summary>
		public JabberID Receiver {
			get {
				return _jidPair.Right;
			}
		}

		//// <summary>
		//// Retrieving the jid of the sender involved in this bytestream packet event
		//// </summary>
		public JabberID Sender {
			get {
				return _jidPair.Left;
			}
		}
	}
}
