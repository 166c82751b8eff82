using System;
using System.Xml;
namespace Raldatro.DrareTro.Base
{
  /// <summary>
  /// The entity has sent a first-level child of the stream that is not supported by the server. 
  /// </summary>
  /// <remarks>
  /// Defined in rfc 3920 Section 4.7.1
  /// </remarks>
  [Serializable, Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Entry)]
  public class UnsupportedStanzaTypeStreamException : StreamException 
  {
    #region Constants
    /// <summary>
    /// Gets the wrapped exception type
    /// </summary>
    public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.UnsupportedStanzaType;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes an instance of the <c>UnsupportedStanzaTypeStreamException</c> class with default values
    /// </summary>
    public UnsupportedStanzaTypeStreamException() 
    {
      // The parameterless base constructor sets no error type, so it is assigned here to match
      // ERROR_TYPE.
      this.ErrorType = StreamExceptionTypeEnum.UnsupportedStanzaType;
    }

		/// <summary>
		/// Initializes an instance of the <c>UnsupportedStanzaTypeStreamException</c> class with the originating socket ID
		/// </summary>
		/// <param name="socketID">The originating socket ID</param>
		public UnsupportedStanzaTypeStreamException(long socketID) : base(socketID, String.Empty, Base.StreamExceptionTypeEnum.UnsupportedStanzaType)
		{
		}

    /// <summary>
    /// Initializes an instance of the <c>UnsupportedStanzaTypeStreamException</c> class with the exception description
    /// </summary>
    /// <param name="description">The exception description</param>
    public UnsupportedStanzaTypeStreamException(string description) : base(description) 
    {
      // The description-only base constructor takes no error type, so it is set afterwards.
      this.ErrorType = StreamExceptionTypeEnum.UnsupportedStanzaType;
    }

		/// <summary>
		/// Initializes an instance of the <c>UnsupportedStanzaTypeStreamException</c> class with the originating socket ID and description
		/// </summary>
		/// <param name="socketID">The originating socket ID</param>
		/// <param name="description">A description</param>
		public UnsupportedStanzaTypeStreamException(long socketID, string description) : base(socketID, description, Base.StreamExceptionTypeEnum.UnsupportedStanzaType)
		{
		}

    /// <summary>
    /// Initializes an instance of the <c>UnsupportedStanzaTypeStreamException</c> class with the serialized exception data
    /// </summary>
    /// <param name="info">The serialized exception data</param>  
    /// <param name="context">The context information</param>
    protected UnsupportedStanzaTypeStreamException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) 
    {
    }

    /// <summary>
    /// Initializes an instance of the <c>UnsupportedStanzaTypeStreamException</c> class with the description and inner exception
    /// </summary>
    /// <param name="description">The exception description</param>
    /// <param name="innerException">The exception that caused this exception</param>
    public UnsupportedStanzaTypeStreamException(string description, Exception innerException) : base(description, innerException) 
    {
      // The base constructor taking a description and inner exception takes no error type, so it
      // is set afterwards.
      this.ErrorType = StreamExceptionTypeEnum.UnsupportedStanzaType;
    }

		/// <summary>
		/// Initializes an instance of the <c>UnsupportedStanzaTypeStreamException</c> class with the originating socket ID, description, and inner exception
		/// </summary>
		/// <param name="socketID">The originating socket ID</param>
		/// <param name="description">A description</param>
		/// <param name="innerException">The exception that caused this exception</param>
		public UnsupportedStanzaTypeStreamException(long socketID, string description, Exception innerException) : base(socketID, description, Base.StreamExceptionTypeEnum.UnsupportedStanzaType, innerException)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>UnsupportedStanzaTypeStreamException</c> class with the originating socket ID, description, and custom exception information
		/// </summary>
		/// <param name="socketID">The originating socket ID</param>
		/// <param name="description">A description</param>
		/// <param name="customExceptionInfo">The xml object describing the exception</param>
		public UnsupportedStanzaTypeStreamException(long socketID, string description, XmlElement customExceptionInfo) : base(socketID, description, Base.StreamExceptionTypeEnum.UnsupportedStanzaType, customExceptionInfo)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>UnsupportedStanzaTypeStreamException</c> class with the originating socket ID, description, inner exception, and custom exception information
		/// </summary>
		/// <param name="socketID">The originating socket ID</param>
		/// <param name="description">A description</param>
		/// <param name="innerException">The exception that caused this exception</param>
		/// <param name="customExceptionInfo">The xml object describing the exception</param>
		public UnsupportedStanzaTypeStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) : base(socketID, description, Base.StreamExceptionTypeEnum.UnsupportedStanzaType, innerException, customExceptionInfo)
		{
		}
		#endregion
  }
}
