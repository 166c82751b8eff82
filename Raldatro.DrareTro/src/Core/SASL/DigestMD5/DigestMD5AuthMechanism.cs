#region Using directives

using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Microsoft.Win32;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;

#endregion

namespace Raldatro.DrareTro.Core.SASL.DigestMD5
{
	/// <summary>
	/// Represents an Digest MD5 authentication mechanism for an XMPP client
	/// </summary>
	[Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Info)]
	public sealed class DigestMD5AuthMechanism : AuthMechanism
	{
		#region Private Constants

		private const string ALGORITHM = "md5-sess";
		private const string CHARSET = "utf-8";
		private const string MECH_NAME = "DIGEST-MD5";
		private const string NC = "00000001";
		private const string QOP = "auth";
		private const string SERV_TYPE = "xmpp";

		#endregion

		#region Private Static Members
		private static readonly byte[] _secretColon = ASCIIEncoding.ASCII.GetBytes(":");
		private static readonly byte[] _authColon = ASCIIEncoding.ASCII.GetBytes("AUTHENTICATE:");
		private static readonly byte[] _colon = ASCIIEncoding.ASCII.GetBytes(":");
		#endregion

		#region Private Members

		private DigestMD5AuthState _authState = DigestMD5AuthState.NotStarted;
		private Challenge _firstChallenge;
		private GetPrincipalDelegate _getPrincipal;
		private GetUserRealmSecretMD5HashStringDelegate _getUserRealmSecretMD5HashString;
		private string _realm;
		private string _secret;
		private Response _serverKeyValues;
		private JabberID _user;

		#endregion

		/// <summary>
		/// Creates an unitialized DigestMD5AuthMechanism instance.  Priority is set to 0.
		/// </summary>
		public DigestMD5AuthMechanism()
		{
			Priority = 0;
		}

		/// <summary>
		/// Creates an DigestMD5AuthMechanism instance using the supplied params
		/// </summary>
		/// <param name="user">user name for authenticating</param>
		/// <param name="realm">The realm name of the jabber server</param>
		/// <param name="secret"></param>
		public DigestMD5AuthMechanism(JabberID user, string realm, string secret)
			: this()
		{
			_user = user;
			_realm = realm;
			_secret = secret;
		}

		/// <summary>
		/// Creates an DigestMD5AuthMechanism instance using the supplied params
		/// </summary>
		/// <param name="realm">The realm name of the jabber server</param>
		/// <param name="GetPrincipal"></param>
		/// <param name="GetUserHash">A function that takes a username and realm, and returns an MD5Hash of the concatenation of the username,
		/// a colon, the realm, a colon, and the secret.  This has will then be used to validate the client.</param>
		public DigestMD5AuthMechanism(string realm, GetPrincipalDelegate GetPrincipal, GetUserRealmSecretMD5HashStringDelegate GetUserHash)
		{
			Priority = 0;
			_realm = realm;
			_getPrincipal = GetPrincipal;
			_getUserRealmSecretMD5HashString = GetUserHash;
		}

		
		/// <summary>
		/// Creates an DigestMD5AuthMechanism instance using the supplied params
		/// </summary>
		/// <param name="user">user name for authenticating</param>
		/// <param name="realm">The realm name of the jabber server</param>
		/// <param name="secret"></param>
		/// <param name="usagePriority">priority of authentication method</param>
		public DigestMD5AuthMechanism(JabberID user, string realm, string secret, int usagePriority)
			: this(user, realm, secret)
		{
			Priority = usagePriority;
		}

		/// <summary>
		/// Creates an instance of the same class as the instance that the method is called on.
		/// </summary>
		/// <returns></returns>
		public override AuthMechanism CreateInstance()
		{
			return new DigestMD5AuthMechanism();
		}

		private static byte[] ConcatUserRealmSecretAsBytes(string user, string realm, string secret)
		{
			byte[] u = ASCIIEncoding.UTF8.GetBytes(user.ToLower());
			byte[] r = ASCIIEncoding.ASCII.GetBytes(realm.ToLower());
			byte[] s = ASCIIEncoding.UTF8.GetBytes(secret);
			int totalLength = u.Length + _secretColon.Length + r.Length + _secretColon.Length + s.Length;

			MemoryStream ms = new MemoryStream(totalLength);
			ms.Write(u, 0, u.Length);
			ms.Write(_secretColon, 0, _secretColon.Length);
			ms.Write(r, 0, r.Length);
			ms.Write(_secretColon, 0, _secretColon.Length);
			ms.Write(s, 0, s.Length);
			ms.Flush();
			return ms.ToArray();
		}

		private SASLChallengeResponse CreateInitialDigestChallenge()
		{
			Challenge challenge = new Challenge();
			challenge.realms.Add(_realm);
			challenge.nonce = Guid.NewGuid().ToString("N");
			challenge.algorithm = ALGORITHM;
			challenge.charset = CHARSET;
			challenge.qop = QOP;

			_firstChallenge = challenge;

			SASLChallengeResponse response = new SASLChallengeResponse(challenge.GetEncodedSASLKeyValueString());
			_authState = DigestMD5AuthState.CreatedFirstChallenge;

			return response;
		}

		private SASLResponse CreateInitialDigestResponse(Challenge challengeData)
		{
			Response dataResponse = null;
			string cnonce = GenerateCnonceValue();

			// DigestURI required here
			string digestUri = string.Format("{0}/{1}", SERV_TYPE, _realm);

			if (Raldatro.Trace.WTrace.TraceEnabled)
				Raldatro.Trace.WTrace.TraceInfo("Client", MyType, "Creating Digest MD5 hash for user '{0}' on realm '{1}'", _user.UserName, _realm);

			//The first response must include the realm, which is what we (later) use to identify the user
			dataResponse = new Response(_realm, _user.UserName, challengeData.nonce, cnonce, NC, QOP, digestUri, CHARSET, string.Empty, SERV_TYPE, _realm);
			dataResponse.response = GenerateResponseHash(dataResponse, false);

			if (Raldatro.Trace.WTrace.TraceEnabled)
				Raldatro.Trace.WTrace.TraceVerbose("Client", MyType, "Sending the following digest key-value pairs to '{0}': '{1}'", _realm, dataResponse.GetSASLKeyValueString());

			SASLResponse response = new SASLResponse(dataResponse.GetEncodedSASLKeyValueString());
			_authState = DigestMD5AuthState.CreatedFirstResponse;
			return response;
		}

		private SASLPacket CreateSecondDigestChallenge(Response digResponse)
		{
			JabberID jUserID = new JabberID(digResponse.username, digResponse.realm, string.Empty);

			//Set the user from the first response
			_user = jUserID;
			string digestUri = string.Format("{0}/{1}", SERV_TYPE, _realm);
			Response ourGeneratedHashResponse = new Response(_realm, _user.UserName, _firstChallenge.nonce, digResponse.cnonce, digResponse.nc, QOP, digestUri, digResponse.charset, digResponse.authzid, digResponse.servtype, _realm);
			_serverKeyValues = ourGeneratedHashResponse;

			string myHash = GenerateResponseHash(ourGeneratedHashResponse, false);

			if(digResponse.response.Equals(myHash))
			{
				this.Principal = _getPrincipal(jUserID, true);

				Challenge authSuccessChallenge = new Challenge();
				authSuccessChallenge.rspauth = GenerateResponseHash(_serverKeyValues, true);

				SASLChallengeResponse digestResponseSent = new SASLChallengeResponse(authSuccessChallenge.GetEncodedSASLKeyValueString()); 
				_authState = DigestMD5AuthState.CreatedSecondChallengeAuthSuccessful;

				return digestResponseSent;

			}
			else
			{
				SASLFailureResponse failureResponse = new SASLFailureResponse(SASLExceptionTypeEnum.NotAuthorized);
				_authState = DigestMD5AuthState.CreatedSecondChallengeAuthFail;

				return failureResponse;
			}
		}

		private SASLResponse CreateSecondDigestResponse(Challenge challengeData)
		{
			_authState = DigestMD5AuthState.CreatedSecondResponse;
			return new SASLResponse();
		}

		private SASLPacket CreateThirdDigestChallenge()
		{
			SASLSuccessResponse resp = new SASLSuccessResponse();
			_authState = DigestMD5AuthState.CreatedThirdChallenge;
			return resp;
		}

		/// <summary>
		/// Creates a digest md5 hash appropriate for using with this DigestMD5 implementation.  The hash is constructed as follows:  
		/// username + ":" + realm + ":" + secret
		/// and then MD5 encoded
		/// This hash may be lower or upper case -- Any hash from any source will be used to calculate the session key, given the correct username, realm, and password are sent when authenticating.
		/// </summary>
		/// <param name="user">user</param>
		/// <param name="realm">realm</param>
		/// <param name="secret">secret</param>
		public static byte[] CreateUserRealmSecretHashAsBytes(String user, String realm, String secret)
		{
			return Utility.GetMD5Hash(ConcatUserRealmSecretAsBytes(user, realm, secret));
		}

		/// <summary>
		/// Creates a digest md5 hash appropriate for using with this DigestMD5 implementation.  The resulting hash (32 characters) is returned as a string containing only hexadecimal characters.  The hash is constructed as follows:  
		/// username + ":" + realm + ":" + secret
		/// and then MD5 encoded
		/// This hash may be lower or upper case -- Any hash from any source will be used to calculate the session key, given the correct username, realm, and password are sent when authenticating.
		/// </summary>
		/// <param name="user">user</param>
		/// <param name="realm">realm</param>
		/// <param name="secret">secret</param>
		/// <returns></returns>
		public static string CreateUserRealmSecretHashAsHexString(String user, String realm, String secret)
		{
			return Utility.GetMD5HashAsHexString(ConcatUserRealmSecretAsBytes(user, realm, secret));
		}

		/// <summary>
		/// Given the client's response to our initial digest challenge, the packet to be sent back to the client is generated.  
		/// This can be either a challenge for the most part, or occasionally a response that status or failure as well as the end
		/// of the authentication process.
		/// </summary>
		/// <param name="responsePacket"></param>
		/// <returns></returns>
		public override SASLPacket GenerateChallenge(SASLResponse responsePacket)
		{
			Response digResponse = Response.Parse(responsePacket);
			SASLPacket challenge;

			//First check the response for validity
			try
			{
				ValidateResponse(digResponse);
			}
			catch(SASLException sxp)
			{
				if(Trace.WTrace.TraceEnabled)
					Trace.WTrace.TraceError("Server", MyType, "Error validating response from client: {0}", sxp.Message);
				return new SASLFailureResponse(sxp);
			}
			catch(InvalidOrIncompleteResponseException invRespEx)
			{
				if(Trace.WTrace.TraceEnabled)
					Trace.WTrace.TraceError("Server", MyType, "Error validating response from client: {0}", invRespEx.Message);
				//If this is raised that the server sent us a bare response or somehow garbled, so fire off a SASL-Bad-Protocol message
				return new SASLFailureResponse(SASLExceptionTypeEnum.BadProtocol);
			}
			catch(Exception ex)
			{
				if(Trace.WTrace.TraceEnabled)
					Trace.WTrace.TraceError("Server", MyType, "Error validating response from client: {0}", ex.Message);
				return new SASLFailureResponse(SASLExceptionTypeEnum.Aborted);
			}

			//Then dispatch the response to the appropriate builder (challenge or response) based on the current state.
			try
			{
				challenge = null;
				switch (_authState)
				{
					case DigestMD5AuthState.CreatedFirstChallenge:
						challenge = CreateSecondDigestChallenge(digResponse);
						break;
					case DigestMD5AuthState.CreatedSecondChallengeAuthSuccessful:
						challenge = CreateThirdDigestChallenge();
						break;
				}
				return challenge;
			}
			catch (Exception ex)
			{
				if (Trace.WTrace.TraceEnabled)
					Trace.WTrace.TraceError("Server", MyType, "Error handling response from client: {0}", ex.Message);
				throw;
			}
		}

		private string GenerateCnonceValue()
		{
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// Generates the initial challenge to the client -- the response to it by the client is passed to <see cref="GenerateChallenge"/>.  
		/// </summary>
		/// <returns></returns>
		public SASLChallengeResponse GenerateInitialChallenge()
		{
			if ((_realm == null) || (_realm.Equals(string.Empty)))
			{
				throw new NullReferenceException("Realm cannot be null.");
			}

			return CreateInitialDigestChallenge();
		}

		/// <summary>
		/// Returns a SASL mechanism request for this authentication method.
		/// </summary>
		/// <returns></returns>
		public override SASLMechanismRequest GenerateMechanismRequest()
		{
			_authState = DigestMD5AuthState.GeneratedMechanismRequest;
			return base.GenerateMechanismRequest();
		}

		/// <summary>
		/// Generates the response to be sent to the server based on a challenge passed from the server.
		/// </summary>
		/// <param name="challengePacket"></param>
		/// <returns></returns>
		public override SASLPacket GenerateResponse(SASLChallengeResponse challengePacket)
		{
			// Parse the challenge
			Challenge challengeData;

			challengeData = Challenge.Parse(challengePacket);

			ValidateChallenge(challengeData);

			switch (_authState)
			{
				case DigestMD5AuthState.GeneratedMechanismRequest:
					return CreateInitialDigestResponse(challengeData);
				case DigestMD5AuthState.CreatedFirstResponse:
					return CreateSecondDigestResponse(challengeData);

			}
			return null;

		}

		/// <summary>
		/// Generates a response hash given a response and returns the string of the hash.
		/// </summary>
		/// <param name="responseData"></param>
		/// <param name="rspAuthMode"></param>
		/// <returns></returns>
		private string GenerateResponseHash(Response responseData, bool rspAuthMode)
		{
			byte[] nonceB = ASCIIEncoding.ASCII.GetBytes(responseData.nonce);
			byte[] cnonceB = ASCIIEncoding.ASCII.GetBytes(responseData.cnonce);
			byte[] authzidB = ASCIIEncoding.UTF8.GetBytes(responseData.authzid.ToLower());
			byte[] ncB = ASCIIEncoding.ASCII.GetBytes(responseData.nc);
			byte[] qopB = ASCIIEncoding.ASCII.GetBytes(responseData.qop);
			byte[] digestURIB = ASCIIEncoding.UTF8.GetBytes(responseData.digesturi);
			byte[] userRealmSecretHash = null;

			//If we already know the secret, compute as normal
			if (_secret == null)
			{
				userRealmSecretHash = Utility.ConvertMD5StringToBytes(_getUserRealmSecretMD5HashString(responseData.username.ToLower(), responseData.realm.ToLower()));
			}
			else //However, not all implementations have the secret, and one cannot obtain it from uniDirectional hashing because... its a uniDirectional hash!
			{
				userRealmSecretHash = CreateUserRealmSecretHashAsBytes(responseData.username, responseData.realm, this._secret);
			}

			int a1Length = 0;

			if (authzidB.Length == 0)
			{
				a1Length = userRealmSecretHash.Length + _colon.Length + nonceB.Length +
						_colon.Length + cnonceB.Length;
			}
			else
			{
				a1Length = userRealmSecretHash.Length + _colon.Length + nonceB.Length +
						 _colon.Length + cnonceB.Length + _colon.Length + authzidB.Length;
			}

			MemoryStream a1 = new MemoryStream(a1Length);

			a1.Write(userRealmSecretHash, 0, userRealmSecretHash.Length);
			a1.Write(_colon, 0, _colon.Length);
			a1.Write(nonceB, 0, nonceB.Length);
			a1.Write(_colon, 0, _colon.Length);
			a1.Write(cnonceB, 0, cnonceB.Length);
			if (authzidB.Length > 0)
			{
				a1.Write(_colon, 0, _colon.Length);
				a1.Write(authzidB, 0, authzidB.Length);
			}
			a1.Flush();

			byte[] a1B = a1.ToArray();

			//if rspAuth, the a2 string is just prefixed by a ":", which is used when generating rspAuthValue for
			//the final response to the client.
			int a2Length = 0;
			MemoryStream a2 = null;
			if (rspAuthMode)
			{
				a2Length = _colon.Length + digestURIB.Length;
				a2 = new MemoryStream(a2Length);
				a2.Write(_colon, 0, _colon.Length);
				a2.Write(digestURIB, 0, digestURIB.Length);
			}
			else //Otherwise, it is prefixed by an "AUTHENTICATE:" so that one can be certain it is the second challenge hash from the client (rather than the server).
			{
				a2Length = _authColon.Length + digestURIB.Length;
				a2 = new MemoryStream(a2Length);
				a2.Write(_authColon, 0, _authColon.Length);
				a2.Write(digestURIB, 0, digestURIB.Length);
			}
			a2.Flush();
			byte[] a2B = a2.ToArray();

			string ha1 = Utility.GetMD5HashAsHexString(a1B);
			string ha2 = Utility.GetMD5HashAsHexString(a2B);

			byte[] bha1 = ASCIIEncoding.ASCII.GetBytes(ha1);
			byte[] bha2 = ASCIIEncoding.ASCII.GetBytes(ha2);

			int responseInputLength = bha1.Length + _colon.Length + nonceB.Length +
			        _colon.Length + ncB.Length +
			        _colon.Length + cnonceB.Length +
			        _colon.Length + qopB.Length +
			        _colon.Length + bha2.Length;
			MemoryStream ms = new MemoryStream(responseInputLength);

			ms.Write(bha1, 0, bha1.Length);
			ms.Write(_colon, 0, _colon.Length);
			ms.Write(nonceB, 0, nonceB.Length);
			ms.Write(_colon, 0, _colon.Length);
			ms.Write(ncB, 0, ncB.Length);
			ms.Write(_colon, 0, _colon.Length);
			ms.Write(cnonceB, 0, cnonceB.Length);
			ms.Write(_colon, 0, _colon.Length);
			ms.Write(qopB, 0, qopB.Length);
			ms.Write(_colon, 0, _colon.Length);
			ms.Write(bha2, 0, bha2.Length);

			ms.Flush();

			string responseHash = Utility.GetMD5HashAsHexString(ms.ToArray());

			if (Trace.WTrace.TraceEnabled)
				Trace.WTrace.TraceVerbose("", this.MyType, "Calculating Digest MD5 Hash for user {0} on domain {1}. ha1 computed", responseData.username, responseData.realm);
			if (Trace.WTrace.TraceEnabled)
				Trace.WTrace.TraceVerbose("", this.MyType, "Calculating Digest MD5 Hash for user {0} on domain {1}. ha2={2}", responseData.username, responseData.realm, ha2);
			if (Trace.WTrace.TraceEnabled)
				Trace.WTrace.TraceVerbose("", this.MyType, "Calculating Digest MD5 Hash for user {0} on domain {1}. z={2}", responseData.username, responseData.realm, responseHash);
			return responseHash;
		}

		/// <summary>
		/// Generates the rspAuth response value sent to the client to indicate that the client is properly authenticated.
		/// </summary>
		/// <returns></returns>
		private string GenerateRspAuthValue()
		{
			return GenerateResponseHash(_serverKeyValues, true);
		}

		/// <summary>
		/// Validates the response challenge to make sure there is no errors with various elements
		/// Also verifies that the response passed is a server challenge of some kind
		/// </summary>
		/// <param name="algorithm"></param>
		/// <returns></returns>
		private void ValidateAlgorithm(string algorithm)
		{
			if (algorithm.Length == 0)
			{
				throw new InvalidOrIncompleteChallengeException("algorithm was not sent by server.");
			}
			//and that's it.  Supporting multiple algorithms is kinda ridiculous right now, so i strongly doubt anyone would write a server that required all of them
		}

		/// <summary>
		/// Detects any and all errors in the challenge from the client
		/// </summary>
		/// <param name="challengeData"></param>
		private void ValidateChallenge(Challenge challengeData)
		{
			if (this._authState == DigestMD5AuthState.GeneratedMechanismRequest)
			{
				ValidateRealm(challengeData.realms);
				ValidateNonce(challengeData.nonce);
				ValidateQop(challengeData.qop);
				ValidateCharset(challengeData.charset);
				ValidateAlgorithm(challengeData.algorithm);
			}
			else if (this._authState == DigestMD5AuthState.CreatedFirstResponse)
			{
				ValidateRspAuth(challengeData.rspauth);
			}
		}

		/// <summary>
		/// Validates that the character set of the response, if passed, is valid
		/// </summary>
		/// <param name="charset"></param>
		private void ValidateCharset(string charset)
		{
			//optional from server
			if ((charset.Length != 0) && (!charset.ToLower().Equals(CHARSET)))
			{
				throw new InvalidOrIncompleteChallengeException("Unsupported charset '" + charset + "' requested by server.");
			}
		}

		/// <summary>
		/// Validates an initial nonce sent by the client, to verify the client could respond later.  
		/// </summary>
		/// <param name="nonce"></param>
		private void ValidateNonce(string nonce)
		{
			if (nonce.Length == 0)
			{
				throw new InvalidOrIncompleteChallengeException("nonce was not sent by server.");
			}
			//nothing to do here -- avoid a lot of nasty overhead
		}


		/// <summary>
		/// Validates that the qop field contains a sane request string from the server.  
		/// </summary>
		/// <param name="qop"></param>
		private void ValidateQop(string qop)
		{
			if (qop.IndexOf(QOP) < 0)
			{
				throw new InvalidOrIncompleteChallengeException("Qop 'auth' not found in qop string received from server: '" + qop + "'.");
			}
		}

		/// <summary>
		/// Validates the realm string to verify the existence of this instance's realm
		/// </summary>
		/// <param name="realms"></param>
		private void ValidateRealm(ArrayList realms)
		{
			if (realms.Count > 0)
			{
				bool found = false;
				foreach (string realm in realms)
				{
					if (realm.Equals(_realm))
					{
						found = true;
						break;
					}
				}
				if (found == false)
					throw new RealmNotSupportedByServerException(_realm, realms);
			}
		}

		/// <summary>
		/// Detects any and all errors with the response packet from the client
		/// </summary>
		/// <param name="responseData"></param>
		private void ValidateResponse(Response responseData)
		{
			if (_authState == DigestMD5AuthState.CreatedFirstChallenge)
			{
				ValidateResponseUsername(responseData.username);
				ValidateResponseRealm(responseData.realm);
				ValidateResponseNonce(responseData.nonce);
				ValidateResponseCNonce(responseData.cnonce);
				ValidateResponseNC(responseData.nc);
				ValidateResponseServType(responseData.servtype);
				ValidateResponseHost(responseData.host);
				ValidateResponseDigestURI(responseData.digesturi);
				ValidateResponseResponse(responseData.response);
				ValidateResponseCharset(responseData.charset);
				ValidateResponseAuthzid(responseData.authzid);
			}
		}

		private void ValidateResponseAuthzid(string authzid)
		{
			//optional, but we need to make sure to set what the user is (and entity is) when they want to log in as someone else
			//named for by their authzid.  this may be in the future, of course.
			// should be valid as a jabberid, which means the username has to be valid on this server
			if (authzid.Length > 0)
			{
				try
				{
					JabberID jid = new JabberID(authzid);
				}
				catch (Exception px)
				{
					throw new InvalidAuthorizationIDSASLException("Invalid Authzid");
				}
			}

		}

		/// <summary>
		/// Validates character set sent by the client
		/// </summary>
		/// <param name="charset"></param>
		private void ValidateResponseCharset(string charset)
		{
			//this step can and often is ignored.
			// this should be utf-8, display an error if its set and isn't utf8 -- its optional
			if ((charset.Length > 0) && (!charset.ToLower().Equals(CHARSET)))
			{
				throw new InvalidOrIncompleteResponseException("Unsupported charset '" + charset + "' requested by client.");
			}
		}

		/// <summary>
		/// Verifies that the client's challenge qop sent includes a valid cnonce value
		/// </summary>
		/// <param name="cnonce"></param>
		private void ValidateResponseCNonce(string cnonce)
		{
			if (cnonce.Length == 0)
			{
				throw new InvalidOrIncompleteResponseException("cnonce was not sent by client.");
			}
			//nothing to do -- ignored for now, just used as a numeric field
		}

		/// <summary>
		/// Verifies the digest URI in the response
		/// </summary>
		/// <param name="digesturi"></param>
		private void ValidateResponseDigestURI(string digesturi)
		{

			if (digesturi.Length == 0)
			{
				throw new InvalidOrIncompleteResponseException("digest-uri was not sent by client.");
			}

			string digestUri = string.Format("{0}/{1}", SERV_TYPE, _realm);

			if (!digestUri.Equals(digesturi))
			{
				throw new InvalidRealmSASLException("digesturi '" + digesturi + "' sent by client does not match the digesturi '" + digestUri + "' of the server.");
			}
		}

		/// <summary>
		/// Verifies the host name sent in the response
		/// </summary>
		/// <param name="host"></param>
		private void ValidateResponseHost(string host)
		{
			//should be optional, or if set, the valid is that the remaining string after "@"
			// in the serv-host or digest-uri MUST match the literal, case sensititve,
			// contents of the service name, as defined in section 2 of RFC 3920 [XMPP-CORE].
			if ((host.Length > 0) && (!host.Equals(_realm)))
			{
				throw new InvalidRealmSASLException("host '" + host + "' sent by client does not match specified host name '" + _realm + "' of the server.");
			}
		}

		/// <summary>
		/// Validates the nc sent in the challenge response from the client -- we do not yet support success or failure responses.
		/// </summary>
		/// <param name="nc"></param>
		private void ValidateResponseNC(string nc)
		{
			if (nc.Length == 0)
			{
				throw new InvalidOrIncompleteResponseException("nc was not sent by client.");
			}
			//What validation exists here that could matter?  none! if its not 00000001 then we just punt
			if (!nc.Equals(NC))
			{
				throw new InvalidOrIncompleteResponseException("nc was out of sequence. received '" + nc + "', expected '00000001'");
			}
		}


		/// <summary>
		/// Validates the nonce sent in the client challenge
		/// </summary>
		/// <param name="nonce"></param>
		private void ValidateResponseNonce(string nonce)
		{
			if (nonce.Length == 0)
			{
				throw new InvalidOrIncompleteResponseException("nonce was not sent by client.");
			}

			// values must match
			if (!nonce.Equals(_firstChallenge.nonce))
			{
				throw new InvalidOrIncompleteResponseException("nonce '" + nonce + "' sent by client does not match nonce '" + _firstChallenge.nonce + "' specified by server.");
			}
			//it's a direct response back to our nonce accepting it, so we are safe right now.
		}

		/// <summary>
		/// Validates the realm sent by the client in the initial response to our first challenge
		/// </summary>
		/// <param name="realm"></param>
		private void ValidateResponseRealm(string realm)
		{
			//must match server ours
			if (realm.Length == 0)
			{
				throw new InvalidOrIncompleteResponseException("realm was not sent by client.");
			}

			if (!realm.Equals(_realm))
			{
				throw new InvalidRealmSASLException("realm '" + realm + "' sent by client does not match realm '" + _realm + "' specified by server.");
			}
		}

		/// <summary>
		/// Validates the response hash sent by the client to make sure that things aren't broken.
		/// </summary>
		/// <param name="response"></param>
		private void ValidateResponseResponse(string response)
		{
			if (response.Length == 0)
			{
				throw new InvalidOrIncompleteResponseException("response hash was not sent by client.");
			}
			if (response.Length != 32)
			{
				throw new InvalidOrIncompleteResponseException("response hash was not the correct size.");
			}
		}
		/// <summary>
		/// Validates the serv-type sent in the initial challenge response from the client -- per rfc3920, must be "xmpp" for this.
		/// </summary>
		/// <param name="servType"></param>
		private void ValidateResponseServType(string servType)
		{
			//MUST be xmpp.
			if ((servType.Length > 0) && (!servType.Equals(SERV_TYPE)))
			{
				throw new InvalidOrIncompleteResponseException("serv-type was not valid. received '" + servType + "', expected 'xmpp'");
			}
		}


		/// <summary>
		/// Validates the username sent in the client's initial response to our first challenge
		/// </summary>
		/// <param name="username"></param>
		private void ValidateResponseUsername(string username)
		{
			//should be required, and should be valid for the remote server it auths against
			if (username.Length == 0)
			{
				throw new InvalidOrIncompleteResponseException("username was not sent by client.");
			}
		}

		/// <summary>
		/// Validates rspauth sent by the server - paranoid
		/// </summary>
		/// <param name="rspauth"></param>
		private void ValidateRspAuth(string rspauth)
		{
			//should be required, and needs to be exactly what we computed
			if (rspauth.Length == 0)
			{
				throw new InvalidOrIncompleteChallengeException("rspauth was not sent by server.");
			}
		}
		#region Properties

		/// <summary>
		/// Returns the friendly name for the mechanism
		/// </summary>
		public override string FriendlyName
		{
			get { return "Digest MD5 Authentication"; }
		}


		/// <summary>
		/// Returns the sasl mechanism name for the instance
		/// </summary>
		public override string Name
		{
			get { return MECH_NAME; }
		}

		/// <summary>
		/// Sets or gets the realm property
		/// </summary>
		public string Realm
		{
			get { return _realm; }
			set { _realm = value; }
		}
		/// <summary>
		/// Sets or gets the secret property
		/// </summary>
		public string Secret
		{
			get { return _secret; }
			set { _secret = value; }
		}
		/// <summary>
		/// Sets or gets the user property
		/// </summary>
		public JabberID User
		{
			get { return _user; }
			set { _user = value; }
		}
		#endregion

		/// <summary>
		/// States of the DIGEST-MD5 authentication exchange
		/// </summary>
		private enum DigestMD5AuthState
		{
			/// <summary>
			/// Authentication mechanism not yet initialized
			/// </summary>
			NotStarted,
			/// <summary>
			/// An error previously occurred with this auth instance
			/// </summary>
			ErrorOccurred,
			/// <summary>
			/// Generated RequestSASLMechanism packet, but no challenges or responses created
			/// </summary>
			GeneratedMechanismRequest,
			/// <summary>
			/// First DIGEST-MD5 response was generated
			/// </summary>
			CreatedFirstResponse,
			/// <summary>
			/// Second DIGEST-MD5 response was generated, after the first digest challenge from the server
			/// </summary>
			CreatedSecondResponse,
			/// <summary>
			/// First DIGEST-MD5 challenge was generated.
			/// </summary>
			CreatedFirstChallenge,
			/// <summary>
			/// Second DIGEST-MD5 challenge was created, authentication successful.
			/// </summary>
			CreatedSecondChallengeAuthSuccessful,
			/// <summary>
			/// Second DIGEST-MD5 challenge was created, authentication failed.
			/// </summary>
			CreatedSecondChallengeAuthFail,
			/// <summary>
			/// Third DIGEST-MD5 challenge was created
			/// </summary>
			CreatedThirdChallenge,
			/// <summary>
			/// Authentication process has been successfully completed
			/// </summary>
			Authenticated
		}
	}
}
