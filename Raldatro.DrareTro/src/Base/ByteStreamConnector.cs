/*
 * Marks a connector as taking raw byte streams rather than XMPP packets: both mode flags say so,
 * and packet-type subscription is sealed to false. OnIncomingData passes each buffer and socket ID
 * to the overridable IncomingData. If that throws, it logs the exception when tracing is on and
 * rethrows it.
 */
using System;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	[Traceable(TraceLevel.PublicMethod)]
	public class ByteStreamConnector : IncomingDataConnector
	{
		internal override bool IsXMPPPacketBased
		{
			get
			{
				return false;
			}
		}

		internal override bool IsByteStreamBased
		{
			get
			{
				return true;
			}
		}

		protected virtual void IncomingData(ref byte [] data, long socketID)
		{
			//do nothing...always override this
		}

		internal void OnIncomingData(ref byte [] data, long socketID)
		{
			try
			{
				this.IncomingData(ref data, socketID);
			}
			catch(Exception ex)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError(this.GetType(),
						"Exception in OnIncomingData: {0}, on Socket {1}", ex, socketID);
				// The bare throw keeps the original exception and stack trace for the caller after
				// logging.
				throw;
			}
		}

		public ByteStreamConnector()
		{}

		public ByteStreamConnector(long socketToSubscribeTo)
			:base(socketToSubscribeTo)
		{
		}

		public ByteStreamConnector(bool subscribeToAllSockets)
			:base(subscribeToAllSockets)
		{
		}

		public ByteStreamConnector(long [] socketsToSubscribeTo)
			:base(socketsToSubscribeTo)
		{
		}

		public sealed override bool IsSubscribedToPacketType(string PacketType)
		{
			return false;
		}

	}
}
