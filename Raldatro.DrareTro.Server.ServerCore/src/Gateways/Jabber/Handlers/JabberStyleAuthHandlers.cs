/*
 * Handles the legacy jabber:iq:auth exchange: a discovery request reporting which login methods
 * the socket's domain allows, plus plain-text and digest login requests. GenerateIQResponse
 * dispatches each packet by its type to the matching worker. Both login paths follow the same
 * order: check that the domain allows the method, prepare and validate the user name and resource,
 * and refuse the configured broadcast resource. They then authenticate through the domain's
 * UserManager, apply the deny_login policy, log the user in, establish the session and mark three
 * stream features as applied. Every failure is reported through Server.HandleException and returns
 * null instead of a result. Both paths update the same four login counters.
 */
using System;
using System.Security.Principal;
using Raldatro.CoreLib;
using Raldatro.CoreLib.StringPrep;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;
using System.ComponentModel;

using IQPacket = Raldatro.DrareTro.Core.IQ.IQPacket;
using IQResultPacket = Raldatro.DrareTro.Core.IQ.IQResultPacket;
using IQResultResponse = Raldatro.DrareTro.Core.IQ.IQResultResponse;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
    [Feature("jabber:iq:auth")]
    [Traceable]
    public class JabberStyleAuthHandlers : NonRoutableIQPacketHandlerBase
    {
        /// <summary>
        /// The totals and their per-second partners are always incremented together, on success and
        /// on credential failure in both login paths.
        /// </summary>
        private SafePerformanceCounter _loginSuccessCounter;
        private SafePerformanceCounter _loginSuccessPerSecondCounter;
        private SafePerformanceCounter _loginFailedCounter;
        private SafePerformanceCounter _loginFailedPerSecondCounter;
        /// <summary>
        /// This lower-cased copy of the configured broadcast resource is read once at construction,
        /// and both login paths refuse it as a client resource.
        /// </summary>
        private string _broadcastResource;

        public JabberStyleAuthHandlers(JabberGateway g)
            : base(g)
        {
            _broadcastResource = SessionManager.Server.XMPPGatewayConfiguration.BroadcastResource.ToLower();
            _loginSuccessCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Successful Logins");
            _loginFailedCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Failed Logins");
            _loginSuccessPerSecondCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Successful Logins / Sec");
            _loginFailedPerSecondCounter = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Failed Logins / Sec");

            // Only the two totals are reset here; the per-second counters keep whatever value they
            // were obtained with.
            _loginSuccessCounter.RawValue = 0;
            _loginFailedCounter.RawValue = 0;
        }

        [HandlesPacketOfType(typeof(AuthPlainTextPasswordRequest), false, false, false)]
        protected void PlainTextAuthRequestHandler(PacketTransaction pt)
        {
            BasicNonRoutableHandler(pt);
        }

        [HandlesPacketOfType(typeof(AuthDigestPasswordRequest), false, false, false)]
        protected void DigestAuthRequestHandler(PacketTransaction pt)
        {
            BasicNonRoutableHandler(pt);
        }

        [HandlesPacketOfType(typeof(AuthDiscoveryRequest), false, false, false)]
        protected void AuthDiscoverRequestHandler(PacketTransaction pt)
        {
            BasicNonRoutableHandler(pt);
        }

        public override IQResultPacket GenerateIQResponse(IQPacket p, PacketTransaction pt)
        {
            if (p is AuthDiscoveryRequest)
                return AuthDiscoverHandler(Raldatro.DrareTro.Core.WConvert.ToAuthDiscoveryRequest(p));

            else if (p is AuthDigestPasswordRequest)
                return DigestHandler(Raldatro.DrareTro.Core.WConvert.ToAuthDigestPasswordRequest(p));

            else if (p is AuthPlainTextPasswordRequest)
                return PlainTextAuth(Raldatro.DrareTro.Core.WConvert.ToAuthPlainTextPasswordRequest(p));

            // A packet matching none of the three request types produces no response.
            return null;
        }

        protected IQResultPacket PlainTextAuth(AuthPlainTextPasswordRequest p)
        {
            try
            {
                if (WTrace.TraceEnabled) WTrace.TraceInfo("Server", MyType, "Performing Plain Text Auth Request on Socket ID {0}", p.SocketID);

                // If the domain is configured to not support plain text auth, kick them out
                if (!SessionManager.GetUserManagerConfig(new JabberID(String.Empty, SessionManager.GetDomain(p.SocketID), String.Empty).Server).SupportsNonSASLPlainAuth)
                {
                    // The domain comes from the session manager's record for the socket, not from
                    // the request. A domain with plain-text login disabled gets a bad-request
                    // error and its stream closed before any credentials are read.
                    SessionManager.Server.HandleException(new BadRequestPacketException("This domain does not support plain auth.", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                    SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                    return null;
                }

                IQResultPacket response = null;
                JabberID jid;

                try
                {
                    // A StringPrepException while building the JID from the user name, socket
                    // domain and resource becomes a jid-malformed error that closes the stream.
                    jid = new JabberID(p.UserName, SessionManager.GetDomain(p.SocketID), p.Resource, false);
                }
                catch (StringPrepException e)
                {
                    SessionManager.Server.HandleException(new JIDMalformedPacketException(e.Message, p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                    SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                    return null;
                }

                // Validation checks here...
                if (!jid.HasResource)
                {
                    // A login without a resource is refused here, before any password check.
                    SessionManager.Server.HandleException(new JIDMalformedPacketException("Resource Required", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                    SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                    return null;
                }

                // The raw p.Resource from the request is compared with the lower-cased broadcast
                // resource using ordinal, case-sensitive equality.
                if (p.Resource.Equals(_broadcastResource))
                {
                    SessionManager.Server.HandleException(new BadRequestPacketException("The requested resource is prohibited on this domain.", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                    return null;
                }
                
                UserManager userManager = SessionManager.GetUserManager(jid.Server);
                // Exceptions thrown during authentication are not handled here; they fall to the
                // typed catch blocks at the end of the method.
                IPrincipal principal = userManager.AuthUserPlain(jid, p.Password);

                if (!principal.Identity.IsAuthenticated)
                {
                    // The failed-login counters move only on a credential mismatch. Other
                    // rejections, such as a disabled method, a malformed JID or a policy denial,
                    // leave them unchanged.
                    _loginFailedPerSecondCounter.Increment();
                    _loginFailedCounter.Increment();
                    SessionManager.Server.HandleException(new NotAuthorizedPacketException("Invalid Username or Bad Password", p));
                    SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                    return null;
                }

                // When CanUserPerformPolicy returns true for "deny_login", the login is refused
                // with not-authorized even though the password was accepted. The success counters
                // are not touched in that case.
                bool canLogin = SessionManager.CanUserPerformPolicy(jid.Server, "deny_login", principal);

                if (canLogin)
                {
                    SessionManager.Server.HandleException(new NotAuthorizedPacketException("Login denied due to system policies", p));
                    SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                    return null;
                }

                // The result IQ echoes the request ID and socket, so response.SocketID below is
                // the same socket as p.SocketID.
                response = new IQResultResponse(p.ID, p.SocketID);

                SessionManager.LoginUser(jid, principal, p.SocketID, false);
                SessionManager.EstablishSession(p.SocketID);

                _loginSuccessPerSecondCounter.Increment();
                _loginSuccessCounter.Increment();

                // One exchange here completes authentication, resource binding and session setup,
                // so all three stream features are marked applied on the socket.
                SessionManager.StreamFeatureApplied(response.SocketID, NonSASLAuthStreamFeature.Name);
                SessionManager.StreamFeatureApplied(response.SocketID, ResourceBindStreamFeature.Name);
                SessionManager.StreamFeatureApplied(response.SocketID, SessionStreamFeature.Name);

                return response;
            }
            catch (System.Security.SecurityException e)
            {
                // Security and Win32 errors become not-authorized and carry the exception's own
                // message to the client.
                if (WTrace.TraceEnabled) WTrace.TraceWarning("Server", MyType, "Plain Auth Failed: {0}", e);
                SessionManager.Server.HandleException(new NotAuthorizedPacketException(e.Message, p));
                SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                return null;
            }
            catch (Win32Exception e)
            {
                if (WTrace.TraceEnabled) WTrace.TraceWarning("Server", MyType, "Plain Auth Failed: {0}", e);
                SessionManager.Server.HandleException(new NotAuthorizedPacketException(e.Message, p));
                SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                return null;
            }
            catch (ParameterOverflowException e)
            {
                // An overflow is answered with not-acceptable and a stream close rather than
                // not-authorized.
                if (WTrace.TraceEnabled) WTrace.TraceWarning("Server", MyType, "Overflow error in Plain Auth: {0}", e);
                SessionManager.Server.HandleException(new NotAcceptablePacketException(e.Message, p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                return null;
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled) WTrace.TraceWarning("Server", MyType, "Plain Auth Failed: {0}", e);
                // Any other failure sends only the fixed text "Login Failed", keeping the
                // exception message out of the reply; the details go to the warning trace.
                SessionManager.Server.HandleException(new NotAuthorizedPacketException("Login Failed", p));
                SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                return null;
            }
        }

        protected IQResultPacket DigestHandler(AuthDigestPasswordRequest p)
        {
            try
            {
                // The support check, like the JID below, takes its domain from the socket.
                if (!SessionManager.GetUserManagerConfig(new JabberID(String.Empty, SessionManager.GetDomain(p.SocketID), String.Empty).Server).SupportsNonSASLDigestAuth)
                {
                    // The domain check mirrors the plain-text path but reads the digest flag.
                    SessionManager.Server.HandleException(new BadRequestPacketException("Digest Auth is not supported by the configuration for this domain.", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                    SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                    return null;
                }

                try
                {
                    if (WTrace.TraceEnabled) WTrace.TraceInfo("Server", MyType, "Performing Digest Auth Request on Socket ID {0}", p.SocketID);

                    // Node prep
                    try
                    {
                        // The request's user name is overwritten with its prepared form, so the
                        // JID, the empty check and the digest check below all use the normalized
                        // value.
                        p.UserName = JabberID.NormalizeNode(p.UserName);
                    }
                    catch (StringPrepException)
                    {
                        SessionManager.Server.HandleException(new JIDMalformedPacketException("The User Name Failed to pass NodePrep.", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                        SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                        return null;
                    }

                    // Resource prep
                    try
                    {
                        // The resource is normalized in place the same way, before the broadcast
                        // comparison and JID construction.
                        p.Resource = JabberID.NormalizeResource(p.Resource);
                    }
                    catch (StringPrepException)
                    {
                        SessionManager.Server.HandleException(new JIDMalformedPacketException("The Resource Failed to pass ResourcePrep.", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                        SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                        return null;
                    }

                    // Unlike the plain-text path, this comparison uses the prepared resource.
                    if (p.Resource.Equals(_broadcastResource))
                    {
                        SessionManager.Server.HandleException(new BadRequestPacketException("The requested resource is prohibited on this domain.", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                        return null;
                    }
                }
                catch (Exception e)
                {
                    // StringPrepException is caught by each preparation step itself. Any other
                    // exception in this block is reported as an internal server error naming the
                    // failure.
                    WTrace.TraceError("Server", MyType, "Error in Digest Auth during StringPrep operations: {0}", e);
                    SessionManager.Server.HandleException(new InternalServerErrorPacketException(String.Format("Unable to process stanza, failure performing stringprep: {0}", e.Message), p));
                    SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                    return null;
                }

                // The JID is built before the empty checks, so an exception from its construction
                // falls to the outer catches and is answered with not-authorized "Login Failed".
                JabberID jid = new JabberID(p.UserName, SessionManager.GetDomain(p.SocketID), p.Resource);
                IQResultPacket response = null;

                // Whitespace-only values count as empty. The resource is checked before the user
                // name, so a request missing both gets "Resource Required".
                if (p.Resource.Trim().Equals(String.Empty))
                {
                    SessionManager.Server.HandleException(new JIDMalformedPacketException("Resource Required", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                    return null;
                }
                else if (p.UserName.Trim().Equals(String.Empty))
                {
                    SessionManager.Server.HandleException(new JIDMalformedPacketException("User Name Required", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                    return null;
                }
               
                UserManager userManager = SessionManager.GetUserManager(jid.Server);
                // The socket's session ID is passed alongside the client digest, because a
                // non-SASL digest is computed over the stream ID and the password rather than
                // sending the password itself.
                IPrincipal principal = userManager.AuthUserNonSASLDigest(jid, SessionManager.GetSessionID(p.SocketID), p.Digest);

                if (principal.Identity.IsAuthenticated)
                {
                    bool canLogin = SessionManager.CanUserPerformPolicy(jid.Server, "deny_login", principal);

                    // A true result for the "deny_login" policy refuses the login after the digest
                    // has already been accepted, as in the plain-text path.
                    if (canLogin)
                    {
                        SessionManager.Server.HandleException(new NotAuthorizedPacketException("Login denied due to system policies", p));
                        SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                        return null;
                    }

                    response = new IQResultResponse(p.ID, p.SocketID);

                    // On success the same login, session and stream-feature steps as the
                    // plain-text path run, in the same order.
                    SessionManager.LoginUser(jid, principal, p.SocketID, false);
                    SessionManager.EstablishSession(p.SocketID);

                    _loginSuccessPerSecondCounter.Increment();
                    _loginSuccessCounter.Increment();

                    SessionManager.StreamFeatureApplied(response.SocketID, NonSASLAuthStreamFeature.Name);
                    SessionManager.StreamFeatureApplied(response.SocketID, ResourceBindStreamFeature.Name);
                    SessionManager.StreamFeatureApplied(response.SocketID, SessionStreamFeature.Name);
                }
                else
                {
                    // Only a digest mismatch reaches this branch and counts as a failed login.
                    _loginFailedPerSecondCounter.Increment();
                    _loginFailedCounter.Increment();
                    SessionManager.Server.HandleException(new NotAuthorizedPacketException("Invalid User Name or Bad Password", p));
                    SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                    return null;
                }

                return response;
            }
            catch (ParameterOverflowException e)
            {
                if (WTrace.TraceEnabled) WTrace.TraceWarning("Server", MyType, "Overflow error in Digest Auth: {0}", e);
                // As in the plain-text path, an overflow gets not-acceptable with a stream close.
                SessionManager.Server.HandleException(new NotAcceptablePacketException(e.Message, p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                return null;
            }
            catch (Exception e)
            {
                if (WTrace.TraceEnabled) WTrace.TraceWarning("Server", MyType, "Digest Auth Failed: {0}", e);
                // The plain-text path maps security and Win32 errors separately; here every
                // exception other than an overflow becomes the fixed "Login Failed" reply.
                SessionManager.Server.HandleException(new NotAuthorizedPacketException("Login Failed", p));
                SessionManager.AuthFailedCloseStreamIfNecessary(p.SocketID);
                return null;
            }
        }

        protected IQResultPacket AuthDiscoverHandler(AuthDiscoveryRequest p)
        {
            JabberID jid;

            try
            {
                // Node and resource are empty, so the JID serves only to produce the server name
                // used to look up the domain's configuration.
                jid = new JabberID(String.Empty, SessionManager.GetDomain(p.SocketID), String.Empty);
            }
            catch (StringPrepException)
            {
                SessionManager.Server.HandleException(new JIDMalformedPacketException("The User Name Failed to pass NodePrep.", p, PacketExceptionActionTypeEnum.SendErrorAndCloseStream));
                return null;
            }

            UserManagerConfig c = SessionManager.GetUserManagerConfig(jid.Server);

            // The two flags are the same settings that PlainTextAuth and DigestHandler check
            // first. A client therefore learns exactly which methods would pass that first check.
            return new AuthDiscoveryResponse()
            {
                SupportDigest = c.SupportsNonSASLDigestAuth,
                SupportPlainText = c.SupportsNonSASLPlainAuth
            };
        }
    }
}
