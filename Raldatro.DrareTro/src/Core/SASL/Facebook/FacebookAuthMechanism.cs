using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL.Facebook
{
	/// <summary>
	/// Facebook session sign-in: user id NUL session key NUL secret, base 64 encoded in the auth element,
	/// checked by the validating delegate.
	/// </summary>
	public sealed class FacebookAuthMechanism : AuthMechanism
	{
		private const string MECH_NAME = "X-FACEBOOK-TOKEN";
		private ValidateSessionDelegate _validateSession;
		private string _userId;

		public FacebookAuthMechanism()
		{
		}

		public FacebookAuthMechanism(ValidateSessionDelegate validateSession)
		{
			_validateSession = validateSession;
		}

		public override AuthMechanism CreateInstance()
		{
			return new FacebookAuthMechanism(_validateSession);
		}

		public override SASLPacket GenerateChallenge(SASLMechanismRequest mechReq)
		{
			// The payload must split on NUL into exactly three parts with a non-empty user id. For
			// example, "id\0key\0secret" gives three parts, and one extra NUL makes four, which
			// fails.
			string[] parts = Utility.Decode(mechReq).Split('\0');
			if (parts.Length != 3 || parts[0].Length == 0)
				return new SASLFailureResponse(mechReq.SocketID, SASLExceptionTypeEnum.BadProtocol);

			// The user id is recorded before validation, so it is set even when validation fails.
			_userId = parts[0];
			// Needs the delegate from the validating constructor. CreateInstance carries it over,
			// and a null principal means NotAuthorized.
			Principal = _validateSession(parts[0], parts[1], parts[2], mechReq.SocketID);
			if (Principal == null)
				return new SASLFailureResponse(mechReq.SocketID, SASLExceptionTypeEnum.NotAuthorized);
			return new SASLSuccessResponse(mechReq.SocketID);
		}

		public string UserId
		{
			get { return _userId; }
		}

		public override string FriendlyName
		{
			get { return "Facebook Session Authentication"; }
		}

		public override string Name
		{
			get { return MECH_NAME; }
		}
	}
}
