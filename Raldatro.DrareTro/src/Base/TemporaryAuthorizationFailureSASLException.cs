namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Xml;
	using Raldatro.Trace;

	/// <summary>
	/// The temporaryAuthenticationFailure error condition is specific to SASL 
	/// authentication.
	/// From RFC 3920, SASL Errors Section:
	/// temporaryAuthenticationFailure -- The receiving entity acknowledges
	/// an &lt;auth/&gt; element sent by the initiating entity; however, the
	/// authentication could not complete because of a temporary error
	/// condition within the receiving entity.  The sending entity SHOULD
	/// try again after a suitable interval.
	/// </summary>
	[Serializable, Traceable(TraceLevel.Off)]
	public class TemporaryAuthorizationFailureSASLException : SASLException
	{
		/// <summary>
		/// Lets callers compare an error type against this class without constructing an instance.
		/// </summary>
		public const SASLExceptionTypeEnum	ERROR_TYPE = SASLExceptionTypeEnum.TemporaryAuthenticationFailure;

		/// <summary>
		/// Constructor
		/// </summary>
		public TemporaryAuthorizationFailureSASLException () : base ()
		{
			// The parameterless base constructor takes no type, so the error type has to be
			// assigned here or it would keep the base default.
			this.ErrorType = SASLExceptionTypeEnum.TemporaryAuthenticationFailure;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public TemporaryAuthorizationFailureSASLException ( string description ) : base ( description, SASLExceptionTypeEnum.TemporaryAuthenticationFailure )
		{
		}

		/// <summary>
		/// Constructor used for Serialization
		/// </summary>
		/// <param name="info">The SerializationInfo for this object.</param>
		/// <param name="context">The StreamingContext for this object.</param>
		protected TemporaryAuthorizationFailureSASLException ( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base ( info, context )
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="originalPacket">Associated packet that caused this exception.</param>
		public TemporaryAuthorizationFailureSASLException ( string description, Packet originalPacket ) : base ( description, SASLExceptionTypeEnum.TemporaryAuthenticationFailure, originalPacket )
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public TemporaryAuthorizationFailureSASLException ( string description, Exception innerException ) : base ( description, SASLExceptionTypeEnum.TemporaryAuthenticationFailure, innerException )
		{
			// The type is already passed to the base constructor; this assignment repeats it and
			// leaves the value unchanged.
			this.ErrorType = SASLExceptionTypeEnum.TemporaryAuthenticationFailure;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="originalPacket">Associated packet that caused this exception.</param>
		/// <param name="innerException">Inner exception.</param>
		public TemporaryAuthorizationFailureSASLException ( string description, Packet originalPacket, Exception innerException ) : base ( description, SASLExceptionTypeEnum.TemporaryAuthenticationFailure, originalPacket, innerException )
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="originalPacket">Associated packet that caused this exception.</param>
		/// <param name="customExceptionInfo">The custom exception info.</param>
		public TemporaryAuthorizationFailureSASLException ( string description, Packet originalPacket, XmlElement customExceptionInfo ) : base ( description, SASLExceptionTypeEnum.TemporaryAuthenticationFailure, originalPacket, customExceptionInfo )
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="originalPacket">Associated packet that caused this exception.</param>
		/// <param name="innerException">Inner Exception</param>
		/// <param name="customExceptionInfo">The custom exception info.</param>
		public TemporaryAuthorizationFailureSASLException ( string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo ) : base ( description, SASLExceptionTypeEnum.TemporaryAuthenticationFailure, originalPacket, innerException, customExceptionInfo )
		{
		}
	} // TemporaryAuthorizationFailureSASLException
} // Raldatro.DrareTro.Base
