namespace Raldatro.DrareTro.Base
{
	using System;
	using Raldatro.Trace;

	/// <summary>
	/// The internal-server-error stream error condition is for cases in which
	/// the server has experienced an internal error that prevents it from
	/// servicing the stream.
	/// </summary>
	[Serializable, Traceable(TraceLevel.Off)]
	public class InternalServerErrorStreamException : StreamException
	{
		// Constants
		public const StreamExceptionTypeEnum	ERROR_TYPE = StreamExceptionTypeEnum.InternalServerError;

		/// <summary>
		/// Constructor
		/// </summary>
		public InternalServerErrorStreamException () : base()
		{
			this.ErrorType = StreamExceptionTypeEnum.InternalServerError;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="socketID">Socket ID from where the request came from.</param>
		public InternalServerErrorStreamException ( long socketID ) : base ( socketID, string.Empty, StreamExceptionTypeEnum.InternalServerError )
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of exception.</param>
		public InternalServerErrorStreamException (string description) : base(description)
		{
			this.ErrorType = StreamExceptionTypeEnum.InternalServerError;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of exception.</param>
		/// <param name="socketID">Socket ID from where the request came from.</param>
		public InternalServerErrorStreamException ( long socketID, string description ) : base(socketID, description, StreamExceptionTypeEnum.InternalServerError)
		{
		}

		/// <summary>
		/// Constructor used for Serialization
		/// </summary>
		/// <param name="info">The SerializationInfo for this object.</param>
		/// <param name="context">The StreamingContext for this object.</param>
		protected InternalServerErrorStreamException ( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="innerException">Inner Exception</param>
		public InternalServerErrorStreamException(string description, Exception innerException) : base(description, innerException)
		{
			this.ErrorType = StreamExceptionTypeEnum.InternalServerError;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="innerException">Inner Exception</param>
		/// <param name="socketID">Socket ID from where the request came from.</param>
		public InternalServerErrorStreamException ( long socketID, string description, Exception innerException ) : base(socketID, description, StreamExceptionTypeEnum.InternalServerError, innerException)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="socketID">socket Number</param>
		/// <param name="customExceptionInfo">The custom exception info.</param>
		public InternalServerErrorStreamException ( long socketID, string description, System.Xml.XmlElement customExceptionInfo ) : base(socketID, description, StreamExceptionTypeEnum.InternalServerError, customExceptionInfo)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="innerException">Inner Exception</param>
		/// <param name="socketID">socket Number</param>
		/// <param name="customExceptionInfo">The custom exception info.</param>
		public InternalServerErrorStreamException ( long socketID, string description, Exception innerException, System.Xml.XmlElement customExceptionInfo ) : base(socketID, description, StreamExceptionTypeEnum.InternalServerError, innerException, customExceptionInfo)
		{
		}
	} // InternalServerErrorStreamException
} // Raldatro.DrareTro.Base
