using System;

namespace Raldatro.DrareTro.Core.SASL.SSPI
{
  /// <summary>
  /// The SSPI token a server sends in a SASL challenge, and the state of the server's context.
  /// </summary>
  public sealed class SSPIChallenge
  {
    string _base64EncodedData = String.Empty;

    public SSPIChallenge()
    {
    }

    public static SSPIChallenge Parse(SASLChallengeResponse challenge)
    {
      return new SSPIChallenge() { Base64EncodedData = challenge.SASLChallenge };
    }

    public string Base64EncodedData
    {
      get { return _base64EncodedData; }
      set { _base64EncodedData = value; }
    }

    public bool IsDone { get; set; }

    public bool LoginDenied { get; set; }
  }
}
