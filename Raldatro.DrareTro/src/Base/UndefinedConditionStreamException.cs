namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Runtime.Serialization;
	using System.Xml;
	using Raldatro.Trace;
	
	/// <summary>
	///		Exception to be thrown when the error is not covered by the defined 
	///		conditions
	/// </summary>
	[Serializable()]
	[Traceable (TraceLevel.Debug)]
	public class UndefinedConditionStreamException : StreamException, ISerializable
	{
		/// <summary>
		///		The Stream exception type this exception represents.
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = 
			StreamExceptionTypeEnum.UndefinedCondition;

		#region Public Constructors

		/// <summary>
		///		Constructs an exception from an Exception 
		///		describing the error condition.
		/// </summary>
		public UndefinedConditionStreamException() : base()
		{
			// The string-only base constructors take no error type, so it is set after they run.
			ErrorType = StreamExceptionTypeEnum.UndefinedCondition;
		}

		/// <summary>
		///		Constructs an exception from an Exception 
		///		describing the error condition.
		/// </summary>
		/// <param name="socketID">
		///		The ID of the socket that was effected.
		/// </param>
		public UndefinedConditionStreamException(long socketID) :
			base (socketID, String.Empty, StreamExceptionTypeEnum.UndefinedCondition)
		{
		}

		/// <summary>
		///		Constructs an exception with a description 
		///		describing the error condition.
		/// </summary>
		/// <param name="description">
		///		Describes the type and cause of the error.
		///	</param>
		public UndefinedConditionStreamException(string description) : 
			base(description)
		{
			// Same as above: this base overload has no type parameter, so the type is set here.
			ErrorType = StreamExceptionTypeEnum.UndefinedCondition;
		}

		/// <summary>
		///		Constructs an exception with a description 
		///		describing the error condition.
		/// </summary>
		/// <param name="socketID">
		///		The ID of the socket that was effected.
		/// </param>
		/// <param name="description">
		///		Describes the type and cause of the error.
		///	</param>
		public UndefinedConditionStreamException(long socketID, string description) :
			base (socketID, description, StreamExceptionTypeEnum.UndefinedCondition)
		{
		}

		/// <summary>
		///		Deserialization Constructor.
		/// </summary>
		protected UndefinedConditionStreamException(SerializationInfo info, StreamingContext context) : base(info, context) {}

		/// <summary>
		///		Constructs an exception with a message describing the
		///		error condition and has a base exception.
		/// </summary>
		/// <param name="description">
		///		Describes the type and cause of the error.
		/// </param>
		/// <param name="innerException">The exception that is the inner exception.</param>
		public UndefinedConditionStreamException(string description, 
			System.Exception innerException) : 
			base(description, innerException)
		{ 
			// This base overload takes no type either, so the type is set here.
			ErrorType = StreamExceptionTypeEnum.UndefinedCondition;
		}

		/// <summary>
		///		Constructs an exception with a description and 
		///		inner listing describing the error condition.
		/// </summary>
		/// <param name="socketID">
		///		The ID of the socket that was effected.
		/// </param>
		/// <param name="description">
		///		Describes the type and cause of the error.
		///	</param>
		/// <param name="innerException">
		///		The inner exception providing more details
		///		about the cause of the error.
		/// </param>
		public UndefinedConditionStreamException(long socketID, string description,
			System.Exception innerException) : 
			base(socketID, description, StreamExceptionTypeEnum.UndefinedCondition, 
			innerException ) { }

		/// <summary>
		///		Constructs an exception with a description and 
		///		inner listing describing the error condition.
		/// </summary>
		/// <param name="socketID">
		///		The ID of the socket that was effected.
		/// </param>
		/// <param name="description">
		///		Describes the type and cause of the error.
		///	</param>
		/// <param name="customExceptionInfo">
		///		Extended information that describes
		///		the xml stream.
		///	</param>
		public UndefinedConditionStreamException(long socketID, string description,
				XmlElement customExceptionInfo) : 
			base(socketID, description, StreamExceptionTypeEnum.UndefinedCondition, 
				customExceptionInfo) {}

		/// <summary>
		///		Constructs an exception with a description and 
		///		inner listing describing the error condition.
		/// </summary>
		/// <param name="socketID">
		///		The ID of the socket that was effected.
		/// </param>
		/// <param name="description">
		///		Describes the type and cause of the error.
		///	</param>
		/// <param name="innerException">
		///		The inner exception providing more details
		///		about the cause of the error.
		/// </param>
		/// <param name="customExceptionInfo">
		///		Extended information that describes
		///		the xml stream.
		///	</param>
		public UndefinedConditionStreamException(long socketID, string description,
			System.Exception innerException, XmlElement customExceptionInfo) : 
			base(socketID, description, StreamExceptionTypeEnum.UndefinedCondition,
			innerException, customExceptionInfo) {}

		#endregion
	}
}
