/*
 * SASL ANONYMOUS mechanism that covers both sides of the exchange. As a client it builds the
 * mechanism request and responses from a fresh random token. As a server it answers with a
 * challenge or success depending on whether data arrived.
 */
using System;
using System.Text;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL.Anonymous {
	//// <summary>
	//// Authentication Mechanism for Anonymous authentication.
	//// </summary>
	[Traceable(TraceLevel.Verbose)]
	public sealed class AnonymousAuthMechanism : AuthMechanism {
		private const string FRIENDLY_NAME = "Anonymous Authentication";
		private const string MECH_NAME = "ANONYMOUS";
		private JabberID _jid;

		public AnonymousAuthMechanism() {
			Priority = 0;
		}

		public AnonymousAuthMechanism(int usagePriority) {
			Priority = usagePriority;
		}

		/// <summary>
		/// Friendly name of this plug-in
		/// </summary>
		public override string FriendlyName {
			get {
				return FRIENDLY_NAME;
			}
		}

		public JabberID JID {
			get {
				return _jid;
			}
			set {
				_jid = value;
			}
		}

		/// <summary>
		/// Mechanism REGISTERED xml namespace -- the name of the mechanism
		/// </summary>
		public override string Name {
			get {
				return MECH_NAME;
			}
		}

		private string CreateEncodedResponse() {
			// Each call makes a new GUID in N format, which is 32 hex digits. Those 32 UTF-8 bytes
			// base64-encode to 44 characters, and every call produces a different token.
			byte[] jidBytes = Encoding.UTF8.GetBytes(Guid.NewGuid().ToString("N"));
			return Convert.ToBase64String(jidBytes, 0, jidBytes.Length);
		}

		/// <summary>
		/// The new instance has priority 0 and no JID, whatever this instance holds.
		/// </summary>
		public override AuthMechanism CreateInstance() {
			return new AnonymousAuthMechanism();
		}

		public override SASLPacket GenerateChallenge(SASLMechanismRequest mechReq) {
			// Empty initial data gets a challenge, so the client then sends its token in a
			// response. Any data present ends the exchange with success.
			if (mechReq.CData.Equals(string.Empty))
				return new SASLChallengeResponse(mechReq.SocketID);
			else
				return new SASLSuccessResponse(mechReq.SocketID);
		}
		
		/// <summary>
		/// A response carrying data gets another challenge, and only a null Response yields
		/// success.
		/// </summary>
		public override SASLPacket GenerateChallenge(SASLResponse respPacket) {
			if (respPacket.Response != null)
				return new SASLChallengeResponse(respPacket.SocketID);
			else
				return new SASLSuccessResponse(respPacket.SocketID);
		}

		public override SASLMechanismRequest GenerateMechanismRequest() {
			SASLMechanismRequest newRequest = new SASLMechanismRequest(AnonymousAuthMechanism.MECH_NAME);
			// The token goes into the mechanism request only when SendFirstResponse is set.
			// Otherwise it is sent later through GenerateResponse.
			if (SendFirstResponse == true) {
				newRequest.CData = this.CreateEncodedResponse();
			}
			return newRequest;
		}

		public override SASLPacket GenerateResponse(SASLChallengeResponse challengePacket) {
			return new SASLResponse(challengePacket.SocketID, CreateEncodedResponse());
		}
	}
}
