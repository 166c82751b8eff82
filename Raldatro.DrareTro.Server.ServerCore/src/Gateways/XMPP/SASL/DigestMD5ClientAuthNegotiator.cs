/*
 * Negotiates DIGEST-MD5 SASL authentication for client sockets. AuthAsServer checks the requested
 * mechanism, creates a DigestMD5AuthMechanism for the socket's domain, stores it against the
 * socket ID and sends its initial challenge. Later SASLResponse packets from clients pass through
 * SASLHandler to the base class's response handling, which reads the user back through
 * AuthenticatingJID. The mechanism looks up hashes and principals through two delegates, which use
 * the user manager configured for a realm or server.
 */
#region using directives

using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Base;
using System.Security.Cryptography;
using System.Security.Principal;
using Raldatro.DrareTro.Server.ServerCore.Security;

#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.SASL
{
	[Traceable(TraceLevel.verbose)]
	public class DigestMD5ClientAuthNegotiator : ServerCore.SASL.AuthNegotiator
	{
		#region Constants

		private const string MECH_NAME = "DIGEST-MD5";

		#endregion

		#region Private variables

		private GetPrincipalDelegate _getPrincipal;
		private GetUserRealmSecretMD5HashStringDelegate _getHash;

		#endregion

		#region Constructor

		/// <summary>
		/// Both delegates are built once per negotiator and are shared by every mechanism it
		/// creates.
		/// </summary>
		public DigestMD5ClientAuthNegotiator (XMPPGateway g) : base (g)
		{
			_getPrincipal = new GetPrincipalDelegate(GetPrincipal);
			_getHash = new GetUserRealmSecretMD5HashStringDelegate(GetHash);
			MechanismName = MECH_NAME;
		}
		#endregion

		#region Public Properties

		public static string Name
		{
			get { return MECH_NAME; }
		}

		#endregion

		#region Private Handling

		private string GetHash(string user, string realm)
		{
			// The realm passed in by the mechanism selects which configured user manager supplies
			// the user's hex digest hash.
			UserManagerConfig r = SessionManager.GetUserManagerConfig(realm);
			return r.UserManagerInstance.GetDigestMD5AuthHashAsHexString(user, realm);
		}

		private IPrincipal GetPrincipal(JabberID authID, bool authenticated)
		{
			UserManagerConfig r = SessionManager.GetUserManagerConfig(authID.Server);
			return r.UserManagerInstance.GetPrincipal(authID, authenticated);
		}

		[HandlesPacketOfType(typeof(SASLResponse), false, false, false, PacketMappingSocketCategoryEnum.Client)]
		public void SASLHandler (PacketTransaction pt)
		{
			SASLResponseHandler (pt);
		}
		#endregion

		#region Virtual Interceptions
		public override void AuthAsServer (SASLMechanismRequest mechReq)
		{
			// Any other mechanism name raises ArgumentException before anything is stored or sent.
			if (!mechReq.Mechanism.Equals(MECH_NAME))
			{
				throw new ArgumentException(string.Format("The mechanism request for '{0}' cannot be handled by this negotiator.  '{1}' required.", mechReq.Mechanism, MECH_NAME));
			}

			string domain = SessionManager.GetDomain(mechReq.SocketID);

			// initiate the mechanism.
			DigestMD5AuthMechanism md5 = new DigestMD5AuthMechanism(domain, _getPrincipal, _getHash);
			SASLChallengeResponse requestReply = md5.GenerateInitialChallenge();
			// The challenge carries the request's socket ID, so it is sent on the same connection
			// the mechanism is stored under.
			requestReply.SocketID = mechReq.SocketID;

			// save the mech in our store...
			SetMechanismForSocketID(mechReq.SocketID, md5);

			// send the packet...
			SendAndForget(requestReply);
		}
		#endregion


		#region Abstract Methods Overrdie

		/// <summary>
		/// Gets authenticating JID from mechanism
		/// </summary>
		/// <param name="mech">Mechanism</param>
		/// <param name="p">SASLResponse packet being handled.</param> 
		/// <returns>Authenticating JID.</returns>
		protected override JabberID AuthenticatingJID(AuthMechanism mech, SASLResponse p)
		{
			DigestMD5AuthMechanism m = (DigestMD5AuthMechanism)mech;
			return m.User;
		}
		#endregion
	}
}
