using System;
using System.Xml;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Raldatro.Trace;


namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// An invalid namespace was detected in a received XML element.
	/// </summary>
  /// <remarks>
  /// This exception is thrown when when its contained within the namespace 'http://etherx.jabber.org/streams'.
  /// </remarks>
  [Serializable()]
  [Traceable(TraceLevel.Verbose)]
  public class InvalidNamespaceStreamException : StreamException, ISerializable
  {
    #region Constants

	/// <summary>
	/// The error type for this exception.
	/// </summary>
    public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.InvalidNamespace;

    #endregion

    #region Constructors

	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
    public InvalidNamespaceStreamException()
    {
      // The base constructors used without a socket ID take no error type, so ErrorType is set in
      // the body. Every constructor must end with InvalidNamespace, matching ERROR_TYPE; those
      // taking a socket ID pass the type to base instead.
      this.ErrorType = StreamExceptionTypeEnum.InvalidNamespace;
    }

	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	/// <param name="socketID">The id of the socket.</param>
    public InvalidNamespaceStreamException(Int64 socketID)
      : base (socketID, string.Empty, StreamExceptionTypeEnum.InvalidNamespace)
    {
    }

	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	/// <param name="description">The human readable text.</param>
    public InvalidNamespaceStreamException(string description)
      : base (description)
    {
      // As in the default constructor, the type is set after base(description).
      this.ErrorType = StreamExceptionTypeEnum.InvalidNamespace;
    }
        
	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	/// <param name="socketID">The id of the socket.</param>
	/// <param name="description">The human readable text.</param>
    public InvalidNamespaceStreamException(Int64 socketID, string description)
      : base (socketID, description, StreamExceptionTypeEnum.InvalidNamespace)
    {
    }
 
	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	/// <param name="info">The information needed to serialize data into this class from a stream.</param>
	/// <param name="context">Contains contextual information about the source or destination.</param>
    protected InvalidNamespaceStreamException(
      SerializationInfo info,
      StreamingContext context)
      : base (info, context)
    {
    }

	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	/// <param name="description">The human readable text.</param>
	/// <param name="innerException">The inner exception.</param>
    public InvalidNamespaceStreamException(string description, Exception innerException)
      : base (description, innerException)
    {
      // As above: the inner exception is kept by base, and the type is set afterwards.
      this.ErrorType = StreamExceptionTypeEnum.InvalidNamespace;
    }
    
	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	/// <param name="socketID">The id of the socket.</param>
	/// <param name="description">The human readable text.</param>
	/// <param name="innerException">The inner exception.</param>
    public InvalidNamespaceStreamException(Int64 socketID, string description, Exception innerException)
      : base (socketID, description, StreamExceptionTypeEnum.InvalidNamespace, innerException)
    {
    }

	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	/// <param name="socketID">The id of the socket.</param>
	/// <param name="description">The human readable text.</param>
	/// <param name="customExceptionInfo">Custom XML information describing the exception.</param>
    public InvalidNamespaceStreamException(Int64 socketID, string description, XmlElement customExceptionInfo)
      : base (socketID, description, StreamExceptionTypeEnum.InvalidNamespace, customExceptionInfo)
    {
    }

	/// <summary>
	/// Initializes a new instance of this class.
	/// </summary>
	/// <param name="socketID">The id of the socket.</param>
	/// <param name="description">The human readable text.</param>
	/// <param name="innerException">The inner exception.</param>
	/// <param name="customExceptionInfo">Custom XML information describing the exception.</param>
    public InvalidNamespaceStreamException(Int64 socketID, string description, Exception innerException, XmlElement customExceptionInfo)
      : base (socketID, description, StreamExceptionTypeEnum.InvalidNamespace, innerException, customExceptionInfo)
    {
    }
    #endregion

  }
}
