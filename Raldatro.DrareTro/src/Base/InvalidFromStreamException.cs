using System;
using System.Xml;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// This exception represents a invalid-from error as defined in RFC3920.
	/// </summary>
	/// <remarks>
	/// It is thrown when the sending entity has provided (i.e., during SASL negotiation) 
	/// or inferred (i.e., on non-SASL connections) a JabberID in the ‘from’ attribute that 
	/// does not match an authorized JabberID.
	/// </remarks>
	[Serializable]
	[Traceable(TraceLevel.Normal)] 
	public class InvalidFromStreamException: StreamException, ISerializable
	{
		/// <summary>
		/// Lets callers read the error kind without creating an instance.
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.InvalidFrom;

		public InvalidFromStreamException() : base()
		{
			// Base constructors without a socket ID take no error type, so it is set here
			// afterwards.
			ErrorType = StreamExceptionTypeEnum.InvalidFrom;
		}

		/// <summary>
		/// Constructors with a socket ID pass the type straight to the base.
		/// </summary>
		public InvalidFromStreamException(long socketID) : base (socketID, string.Empty, StreamExceptionTypeEnum.InvalidFrom)
		{ 
		}

		public InvalidFromStreamException(string description) : base(description)
		{
			ErrorType = StreamExceptionTypeEnum.InvalidFrom;
		} // InvalidFromStreamException()

		public InvalidFromStreamException(long socketID, string description) : base(socketID, description, StreamExceptionTypeEnum.InvalidFrom)
		{
		}

		//This function deserializes an InvalidFromStreamException.  
		protected InvalidFromStreamException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public InvalidFromStreamException(string description, Exception innerException) : base(description, innerException)
		{
			ErrorType = StreamExceptionTypeEnum.InvalidFrom;
		} // InvalidFromStreamException()

		public InvalidFromStreamException(long socketID, string description, Exception innerException) : base(socketID, description, StreamExceptionTypeEnum.InvalidFrom, innerException)
		{
		}


		public InvalidFromStreamException(long socketID, string description, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.InvalidFrom, customExceptionInfo)
		{
		}

		public InvalidFromStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.InvalidFrom, innerException, customExceptionInfo)
		{
		}

		
	}
}
