using System;
using System.Runtime.Serialization;
using System.Xml;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Autopublished reason for a stream shutoff
	/// </summary>
    [Serializable]
    [Raldatro.Trace.TraceableAttribute(Raldatro.Trace.TraceLevel.Debug)]
	public class SystemShutdownStreamException : StreamException
	{
		/// <summary>
		/// Matches the type passed to the base by every constructor that takes a socket ID.
		/// </summary>
		public const StreamExceptionTypeEnum ERROR_TYPE = 
			StreamExceptionTypeEnum.SystemShutdown;
		
		// Create a system shutdown exception with an empty description.
		public SystemShutdownStreamException() : 
			base()
		{ 
			// The parameterless base constructor takes no error type, so it is set afterwards
			// here.
			ErrorType = StreamExceptionTypeEnum.SystemShutdown; 
		}

		/// <summary>
		/// Takes an empty description; the type goes straight to the base instead of being set
		/// afterwards.
		/// </summary>
		public SystemShutdownStreamException( long socketID) :		
			base( socketID, string.Empty, StreamExceptionTypeEnum.SystemShutdown)
		{
		}
		 
		public SystemShutdownStreamException( string description) : 
			base( description)
		{ 
			// The base takes only a description here, so the type must be assigned after it runs.
			ErrorType = StreamExceptionTypeEnum.SystemShutdown; 
		}

		public SystemShutdownStreamException( long socketID, string description) :		
			base( socketID, description, StreamExceptionTypeEnum.SystemShutdown)
		{
		}

		/// <summary>
		/// Deserialization constructor
		/// </summary>
		/// <param name="info">Stream we read serialized data from</param>
		/// <param name="context">
		/// Scope of the deserialization. Used for security and remoting configuration
		/// </param>
		protected SystemShutdownStreamException( SerializationInfo info, 
			StreamingContext context) :
				base( info, context)
		{
		}

		/// <summary>
		/// Conversion constructor
		/// </summary>
		/// <param name="description">Error description</param>
		/// <param name="innerException">Inner exception</param>
		public SystemShutdownStreamException( string description, 
			Exception innerException) : 
				base( description, innerException)
		{ 
			// Same as the other description-only constructors: the base does not receive the type,
			// so it is set here.
			ErrorType = StreamExceptionTypeEnum.SystemShutdown; 
		}

		// Wrap an existing exception with a new description.
		public SystemShutdownStreamException( long socketID, string description, 
			Exception innerException) :		
				base( socketID, description, StreamExceptionTypeEnum.SystemShutdown, 
				innerException)
		{
		}

		/// <summary>
		/// Carries extra XML detail for the error alongside the fixed system shutdown type.
		/// </summary>
		public SystemShutdownStreamException( long socketID, string description,
		                                     XmlElement customExceptionInfo) : base(
			socketID, description, StreamExceptionTypeEnum.SystemShutdown, customExceptionInfo)
		{
		}

		// Wrap an existing exception with a new description.
		public SystemShutdownStreamException( long socketID, string description, 
			Exception innerException, XmlElement customExceptionInfo) :		
				base( socketID, description, StreamExceptionTypeEnum.SystemShutdown, 
				innerException, customExceptionInfo)
		{
		}

	}
}
