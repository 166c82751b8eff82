/*
 * Stream exception for an invalid stream id. Constructors that take a socket ID pass InvalidID to
 * the base constructor; those without one call a base overload that takes no type and then set
 * ErrorType themselves. The serialization constructor only forwards to the base, so its ErrorType
 * is whatever the base restores.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Exception for an invalid id stream error.
	/// </summary>
	[Serializable()]
	[TraceableAttribute(TraceLevel.Error)]
	public class InvalidIDStreamException : StreamException, ISerializable
	{
		/// <summary>
		/// Lets callers compare against the error type without holding an instance.
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.InvalidID;
	
		#region ctor
		//public ctor
		public InvalidIDStreamException() : base() 
		{
			// Set after the base call because this base overload takes no error type.
			this.ErrorType = StreamExceptionTypeEnum.InvalidID;
		} 
				
		/// <summary>
		/// The description passed to the base is string.Empty, not null.
		/// </summary>
		public InvalidIDStreamException(long socketID) : base(socketID, string.Empty, StreamExceptionTypeEnum.InvalidID) { }
		//public ctor		
		public InvalidIDStreamException(string description) : base(description) 
		{
			// As above, the description-only base overload takes no type, so it is assigned here.
			this.ErrorType = StreamExceptionTypeEnum.InvalidID;
		} 
		
		//public ctor
		public InvalidIDStreamException(long socketID, string description) : base(socketID, description, StreamExceptionTypeEnum.InvalidID) { }

		//This is required for runtime serialization
		protected InvalidIDStreamException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		//public ctor
		public InvalidIDStreamException(string description, Exception innerException) : base(description, innerException) 
		{
			// Same pattern: the error type is assigned after the inner exception is recorded.
			this.ErrorType = StreamExceptionTypeEnum.InvalidID;
		}
		
		//public ctor
		public InvalidIDStreamException(long socketID, string description, Exception innerException) : base(socketID, description,  StreamExceptionTypeEnum.InvalidID, innerException) { }

		//public ctor
		public InvalidIDStreamException(long socketID, string description, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.InvalidID, customExceptionInfo) { }

		//Constructor with additional XmlElement
		public InvalidIDStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) : base(socketID, description, StreamExceptionTypeEnum.InvalidID, innerException, customExceptionInfo) { }
		#endregion
	}
}
