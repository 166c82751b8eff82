using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Thrown with a fixed message. A connector subscribes either to all packets or to a list of
	/// packet types.
	/// </summary>
	[Serializable]
	public class InvalidSubscriptionTypeException : XMPPException
	{
		public InvalidSubscriptionTypeException() : base("A connector must subscribe to all packets or to a list of packet types.")
		{}

		protected InvalidSubscriptionTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}
}
