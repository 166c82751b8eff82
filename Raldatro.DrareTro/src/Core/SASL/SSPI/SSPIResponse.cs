/*
 * Holds the base64 payload of a SASL response for the SSPI exchange, offering it as text or as
 * decoded bytes, plus a done flag that only callers set. Parse and the SASLResponse constructor
 * copy the response's base64 string; ByteDataArrayList decodes that string again on each read.
 */
using System;
using System.Collections;


namespace Raldatro.DrareTro.Core.SASL.SSPI
{
  public sealed class SSPIResponse
  {
    string _base64EncodedData;
    bool _isDone;

    /// <summary>
    /// Constructor.
    /// </summary>
    public SSPIResponse()
    {
      // Starts empty rather than null, so ByteDataArrayList never passes null to
      // Convert.FromBase64String.
      _base64EncodedData = String.Empty;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="response">SASLResponse</param>
    public SSPIResponse(SASLResponse response)
    {
      _base64EncodedData = String.Empty;
      _base64EncodedData = response.SASLResponseBas64;
    }

    /// <summary>
    /// Parse.
    /// </summary>
    /// <param name="response">SASLResponse</param>
    /// <returns>SSPIResponse.</returns>
    public static SSPIResponse Parse(SASLResponse response)
    {
      return new SSPIResponse(response);
    }

    #region Properties

    /// <summary>
    /// Gets/Sets.
    /// </summary>
    public string Base64EncodedData
    {
      get { return _base64EncodedData; }
      set { _base64EncodedData = value; }
    }

    /// <summary>
    /// Gets.
    /// </summary>
    public ArrayList ByteDataArrayList
    {
      get 
      {
        // Each read decodes again, and a malformed string throws FormatException. The adapter
        // wraps the byte array, so items are boxed bytes and Add or Remove throw
        // NotSupportedException.
        return ArrayList.Adapter ( Convert.FromBase64String( Base64EncodedData));
      }
    }

    /// <summary>
    /// Gets/Sets IsDone.
    /// </summary>
    public bool IsDone
    {
      get { return _isDone; }
      set { _isDone = value; }
    }
    #endregion
  }
}
