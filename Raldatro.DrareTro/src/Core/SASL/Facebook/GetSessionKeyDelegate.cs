/*
 * Checks a user id, session key and secret for a socket, and returns a principal.
 */
using System;
using System.Security.Principal;

namespace Raldatro.DrareTro.Core.SASL.Facebook
{
    public delegate IPrincipal ValidateSessionDelegate(String userid, String sessionKey, String secret, long socketID);
}
