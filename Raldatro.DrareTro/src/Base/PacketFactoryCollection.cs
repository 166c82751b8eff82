using System;
using System.Collections.Generic;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// The packet factories of a session, asked in the order they were added.
	/// </summary>
	public class PacketFactoryCollection : List<PacketFactory>, IDisposable
	{
		/// <summary>
		/// True when any factory in the list accepts the packet.
		/// </summary>
		public bool CanHandlePacketType(Packet p)
		{
			return FindByPacketType(p) != null;
		}

		public bool CanHandlePacketType(Type packetType)
		{
			return FindByPacketType(packetType) != null;
		}

		/// <summary>
		/// Returns the first factory in insertion order that accepts the packet, or null. Order
		/// matters when several factories match.
		/// </summary>
		public PacketFactory FindByPacketType(Packet p)
		{
			return Find(delegate(PacketFactory factory) { return factory.CanHandlePacketType(p); });
		}

		public PacketFactory FindByPacketType(Type packetType)
		{
			return Find(delegate(PacketFactory factory) { return factory.CanHandlePacketType(packetType); });
		}

		/// <summary>
		/// Disposes every factory but leaves them in the list.
		/// </summary>
		public void Dispose()
		{
			foreach (PacketFactory factory in this)
				factory.Dispose();
		}
	}
}
