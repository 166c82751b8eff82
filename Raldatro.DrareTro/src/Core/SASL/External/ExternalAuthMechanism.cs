using System;
using System.Text;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.SASL.External
{
	/// <summary>
	/// 
	/// </summary>
	[Traceable(TraceLevel.Error)]
	public sealed class ExternalAuthMechanism : AuthMechanism
	{
		#region Public Delegates
		/// <summary>
		/// A reference to a method that is invoked to determine whether an external authentication method such as
		/// TLS or SSL has succeeded, and who should be the beneficiary of this authentication.
		/// 
		/// This might be invoked at the appropriate time by the <see cref="ExternalAuthMechanism" />.
		/// </summary>
		/// <param name="sender">A reference to the external authentication meachanism being created</param>
		/// <param name="socketID">The ID of the instance of the authenticated connection</param>
		/// <param name="jid">The user under whose credentials an agent (usually a client) is operating</param>
		/// <param name="saslError">A valid SASL error condition to use in the event of failure</param>
		public delegate bool IsExternallyAuthenticatedDelegate (ExternalAuthMechanism sender, long socketID, JabberID jid, ref SASLExceptionTypeEnum saslError);
		#endregion
		#region Private Constants
		private const string FRIENDLY_NAME = "External Authentication";
		private const string MECH_NAME = "EXTERNAL";
		#endregion
		#region Private Members
		/// <summary>
		/// 
		/// </summary>
		private JabberID _authzid;
		/// <summary>
		/// 
		/// </summary>
		private IsExternallyAuthenticatedDelegate _isExternallyAuthenticated;
		#endregion

		/// <summary>
		/// 
		/// </summary>
		public ExternalAuthMechanism() 
		{
			// Priority 0 is set here for every constructor, since the others chain to this one.
			this.Priority = 0;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="authzid"></param>
		public ExternalAuthMechanism(JabberID authzid) : this()
		{
			this._authzid = authzid;
		}
		/// <summary>
		/// 
		/// </summary>
		public ExternalAuthMechanism(IsExternallyAuthenticatedDelegate externallyAuthenticatedDelegate) : this()
		{
			this._isExternallyAuthenticated = externallyAuthenticatedDelegate;
		}

		#region Inherited Methods and Properties
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override AuthMechanism CreateInstance()
		{
			return new ExternalAuthMechanism(this._isExternallyAuthenticated);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="mechReq"></param>
		/// <returns></returns>
		public override SASLPacket GenerateChallenge(SASLMechanismRequest mechReq)
		{
			// The authorization ID is stored before the empty check, so a rejected request still
			// replaces any earlier one.
			string authzid = Utility.Decode(mechReq);

			this._authzid = new JabberID(authzid);

			// An empty authorization ID fails as InvalidAuthorizationID before the callback is
			// asked.
			if (authzid.Equals(string.Empty))
			{
				return new SASLFailureResponse(mechReq.SocketID, SASLExceptionTypeEnum.InvalidAuthorizationID);
			}

			// Without a callback there is no way to check the external authentication, so the
			// request fails as NotAuthorized.
			if (_isExternallyAuthenticated == null)
			{
				return new SASLFailureResponse(mechReq.SocketID, SASLExceptionTypeEnum.NotAuthorized);
			}

			// NotAuthorized is the default failure if the callback returns false without setting
			// its own error.
			SASLExceptionTypeEnum error = SASLExceptionTypeEnum.NotAuthorized;
			if (this._isExternallyAuthenticated(this, mechReq.SocketID, this._authzid, ref error))
			{
				return new SASLSuccessResponse(mechReq.SocketID);
			}
			else
			{
				return new SASLFailureResponse(mechReq.SocketID, error);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override SASLMechanismRequest GenerateMechanismRequest()
		{
			SASLMechanismRequest mechHandshakeReq;
			mechHandshakeReq = new SASLMechanismRequest(ExternalAuthMechanism.MECH_NAME);
			// The authorization ID goes as base64 of its UTF-8 bytes; this throws if no ID was
			// set.
			byte [] cdata = Encoding.UTF8.GetBytes(this._authzid.ToString());
			mechHandshakeReq.CData = Convert.ToBase64String(cdata, 0, cdata.Length);
			return mechHandshakeReq;
		}

		/// <summary>
		/// 
		/// </summary>
		public override string FriendlyName
		{
			get { return FRIENDLY_NAME; }
		}
		/// <summary>
		/// 
		/// </summary>
		public override string Name
		{
			get { return MECH_NAME; }
		}
		#endregion

		/// <summary>
		/// 
		/// </summary>
		public JabberID AuthorizationID
		{
			get { return this._authzid; }
			set { this._authzid = value; }
		}
	}
}
