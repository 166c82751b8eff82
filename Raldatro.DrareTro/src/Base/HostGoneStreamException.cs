using System;
using System.Xml;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	#region HostGoneStreamException
	/// <summary>
	/// The exception that is raised when the stream layer has encountered an error while trying to establish or communicate over the stream
	/// </summary>

	#endregion
	[Serializable, Traceable(TraceLevel.Api)]
	public class HostGoneStreamException : StreamException, System.Runtime.Serialization.ISerializable 
	{
		#region Constants
		/// <summary>
		/// The stream exception type of this exception
		/// </summary>
		public const StreamExceptionTypeEnum	ERROR_TYPE			= StreamExceptionTypeEnum.HostGone;
		#endregion

		#region Constructors
		#region Construct
		/// <summary>
		/// Initializes a new instance of the HostGoneStreamException class
		/// </summary>
		#endregion
		public HostGoneStreamException() : base()
		{
			// Constructors that do not take a type argument set HostGone afterwards; the others
			// pass it to the base constructor, so every instance carries HostGone.
			this.ErrorType = StreamExceptionTypeEnum.HostGone;
		}

		#region Construct
		/// <summary>
		/// Initializes a new instance of the HostGoneStreamException class for the supplied socket
		/// </summary>
		/// <param name="socketID">The id of the socket</param>
		#endregion 
		public HostGoneStreamException(long socketID) : base (socketID, String.Empty, StreamExceptionTypeEnum.HostGone)
		{
		}

		#region Construct
		/// <summary>
		/// Initializes a new instance of the HostGoneStreamException class with the supplied description
		/// </summary>
		/// <param name="description">The description of this exception</param>
		#endregion 
		public HostGoneStreamException(string description) :base (description)
		{
			// The type is set after the base constructor, which takes only a description.
			this.ErrorType = StreamExceptionTypeEnum.HostGone;
		}

		#region Construct
		/// <summary>
		/// Initializes a new instance of the HostGoneStreamException class with the supplied socket and description
		/// </summary>
		/// <param name="socketID">The id of the socket</param>
		/// <param name="description">The description of this exception</param>
		#endregion 
		public HostGoneStreamException(long socketID, string description) : base(socketID, description, StreamExceptionTypeEnum.HostGone)
		{			
		}
		/// <summary>
		/// Initializes a new instance of the HostGoneStreamException class from serialized data
		/// </summary>
		/// <param name="info">The information objects propagated from the original exception to this version</param>
		/// <param name="context">The StreamingContext object that houses this response</param> 
		protected HostGoneStreamException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context):base(info, context)
		{

		}

		#region Construct
		/// <summary>
		/// Initializes a new instance of the HostGoneStreamException class with the supplied description and inner exception
		/// </summary>
		/// <param name="description">The description of this exception</param>
		/// <param name="innerException">The inner exception to this exception</param> 
		#endregion 
		public HostGoneStreamException(string description, System.Exception innerException):base(description, innerException)
		{
			// The type is set here for the same reason, since the base takes only a description
			// and inner exception.
			this.ErrorType = StreamExceptionTypeEnum.HostGone;
		}

		#region Construct
		/// <summary>
		/// Initializes a new instance of the HostGoneStreamException class with the supplied description and inner exception
		/// </summary>
		/// <param name="socketID">The id of the socket</param>
		/// <param name="description">The description of this exception</param>
		/// <param name="innerException">The inner exception to this exception</param> 
		#endregion 
		public HostGoneStreamException(long socketID, string description, System.Exception innerException) : base(socketID, description, StreamExceptionTypeEnum.HostGone, innerException)
		{			
		}

		#region Construct
		/// <summary>
		/// Initializes a new instance of the HostGoneStreamException class with the supplied description and custom exception information
		/// </summary>
		/// <param name="socketID">The id of the socket</param>
		/// <param name="description">The description of this exception</param>
		/// <param name="customExceptionInfo">Custom information about this exception</param> 
		#endregion 
		public HostGoneStreamException(long socketID, string description, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.HostGone, customExceptionInfo)
		{			
		}

		#region Construct
		/// <summary>
		/// Initializes a new instance of the HostGoneStreamException class with the supplied description, inner exception and custom exception information
		/// </summary>
		/// <param name="socketID">The id of the socket</param>
		/// <param name="description">The description of this exception</param>
		/// <param name="innerException">The inner exception to this exception</param> 
		/// <param name="customExceptionInfo">Custom information about this exception</param> 
		#endregion 
		public HostGoneStreamException(long socketID, string description, System.Exception innerException, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.HostGone, innerException, customExceptionInfo)
		{			
		}
		#endregion
	}
}
