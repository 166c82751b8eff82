namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Xml;
	using System.Runtime.Serialization;

	using Raldatro.Trace;

	/// <summary>
	/// The receiving entity acknowledges an &lt;abort/&gt; element sent by the initiating entity
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Medium)]
	public class AbortedSASLException : SASLException, ISerializable
	{
		/// <summary>
		/// Type of error.
		/// </summary>
		public const SASLExceptionTypeEnum ERROR_TYPE = SASLExceptionTypeEnum.Aborted;

		/// <overload>Constructors for the AbortedSASLException class</overload>
		/// <summary>
		/// Creates a new instance of the AbortedSASLException class.
		/// </summary>
		public AbortedSASLException()
		{
			ErrorType = SASLExceptionTypeEnum.Aborted;
		}

		/// <summary>
		/// Creates a new instance of the AbortedSASLException class.
		/// </summary>
		public AbortedSASLException(string description) : base(description, SASLExceptionTypeEnum.Aborted)
		{}

		/// <summary>
		/// Creates a new instance of the AbortedSASLException class.
		/// </summary>
		protected AbortedSASLException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		/// <summary>
		/// Creates a new instance of the AbortedSASLException class.
		/// </summary>
		public AbortedSASLException(string description, Packet originalPacket) : base(description, SASLExceptionTypeEnum.Aborted, originalPacket)
		{}

		/// <summary>
		/// Creates a new instance of the AbortedSASLException class.
		/// </summary>
		public AbortedSASLException(string description, Exception innerException) : base(description, SASLExceptionTypeEnum.Aborted, innerException)
		{
			ErrorType = SASLExceptionTypeEnum.Aborted;
		}

		/// <summary>
		/// Creates a new instance of the AbortedSASLException class.
		/// </summary>
		public AbortedSASLException(string description, Packet originalPacket, Exception innerException) : base(description, SASLExceptionTypeEnum.Aborted, originalPacket, innerException)
		{}

		/// <summary>
		/// Creates a new instance of the AbortedSASLException class.
		/// </summary>
		public AbortedSASLException(string description, Packet originalPacket, XmlElement customExceptionInfo) : base(description, SASLExceptionTypeEnum.Aborted, originalPacket, customExceptionInfo)
		{}

		/// <summary>
		/// Creates a new instance of the AbortedSASLException class.
		/// </summary>
		public AbortedSASLException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base(description, SASLExceptionTypeEnum.Aborted, originalPacket, innerException, customExceptionInfo)
		{}
	}
}
