using System;
using System.Text;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL.Plain
{
	/// <summary>
	/// SASL PLAIN (RFC 4616): [authzid] NUL authcid NUL password, base 64 encoded in the auth element.
	/// </summary>
	public sealed class PlainAuthMechanism : AuthMechanism
	{
		private const string FRIENDLY_NAME = "Plain Text Authentication";
		private const string MECH_NAME = "PLAIN";
		private JabberID _authenticationID;
		private JabberID _authorizationID;
		private string _domain;
		private string _password;
		private ValidatePlainSecretDelegate _validateSecret;

		public PlainAuthMechanism()
		{
		}

		/// <summary>
		/// Client side: GenerateMechanismRequest uses these values.
		/// </summary>
		public PlainAuthMechanism(JabberID user, string password, int usagePriority)
		{
			_authenticationID = user;
			_password = password;
			Priority = usagePriority;
		}

		/// <summary>
		/// Server side: GenerateChallenge uses the validator and the default domain.
		/// </summary>
		public PlainAuthMechanism(ValidatePlainSecretDelegate validateSecret, string domain)
		{
			_validateSecret = validateSecret;
			_domain = domain;
		}

		public override AuthMechanism CreateInstance()
		{
			// The new instance carries neither a validator, a domain, nor credentials.
			return new PlainAuthMechanism();
		}

		public override SASLMechanismRequest GenerateMechanismRequest()
		{
			SASLMechanismRequest req = base.GenerateMechanismRequest();
			// authzid is left empty and authcid is the bare user name. User "name" with password
			// "pw" encodes "\0name\0pw".
			req.CData = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + _authenticationID.UserName + "\0" + _password));
			return req;
		}

		public override SASLPacket GenerateChallenge(SASLMechanismRequest mechReq)
		{
			string[] parts = Utility.Decode(mechReq).Split('\0');
			// Requires exactly three parts with a non-empty authcid. An empty password still
			// reaches the validator.
			if (parts.Length != 3 || parts[1].Length == 0)
				return new SASLFailureResponse(mechReq.SocketID, SASLExceptionTypeEnum.BadProtocol);

			_authenticationID = parts[1].IndexOf('@') < 0 ? new JabberID(parts[1], _domain, String.Empty) : new JabberID(parts[1]);
			// An empty authzid means acting as the authenticated identity itself.
			_authorizationID = parts[0].Length == 0 ? _authenticationID : new JabberID(parts[0]);
			Principal = _validateSecret(parts[2], _authenticationID, mechReq.SocketID);
			// The principal must be both non-null and authenticated. Anything else is
			// NotAuthorized.
			if (Principal == null || !Principal.Identity.IsAuthenticated)
				return new SASLFailureResponse(mechReq.SocketID, SASLExceptionTypeEnum.NotAuthorized);
			return new SASLSuccessResponse(mechReq.SocketID);
		}

		public JabberID AuthenticationID
		{
			get { return _authenticationID; }
		}

		public JabberID AuthorizationID
		{
			get { return _authorizationID; }
		}

		public override string FriendlyName
		{
			get { return FRIENDLY_NAME; }
		}

		public override string Name
		{
			get { return MECH_NAME; }
		}
	}
}
