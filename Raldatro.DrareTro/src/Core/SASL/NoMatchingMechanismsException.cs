using System;
using System.Runtime.Serialization;


namespace Raldatro.DrareTro.Core.SASL
{

  /// <summary>
  /// Signals that no matching mechanisms were found in the stream features that were contained in the local set.
  /// </summary>
  [Serializable()]
  public class NoMatchingMechanismsException : ApplicationException, ISerializable
  {

    #region Constructors
    
    /// <summary>
    /// Default constructor.
    /// </summary>
    public NoMatchingMechanismsException()
      : base("No mechanisms were found in the stream features that were contained in the local set.")
    {
    }
    
    /// <summary>
    /// The description replaces the default message entirely.
    /// </summary>
    public NoMatchingMechanismsException(string description): base(description)
    {
    }
     
    /// <summary>
    /// Serialization constructor.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    protected NoMatchingMechanismsException(
      SerializationInfo info, 
      StreamingContext context)
      : base(info, context) 
    {  
    }

    /// <summary>
    /// Wraps a lower-level failure; the description is used as given, and the default text is not
    /// added.
    /// </summary>
    public NoMatchingMechanismsException(string description, Exception innerExeception): base (description, innerExeception)
    {
    }

    #endregion
  }
}
