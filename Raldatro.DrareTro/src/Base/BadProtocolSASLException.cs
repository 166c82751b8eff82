namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// The data sent in the exchange did not follow the mechanism's protocol
	/// </summary>
	[Serializable]
	public class BadProtocolSASLException : SASLException, ISerializable
	{
		public const SASLExceptionTypeEnum ERROR_TYPE = SASLExceptionTypeEnum.BadProtocol;

		public BadProtocolSASLException(string description) : base(description, SASLExceptionTypeEnum.BadProtocol)
		{}

		public BadProtocolSASLException(string description, Packet originalPacket) : base(description, SASLExceptionTypeEnum.BadProtocol, originalPacket)
		{}

		protected BadProtocolSASLException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}
}
