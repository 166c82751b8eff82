using System;
using System.Runtime.Serialization;


namespace Raldatro.DrareTro.Core.SASL
{

  /// <summary>
  /// Signals that an invalid packet was received when a BindResourceResponse was expected.
  /// </summary>
  [Serializable()]
  public class InvalidResourceBindingResponseReceivedException : ApplicationException, ISerializable
  {

    #region Constructors
    
    /// <summary>
    /// Default constructor.
    /// </summary>
    public InvalidResourceBindingResponseReceivedException() :
      base()
    {
    }
    
    /// <summary>
    /// With property.
    /// </summary>
    /// <param name="packet">The type name of the packet received.</param>
    public InvalidResourceBindingResponseReceivedException(string packet) :
      base(string.Format("A BindResourceResponse was expected, instead the following packet was received: {0}", packet))
    {
    }
     
    /// <summary>
    /// Serialization constructor.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected InvalidResourceBindingResponseReceivedException(
      SerializationInfo info, 
      StreamingContext context)
      : base(info, context) 
    {  
    }

    /// <summary>
    /// Unlike the single-string constructor, the description becomes the whole message and is not
    /// placed into the expected-BindResourceResponse text; include the received packet's type name
    /// in it if it should appear.
    /// </summary>
    public InvalidResourceBindingResponseReceivedException(string description, Exception innerExeception): 
      base (description, innerExeception)
    {
    }

    #endregion
  }
}
