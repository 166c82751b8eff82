using System;
using System.Globalization;
using System.Xml;
using System.Runtime.Serialization;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Base 
{
  /// <summary>
  /// Summary description for XMPPException.
  /// </summary>
  [Serializable()]
  public abstract class XMPPException : ApplicationException, ISerializable 
  {
    private const string _cultureSerialization = "culture";
    private const string _customExceptionInfoSerialization = "customExceptionInformation";
    private const string _textSerialization = "text";
    private CultureInfo			_culture;
    private XmlElement			_customExceptionInformation;
    private string			_text;
    /// <summary>
    /// Constructor
    /// </summary>
    public XMPPException()
    {
      _culture = CultureInfo.CreateSpecificCulture ("en-US" );
      _text = String.Empty;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="description">Description of the exception.</param>
    public XMPPException( string description ) : base(description)
    {
      _culture = CultureInfo.CreateSpecificCulture ("en-US" );
      _text = String.Empty;
      this._text = description;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="info">Serialization info.</param>
    /// <param name="context">Streaming serialization info.</param>
    protected XMPPException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      _culture = CultureInfo.CreateSpecificCulture ("en-US" );
      _text = String.Empty;
      // GetObjectData always writes this key, using "" when there is no custom information, so an
      // empty string here means none.
      string xml = info.GetString(_customExceptionInfoSerialization);

      if( !String.IsNullOrEmpty( xml ) ) {
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // The XML is loaded into a new document, so the restored element is not attached to the
        // document it was serialized from.
        doc.LoadXml( xml );
        this._customExceptionInformation = doc.DocumentElement;
      }
      else {
        this._customExceptionInformation = null;
      }
      // The as-cast can leave the culture null, and this bypasses the null check in the Culture
      // setter.
      this._culture = (info.GetValue( _cultureSerialization, typeof( CultureInfo ) )) as CultureInfo;
      this._text = info.GetString( _textSerialization );
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="description">Description of the exception.</param>
    /// <param name="innerException">Inner exception object.</param>
    public XMPPException( string description, Exception innerException  ) : base( description, innerException )
    {
      _culture = CultureInfo.CreateSpecificCulture ("en-US" );
      _text = String.Empty;
      this._text = description;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="description">Description of the exception.</param>
    /// <param name="customExceptionInfo">The exception XML.</param>
    public XMPPException( string description, XmlElement customExceptionInfo ) : base ( description )
    {
      _culture = CultureInfo.CreateSpecificCulture ("en-US" );
      _text = String.Empty;
      this._text = description;
      if( customExceptionInfo != null ) {
        // In these constructors the information is always null at this point, so the import branch
        // always runs. The else branch applies only if a constructor sets it earlier.
        if( this.CustomExceptionInformation == null ) {
          // The element is imported into a new document, so later changes to the caller's document
          // do not affect this exception.
          this.CustomExceptionInformation = (XmlElement) new XmlDocument().ImportNode( customExceptionInfo, true );
        }
        else {
          this.CustomExceptionInformation.AppendChild (
          this.CustomExceptionInformation.OwnerDocument.ImportNode(
          customExceptionInfo, true ) );
        }
      }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="description">Description of the exception.</param>
    /// <param name="innerException">The inner exception.</param>
    /// <param name="customExceptionInfo">The exception XML.</param>
    public XMPPException( string description, Exception innerException, XmlElement customExceptionInfo ) : base ( description, innerException )
    {
      _culture = CultureInfo.CreateSpecificCulture ("en-US" );
      _text = String.Empty;
      this._text = description;
      if( customExceptionInfo != null ) {
        if( this.CustomExceptionInformation == null ) {
          this.CustomExceptionInformation = (XmlElement) new XmlDocument().ImportNode( customExceptionInfo, true );
        }
        else {
          this.CustomExceptionInformation.AppendChild (
          this.CustomExceptionInformation.OwnerDocument.ImportNode(
          customExceptionInfo, true ) );
        }
      }
    }

    /// <summary>
    /// CloseStreamPostHandling
    /// </summary>
    /// <returns>Whether or not to close stream.</returns>
    public virtual bool CloseStreamPostHandling()
    {
      return false;
    }

    /// <summary>
    /// CreateInstance
    /// </summary>
    /// <returns>An instance of XMPPException.</returns>
    public XMPPException CreateInstance()
    {
      // CreateInstance needs a public parameterless constructor on the concrete type; without one,
      // Activator throws. The copy carries none of this instance's text, culture or XML.
      return (XMPPException)System.Activator.CreateInstance( this.GetType() );
    }

    /// <summary>
    /// GetObjectData
    /// </summary>
    /// <param name="info">Serialization info.</param>
    /// <param name="context">Streaming serialization context.</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      if  (CustomExceptionInformation != null) {
        info.AddValue(_customExceptionInfoSerialization, CustomExceptionInformation.OuterXml);
      } else {
        info.AddValue(_customExceptionInfoSerialization, String.Empty);
      }
      // These three keys must match the names read by the serialization constructor.
      info.AddValue (_cultureSerialization, Culture);
      info.AddValue (_textSerialization, this._text);
      base.GetObjectData (info, context);
    }

    /// <summary>
    /// SetMessage
    /// </summary>
    /// <param name="message">Message content.</param>
    public void SetMessage (string message)
    {
      // A null or empty message falls back to base.Message. That is the text passed to the base
      // constructor, or the framework default message.
      this._text = ( String.IsNullOrEmpty(message) ) ? this.BaseMessage : message;
    }

    /// <summary>
    /// SetMessage
    /// </summary>
    /// <param name="message">Message content.</param>
    /// <param name="force">Whether or not to set the message even if it is empty.</param>
    protected void SetMessage(string message, bool force)
    {
      if( force ) {
        // Forcing stores the message even when it is null or empty, which makes Message return it
        // as is.
        this._text = message;
      }
      else {
        SetMessage( message );
      }
    }

    #region Properties
    /// <summary>
    /// Gets.
    /// </summary>
    protected string BaseMessage
    {
      // This reads Exception.Message directly, because the overridden Message returns _text.
      get { return base.Message; }
    }

    /// <summary>
    /// Gets/Sets CultureInfo.
    /// </summary>
    public CultureInfo Culture
    {
      get { return _culture; }
      set {
        if (value == null)
          throw new ArgumentNullException("value");

        _culture = value;
      }
    }

    /// <summary>
    /// Gets/Sets the CustomExceptionInformation.
    /// </summary>
    public XmlElement CustomExceptionInformation{
      [System.Diagnostics.DebuggerStepThrough]
      get{ return _customExceptionInformation; }
      [System.Diagnostics.DebuggerStepThrough]
      set{ _customExceptionInformation = value; }
    }

    /// <summary>
    /// Gets.
    /// </summary>
    public override string Message
    {
      get
      {
        // Message returns _text, so SetMessage can replace the text after the exception has been
        // constructed.
        return this._text;
      }
    }
    #endregion
  }
}
