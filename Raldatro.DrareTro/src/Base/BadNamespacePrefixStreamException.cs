/*
 * An exception type for a stream failure that always reports the BadNamespacePrefix error type, so
 * handlers can tell it apart from other StreamException kinds. Constructors that take a socket ID
 * pass the type straight to the base constructor. The other constructors call base constructors
 * that take no type and then set ErrorType themselves. The serialization constructor only defers
 * to the base and sets no type here.
 */
using System;
using Raldatro.DrareTro.Base.Configuration;

namespace Raldatro.DrareTro.Base {
  #region StreamException

  [Serializable]
  [global::Raldatro.Trace.Traceable( Raldatro.Trace.TraceLevel.MethodAndPerformance)]
  public class BadNamespacePrefixStreamException : StreamException, System.Runtime.Serialization.ISerializable {

    public BadNamespacePrefixStreamException() {
      // The parameterless base constructor supplies no error type, so it must be set here or the
      // instance would carry the base's default.
      this.ErrorType = StreamExceptionTypeEnum.BadNamespacePrefix;
    }

    public BadNamespacePrefixStreamException( long socketID )
      :base( socketID, string.Empty, StreamExceptionTypeEnum.BadNamespacePrefix ) {
    }

    public BadNamespacePrefixStreamException(string description)
      : base( description ) {
      this.ErrorType = StreamExceptionTypeEnum.BadNamespacePrefix;
    }

    public BadNamespacePrefixStreamException( long socketID, string description )
      : base( socketID, description, StreamExceptionTypeEnum.BadNamespacePrefix ){
    }

    /// <summary>
    /// Only this constructor leaves ErrorType to whatever the base restores from the serialized
    /// data.
    /// </summary>
    protected BadNamespacePrefixStreamException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context): base( info, context ){}

    public BadNamespacePrefixStreamException(string description, Exception innerException): base(description, innerException){
      this.ErrorType = StreamExceptionTypeEnum.BadNamespacePrefix;
    }

    public BadNamespacePrefixStreamException( long socketID, string description, Exception innerException)
      : base( socketID, description, StreamExceptionTypeEnum.BadNamespacePrefix, innerException ) {
    }

    public BadNamespacePrefixStreamException(long socketID, string description, System.Xml.XmlElement customExceptionInfo) : base( socketID, description, StreamExceptionTypeEnum.BadNamespacePrefix, customExceptionInfo ){}

    public BadNamespacePrefixStreamException(long socketID, string description, Exception innerException, System.Xml.XmlElement customExceptionInfo) : base( socketID, description, StreamExceptionTypeEnum.BadNamespacePrefix, innerException, customExceptionInfo ){}

    /// <summary>
    /// Lets callers compare an exception's ErrorType against this kind without creating an
    /// instance.
    /// </summary>
    public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.BadNamespacePrefix;
  }//BadNamespacePrefixStreamException

  #endregion StreamException


}//namespace Raldatro.DrareTro.Base
