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
	/// Represents a stream error related to a conflict with an existing resource
	/// </summary>

	[Traceable( TraceLevel.Verbose )]
	
	[Serializable]
	
	public class ConflictStreamException : StreamException, ISerializable
	{
		/// <summary>
		/// The type of error this exception represents
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.Conflict;

		/// <summary>
		/// Creates a new ConflictStreamException Object
		/// </summary>
		public ConflictStreamException() : base()
		{
			// The parameterless and description-only base constructors do not take an error type,
			// so it is set here to Conflict.
			base.ErrorType = StreamExceptionTypeEnum.Conflict;
		}

		/// <summary>
		/// Creates a new ConflictStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		public ConflictStreamException(long socketID) : base (socketID, string.Empty, StreamExceptionTypeEnum.Conflict)
		{
		}

		/// <summary>
		/// Creates a new ConflictStreamException Object
		/// </summary>
		/// <param name="description">Description of the exception</param>
		public ConflictStreamException(string description) : base (description)
		{
			// The error type is set after the base constructor because base(description) does not
			// take one.
			base.ErrorType = StreamExceptionTypeEnum.Conflict;
		}

		/// <summary>
		/// Creates a new ConflictStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		/// <param name="description">Description of the exception</param>
		public ConflictStreamException(long socketID, string description) : base (socketID, description, StreamExceptionTypeEnum.Conflict)
		{
		}

		/// <summary>
		/// Creates a new ConflictStreamException Object
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Serialization context</param>
		protected ConflictStreamException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Creates a new ConflictStreamException Object
		/// </summary>
		/// <param name="description">Description of the exception</param>
		/// <param name="innerException">Inner exception</param>
		public ConflictStreamException(string description, Exception innerException) : base (description, innerException)
		{
			// Same as above: base(description, innerException) does not take a type, so Conflict
			// is set here.
			base.ErrorType = StreamExceptionTypeEnum.Conflict;
		}

		/// <summary>
		/// Creates a new ConflictStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		/// <param name="description">Description of the exception</param>
		/// <param name="innerException">Inner exception</param>
		public ConflictStreamException(long socketID, string description, Exception innerException) : base (socketID, description, StreamExceptionTypeEnum.Conflict, innerException)
		{
		}

		/// <summary>
		/// Creates a new ConflictStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		/// <param name="description">Description of the exception</param>
		/// <param name="customExceptionInfo">Custom exception info (cannot be null)</param>
		public ConflictStreamException(long socketID, string description, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.Conflict, customExceptionInfo)
		{
		}

		/// <summary>
		/// Creates a new ConflictStreamException Object
		/// </summary>
		/// <param name="socketID">Socket ID</param>
		/// <param name="description">Description of the exception</param>
		/// <param name="innerException">Inner exception</param>
		/// <param name="customExceptionInfo">CUstom exception info</param>
		public ConflictStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.Conflict, innerException, customExceptionInfo)
		{
		}
	}
}
