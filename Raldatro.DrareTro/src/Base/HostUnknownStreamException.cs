using System;
using System.Runtime.Serialization;
using System.Xml;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for HostUnknownStreamException.
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Errors)]
	public class HostUnknownStreamException : StreamException, ISerializable
	{
		/// <summary>
		/// The stream error type raised by this exception.
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.HostUnknown;

		#region Constructors
		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		public HostUnknownStreamException() 
		{
			// Constructors without a socket ID set the error type after the base call. Those with
			// a socket ID pass HostUnknown to the base constructor instead. Either way, every
			// constructor except the serialization one ends with the HostUnknown type, matching
			// ERROR_TYPE.
			this.ErrorType = StreamExceptionTypeEnum.HostUnknown;
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="socketID">Description.</param>
		public HostUnknownStreamException(Int64 socketID) : base(socketID, String.Empty, StreamExceptionTypeEnum.HostUnknown)
		{
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="description">Description.</param>
		public HostUnknownStreamException( String description ) : base( description )
		{
			// The description-only base constructor takes no error type, so the type is set here.
			this.ErrorType = StreamExceptionTypeEnum.HostUnknown;
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="socketID">Description.</param>
		/// <param name="description">Description.</param>
		public HostUnknownStreamException(Int64 socketID, String description) : base(socketID, description, StreamExceptionTypeEnum.HostUnknown)
		{
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="info">Description.</param>
		/// <param name="context">Description.</param>
        protected HostUnknownStreamException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="description">Description.</param>
		/// <param name="innerException">The inner error that initially caused this.</param>
		public HostUnknownStreamException( string description, Exception innerException ) 
			: base( description, innerException )
		{
			// The type is set here as well. The serialization constructor sets no type itself and
			// leaves it to base deserialization.
			this.ErrorType = StreamExceptionTypeEnum.HostUnknown;
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="socketID">Description.</param>
		/// <param name="description">Description.</param>
		/// <param name="innerException">The inner error that initially caused this.</param>
		public HostUnknownStreamException(Int64 socketID, string description, Exception innerException) 
			: base(socketID, description, StreamExceptionTypeEnum.HostUnknown, innerException)
		{
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="socketID">Description.</param>
		/// <param name="description">Description.</param>
		/// <param name="customExceptionInfo">Any contextural information to be attached with this exception.</param>		
		public HostUnknownStreamException(Int64 socketID, string description, XmlElement customExceptionInfo) 
			: base(socketID, description, StreamExceptionTypeEnum.HostUnknown, customExceptionInfo)
		{
		}

		/// <summary>
		/// Constructs the error and sets the correct message.
		/// </summary>
		/// <param name="socketID">Description.</param>
		/// <param name="description">Description.</param>
		/// <param name="innerException">The inner error that initially caused this.</param>
		/// <param name="customExceptionInfo">Any contextural information to be attached with this exception.</param>
		public HostUnknownStreamException(Int64 socketID, string description, Exception innerException, XmlElement customExceptionInfo) 
			: base(socketID, description, StreamExceptionTypeEnum.HostUnknown, innerException, customExceptionInfo)
		{
		}
		#endregion
	}
}
