using System;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL.SCRAM_SHA1
{
  /// <summary>Class implementing the SCRAM-SHA1-Plus authentication mechanism.</summary>
  public sealed class SCRAMSHA1PlusAuthMechanism : SCRAMSHA1AuthMechanism
  {
    /// <param name="user">   The (Jabber) user.</param>
    /// <param name="getPrincipal">Delegate allowing supplying the credentials.</param>
    /// <param name="getSecret">Delegate allowing supplying the credentials.</param>
    /// <exception cref="ArgumentException">If any of the parameters are null or the empty string.</exception>
    public SCRAMSHA1PlusAuthMechanism(JabberID user, GetPrincipalDelegate getPrincipal, GetUserRealmSecretDelegate getSecret)
      : base(user, getPrincipal, getSecret)
    { }

    /// <param name="user">   The (Jabber) user.</param>
    /// <param name="realm">  The realm (SASL) in use.</param>
    /// <param name="secret"> The user's secret/credentials (password).</param>
    /// <exception cref="ArgumentException">If any of the parameters are null or the empty string.</exception>
    public SCRAMSHA1PlusAuthMechanism(JabberID user, string realm, string secret)
      : base(user, realm, secret)
    { }

    /// <param name="user">   The (Jabber) user.</param>
    /// <param name="realm">  The realm (SASL) in use.</param>
    /// <param name="secret"> The user's secret/credentials (password).</param>
    /// <param name="usagePriority">The SASL-specified usage priority of the mechanism.</param>
    /// <exception cref="ArgumentException">If any of the parameters are null or the empty string.</exception>
    public SCRAMSHA1PlusAuthMechanism(JabberID user, string realm, string secret, int usagePriority)
      : base(user, realm, secret, usagePriority)
    { }

    /// <value>Flag indicating whether or not the mechanism supports channel bindings.</value>
    public override bool SupportsChannelBinding
    {
      // This constant is the only behaviour that sets this class apart from
      // SCRAMSHA1AuthMechanism, since every constructor passes its arguments straight to the base.
      // It ignores instance state, so each instance reports channel-binding support whichever
      // constructor built it. Changing this value makes the class report the same support as any
      // other SCRAMSHA1AuthMechanism subclass that does not override it.
      get { return true; }
    }
  }
}
