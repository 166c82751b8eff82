using System;
using System.Security.Principal;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL.DigestMD5
{
    /// <summary>
    /// Gets the authentication data for the user or entity.
    /// </summary>
    public delegate string GetUserRealmSecretMD5HashStringDelegate(String user, String realm);

    /// <summary>
    /// The authenticated flag is passed in alongside authID when building the principal.
    /// </summary>
    public delegate IPrincipal GetPrincipalDelegate(JabberID authID, bool authenticated);
}
