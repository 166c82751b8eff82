using System;
using System.Runtime.Serialization;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.TLS 
{
  /// <summary>
  /// Represents an exception thrown during the client side hadling of TLS negotiation.
  /// </summary>
  [Serializable()]
  public class ClientTLSException : ApplicationException, ISerializable 
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public ClientTLSException()
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="msg">The exceptions message.</param>
    public ClientTLSException(string msg) : base(msg)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="info">Serialization info.</param>
    /// <param name="context">Streming serialization context.</param>
    protected ClientTLSException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="description">Description of the exception.</param>
    /// <param name="innerExeception">The inner exception..</param>
    public ClientTLSException(string description, Exception innerExeception) : base( description, innerExeception ) 
    {
    }
  }
}
