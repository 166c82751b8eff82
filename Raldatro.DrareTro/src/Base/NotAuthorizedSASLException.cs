namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Xml;
	using System.Runtime.Serialization;

	using Raldatro.Trace;

	/// <summary>
	/// The authentication procedure could not proceed because the server did not receive explicit authorization information
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Medium)]
	public class NotAuthorizedSASLException : SASLException, ISerializable
	{
		/// <summary>
		/// Type of error.
		/// </summary>
		public const SASLExceptionTypeEnum ERROR_TYPE = SASLExceptionTypeEnum.NotAuthorized;

		/// <overload>Constructors for the NotAuthorizedSASLException class</overload>
		/// <summary>
		/// Creates a new instance of the NotAuthorizedSASLException class.
		/// </summary>
		public NotAuthorizedSASLException()
		{
			// The parameterless base constructor carries no error type, so it is assigned here to
			// match ERROR_TYPE.
			ErrorType = SASLExceptionTypeEnum.NotAuthorized;
		}

		/// <summary>
		/// Creates a new instance of the NotAuthorizedSASLException class.
		/// </summary>
		public NotAuthorizedSASLException(string description) : base(description, SASLExceptionTypeEnum.NotAuthorized)
		{}

		/// <summary>
		/// Creates a new instance of the NotAuthorizedSASLException class.
		/// </summary>
		protected NotAuthorizedSASLException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		/// <summary>
		/// Creates a new instance of the NotAuthorizedSASLException class.
		/// </summary>
		public NotAuthorizedSASLException(string description, Packet originalPacket) : base(description, SASLExceptionTypeEnum.NotAuthorized, originalPacket)
		{}

		/// <summary>
		/// Creates a new instance of the NotAuthorizedSASLException class.
		/// </summary>
		public NotAuthorizedSASLException(string description, Exception innerException) : base(description, SASLExceptionTypeEnum.NotAuthorized, innerException)
		{
			// The type is already passed to the base; assigning it again keeps this overload in
			// line with the parameterless one.
			ErrorType = SASLExceptionTypeEnum.NotAuthorized;
		}

		/// <summary>
		/// Creates a new instance of the NotAuthorizedSASLException class.
		/// </summary>
		public NotAuthorizedSASLException(string description, Packet originalPacket, Exception innerException) : base(description, SASLExceptionTypeEnum.NotAuthorized, originalPacket, innerException)
		{}

		/// <summary>
		/// Creates a new instance of the NotAuthorizedSASLException class.
		/// </summary>
		public NotAuthorizedSASLException(string description, Packet originalPacket, XmlElement customExceptionInfo) : base(description, SASLExceptionTypeEnum.NotAuthorized, originalPacket, customExceptionInfo)
		{}

		/// <summary>
		/// Creates a new instance of the NotAuthorizedSASLException class.
		/// </summary>
		public NotAuthorizedSASLException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base(description, SASLExceptionTypeEnum.NotAuthorized, originalPacket, innerException, customExceptionInfo)
		{}
	}
}
