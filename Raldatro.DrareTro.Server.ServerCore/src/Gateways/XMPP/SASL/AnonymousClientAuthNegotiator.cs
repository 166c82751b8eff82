/*
 * Runs SASL ANONYMOUS login for client sockets by creating a throwaway account under a fresh GUID
 * user name. AuthAsServer builds that JID, checks that the domain's user manager lists ANONYMOUS,
 * and asks an AnonymousAuthMechanism for a reply. An immediate success goes to
 * FinishAnonymousAuth, which registers the account, builds an authenticated principal, updates
 * counters, clears socket state and raises NegotiationComplete. A challenge instead stores the
 * mechanism for the socket, and later SASLResponse packets reach the base SASLResponseHandler,
 * which calls back into the overrides at the bottom. Any failure in AuthAsServer ends with a
 * failed NegotiationComplete.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Principal;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.Anonymous;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.SASL;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Principal;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL {
  [Traceable( TraceLevel.Off )]
  public class AnonymousClientAuthNegotiator : AuthNegotiator
  {
    private const string MECH_NAME = "ANONYMOUS";

    /// <summary>
    /// These four counters are looked up once per negotiator and are incremented only in
    /// FinishAnonymousAuth, on success or on a registration failure.
    /// </summary>
    private SafePerformanceCounter _registrationsPerSecond;
    private SafePerformanceCounter _registrationsSuccess;
    private SafePerformanceCounter _registrationsFailuresPerSecond;
    private SafePerformanceCounter _registrationsFailures;
    public AnonymousClientAuthNegotiator(XMPPGateway g)
      : base(g)
    {
      MechanismName = MECH_NAME;

      _registrationsPerSecond = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Account Creations / Sec");
      _registrationsSuccess = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Successful Account Creations");
      _registrationsFailuresPerSecond = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Account Creation Failures / Sec");
      _registrationsFailures = ServerPerformanceMonitors.Instance.GetPerformanceCounter("Account Creation Failures");
    }

    public static string Name { get { return MECH_NAME; } }

    #region AuthNegotiator functionality

    public override void AuthAsServer(SASLMechanismRequest mechReq) {
      string domain = SessionManager.GetDomain(mechReq.SocketID);
      // The GUID becomes the user name, with an empty resource; the same JID is reported in failed
      // results, so every attempt carries the identity it was given.
      JabberID uid = new JabberID(Guid.NewGuid().ToString(), domain, string.Empty);

      try {
        // string.Equals here is an ordinal, case-sensitive comparison, so a lowercase "anonymous"
        // is rejected.
        if (!mechReq.Mechanism.Equals(MECH_NAME)) {
          throw new ArgumentException(string.Format("The mechanism request for '{0}' cannot be handled by this negotiator.  'ANONYMOUS' required.", mechReq.Mechanism));
        }

        UserManagerConfig umc = SessionManager.GetUserManagerConfig(domain);
        if (umc.SupportedSASLMechanisms.Contains(MECH_NAME)) {
          AnonymousAuthMechanism mech = new AnonymousAuthMechanism();
          mech.JID = uid;
          SASLPacket resp = mech.GenerateChallenge(mechReq);
          resp.SocketID = mechReq.SocketID;

          if (resp is SASLSuccessResponse)
          {
            // If registration throws, FinishAnonymousAuth rethrows and the general catch below
            // turns it into a not-authorized failure.
            FinishAnonymousAuth(uid, resp, true);
          }
          else if (resp is SASLChallengeResponse)
          {
            // AuthenticatingJID later casts this stored mechanism back to AnonymousAuthMechanism
            // to read the JID set above.
            SetMechanismForSocketID(mechReq.SocketID, mech);
            SendAndForget(resp);
          }
          else
          {
            throw new ApplicationException("Unknown result from auth mechanism");
          }
        }
        else {
          throw new NotSupportedException(string.Format("The user manager for this domain does not support {0} authentication", MECH_NAME));
        }
      }
      catch (ParameterOverflowException ble) {
        RemoveSocket(mechReq.SocketID);
        // Ouch -- value was too long
        SessionManager.Server.HandleException(new BadProtocolSASLException(ble.Message, mechReq));
        // Notify the negotiation is complete and failed
        NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, uid, null, null, false, true));
      }
      catch (SecurityException se) {
        RemoveSocket(mechReq.SocketID);
        SessionManager.Server.HandleException(new NotAuthorizedSASLException(se.Message, mechReq));
        // Notify the negotiation is complete and failed
        NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, uid, null, null, false, true));
      }
      catch (Win32Exception we) {
        RemoveSocket(mechReq.SocketID);
        SessionManager.Server.HandleException(new NotAuthorizedSASLException(we.Message, mechReq));
        // Notify the negotiation is complete and failed
        NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, uid, null, null, false, true));
      }
      catch (Exception) {
        RemoveSocket(mechReq.SocketID);
        SessionManager.Server.HandleException(new NotAuthorizedSASLException("Error occurred during authentication", mechReq));
        // Notify the negotiation is complete and failed
        NegotiationComplete(this, new AuthNegotiationResult(mechReq.SocketID, uid, null, null, false, true));
      }
    }

    private void FinishAnonymousAuth(JabberID uid, SASLPacket resp, bool successful) {
      DrareTroIdentity si = null;
      DrareTroPrincipal sp = null;
      
      if (successful) {
        try {
          // A GUID string is 36 characters; removing its four dashes leaves 32 hex digits, of
          // which the first 19 become the password.
          string pwd = Guid.NewGuid().ToString().Replace("-", string.Empty).Substring(0, 19);

          // Also need to store the Jabber ID on the client.. that's the name field
          Raldatro.DrareTro.Server.ServerCore.Data.GatewayXMPPUsers.RegisterGatewayXMPPUserAccount(uid.JabberIDNoResource, uid.Server, uid.UserName, uid.UserName, pwd, string.Empty, string.Empty, Constants.NullDateValue, Constants.NullDateValue);

          // The identity is built only after registration returns, so a registration exception
          // leaves both the identity and the principal null.
          si = new DrareTroIdentity(uid);
          si.SetAuthenticated();
          sp = new DrareTroPrincipal(si);

          _registrationsPerSecond.Increment();
          _registrationsSuccess.Increment();
        }
        catch (Exception) {
          _registrationsFailuresPerSecond.Increment();
          _registrationsFailures.Increment();
          throw;
        }
      }

      // This runs for both outcomes; on failure the principal passed on is null.
      RemoveSocket(resp.SocketID);
      
      NegotiationComplete(this, new AuthNegotiationResult(resp.SocketID, uid, sp, resp, successful, true));
    }
    #endregion

    #region Handlers
    /// <summary>
    /// The attribute limits this handler to packets arriving on client sockets.
    /// </summary>
    [HandlesPacketOfTypeAttribute(typeof(SASLResponse), false, false, false, PacketMappingSocketCategoryEnum.Client)]
    public void SASLHandler(PacketTransaction pt) {
      SASLResponseHandler(pt);
    }
    #endregion

    #region AuthBase abstract implementations
    protected override JabberID AuthenticatingJID(AuthMechanism mech, SASLResponse p) {
      AnonymousAuthMechanism ama = (AnonymousAuthMechanism) mech;
      return ama.JID;
    }

    /// <summary>
    /// On failure no account is registered; the negotiation is simply closed as unsuccessful.
    /// </summary>
    protected override void ProcessSASLFailureResponse(JabberID authID, AuthMechanism mech, SASLFailureResponse response) {
      FinishAnonymousAuth(authID, response, false);
    }

    /// <summary>
    /// A success that arrives after a challenge goes through the same registration as an immediate
    /// success.
    /// </summary>
    protected override void ProcessSASLSuccessResponse(JabberID authID, AuthMechanism mech, SASLSuccessResponse response) {
      FinishAnonymousAuth(authID, response, true);
    }
    #endregion
  }
}
