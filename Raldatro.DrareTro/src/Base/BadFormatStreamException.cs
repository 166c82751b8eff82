using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.Message;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Represents a Stream Error related to a malformed XML Stanza
	/// </summary>
	
	[Traceable( TraceLevel.Verbose )]
	
	[Serializable]
	
	public class BadFormatStreamException : StreamException, ISerializable
	{
		/// <summary>
		/// The type of error this exception represents
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.BadFormat;

		/// <summary>
		/// Creates a new BadFormatStreamException Object
		/// </summary>
		public BadFormatStreamException() : base()
		{
			// As in the other stream exceptions, these base constructors take no type, so
			// BadFormat is set here.
			base.ErrorType = StreamExceptionTypeEnum.BadFormat;
		}

		/// <summary>
		/// Creates a new BadFormatStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		public BadFormatStreamException(long socketID) : base (socketID, string.Empty, StreamExceptionTypeEnum.BadFormat)
		{
		}

		/// <summary>
		/// Creates a new BadFormatStreamException Object
		/// </summary>
		/// <param name="description">Description of the exception</param>
		public BadFormatStreamException(string description) : base (description)
		{
			// base(description) does not take an error type.
			base.ErrorType = StreamExceptionTypeEnum.BadFormat;
		}

		/// <summary>
		/// Creates a new BadFormatStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		/// <param name="description">Description of the exception</param>
		public BadFormatStreamException(long socketID, string description) : base (socketID, description, StreamExceptionTypeEnum.BadFormat)
		{
		}

		/// <summary>
		/// Creates a new BadFormatStreamException Object
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Serialization context</param>
		protected BadFormatStreamException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Creates a new BadFormatStreamException Object
		/// </summary>
		/// <param name="description">Description of the exception</param>
		/// <param name="innerException">Inner exception</param>
		public BadFormatStreamException(string description, Exception innerException) : base (description, innerException)
		{
			// base(description, innerException) does not take an error type.
			base.ErrorType = StreamExceptionTypeEnum.BadFormat;
		}

		/// <summary>
		/// Creates a new BadFormatStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		/// <param name="description">Description of the exception</param>
		/// <param name="innerException">Inner exception</param>
		public BadFormatStreamException(long socketID, string description, Exception innerException) : base (socketID, description, StreamExceptionTypeEnum.BadFormat, innerException)
		{
		}

		/// <summary>
		/// Creates a new BadFormatStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		/// <param name="description">Description of the exception</param>
		/// <param name="customExceptionInfo">Custom exception info (cannot be null)</param>
		public BadFormatStreamException(long socketID, string description, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.BadFormat, customExceptionInfo)
		{
		}

		/// <summary>
		/// Creates a new BadFormatStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		/// <param name="description">Description of the exception</param>
		/// <param name="innerException">Inner exception</param>
		/// <param name="customExceptionInfo">CUstom exception info</param>
		public BadFormatStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.BadFormat, innerException, customExceptionInfo)
		{
		}
	}
}
