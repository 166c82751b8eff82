using System.Security.Principal;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL.Plain
{
    /// <summary>
    /// Verifies the incoming authentication credential and returns the matching
    /// authorization name (aka principal) for the user.
    /// </summary>
    public delegate IPrincipal ValidatePlainSecretDelegate(string secret, JabberID authID, long socketID);
}
