/*
 * Performs SCRAM-SHA-1 for both sides of a SASL exchange, keeping one exchange's state in its
 * fields. The client calls GenerateMechanismRequest, then GenerateResponse to parse the server's
 * nonce, salt and iteration count and send a proof, then ProcessSuccess to check the server
 * signature. The server calls GenerateInitialChallenge, then GenerateChallenge to check the
 * header, nonce and proof. Both sides build the same _authMessage step by step and pass it to
 * GenerateClientProofAndServerKey.
 */
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using Raldatro.DrareTro.Base;


namespace Raldatro.DrareTro.Core.SASL.SCRAM_SHA1
{
	/// <summary>
	/// Implementation of RFC 5802 Salted Challenge Response AuthenticationMechanism
	/// </summary>
	public class SCRAMSHA1AuthMechanism : AuthMechanism
	{
		/////////////////////////////////////////////////////////////////////////////////
		// Properties
		/////////////////////////////////////////////////////////////////////////////////
		#region Properties
		public override string Name
		{
			get { return MechName; }
		}

		public override string FriendlyName
		{
			get { return "SCRAM-SHA1 Authebtication"; }
		}

		public JabberID User
		{
			get { return _user; }
		}
		#endregion

		/////////////////////////////////////////////////////////////////////////////////
		// Private data members
		/////////////////////////////////////////////////////////////////////////////////
		#region Data members
		private int				_iterationCount = 0;
		private byte[]			_salt			= null;
		private string			_nonce;
		/// <summary>
		/// Accumulates the client's first message without its header, the server's challenge and
		/// the client's final message without the proof, joined by commas; both sides must build
		/// identical text or the proof and signature checks fail.
		/// </summary>
		private string			_authMessage;
		/// <summary>
		/// Server side only: the header text up to and including its second comma, compared later
		/// against the decoded c value.
		/// </summary>
		private string			_gs2Header;
		private string			_secret;
		private byte[]			_serverKey;
		private const string	MechName	= "SCRAM-SHA-1";
		private readonly JabberID		_user;
		private readonly GetUserRealmSecretDelegate	_getSecret;
		private readonly GetPrincipalDelegate		_getPrincipal;
		#endregion

		/////////////////////////////////////////////////////////////////////////////////
		// Constructor
		/////////////////////////////////////////////////////////////////////////////////
		#region Constructor


		public SCRAMSHA1AuthMechanism()
		{

		}

		/// <summary>
		/// Server-side constructor: the secret comes through getSecret during each exchange, and
		/// the principal through getPrincipal on success.
		/// </summary>
		public SCRAMSHA1AuthMechanism(JabberID user, GetPrincipalDelegate getPrincipal, GetUserRealmSecretDelegate getSecret)
		{
			_user = user;
			_getPrincipal = getPrincipal;
			_getSecret = getSecret;
		}

		public SCRAMSHA1AuthMechanism (JabberID user, string realm, string secret)
		{
			_user	= user;
			_secret	= secret;
		}

		public SCRAMSHA1AuthMechanism (JabberID user, string realm, string secret, int usagePriority)
			: this (user, realm, secret)
		{
			Priority = usagePriority;	
		}
		#endregion

		/////////////////////////////////////////////////////////////////////////////////
		// Public Methods
		/////////////////////////////////////////////////////////////////////////////////
		#region AuthMechanism implementation

		public override AuthMechanism CreateInstance()
		{
			return new SCRAMSHA1AuthMechanism();
		}


		private SASLResponse CreateResponsePacket()
		{
			return new SASLResponse(this.EncodeResponse());
		}


		/// <summary>
		/// Decodes the r, s and i parameters of the server's challenge.
		/// </summary>
		private void DecodeResponse(SASLChallengeResponse	challengePacket)
		{
			string decodedResp = Utility.Decode( challengePacket);
			// Appends the server's challenge between commas to the text set by
			// GenerateMechanismRequest.
			_authMessage = string.Format("{0},{1},", _authMessage, decodedResp);
			ArrayList keyValues = Utility.ParseKeyValues(decodedResp, false);

			if (keyValues.Count == 3)
			{
				foreach(SASLKeyValue kv in keyValues)
				{
					if (kv.Key == "r")
					{
						// The server's nonce replaces ours only if it begins with the nonce we
						// sent.
						if (kv.Value.StartsWith(_nonce, StringComparison.Ordinal))
							_nonce = kv.Value;
					}
					else if (kv.Key == "s")
					{
						_salt	= Convert.FromBase64String(kv.Value);
					}
					else if (kv.Key == "i")
					{
						_iterationCount = Int32.Parse(kv.Value);
					}
				}
			}
		}


		private string EncodeResponse()
		{
			// The c value encodes the same n,, header that GenerateMechanismRequest sent, and this
			// text without the proof must be added to _authMessage before the proof is computed.
			string encodedResp = string.Format("c={0},r={1}", Convert.ToBase64String(Encoding.UTF8.GetBytes("n,,")), _nonce);
			_authMessage += encodedResp;
	
			ProofData pd = GenerateClientProofAndServerKey();	
			_serverKey = pd.ServerKey;

			string proof = ",p=" + Convert.ToBase64String(pd.ClientProof);
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(encodedResp + proof));
		}

		public override SASLPacket GenerateChallenge(SASLResponse respPacket)
		{
			string decodedString = Encoding.UTF8.GetString( Convert.FromBase64String(respPacket.SASLResponseBas64));
			ArrayList	 keyValues = Utility.ParseKeyValues(decodedString, false);
			bool channelBindingMatch = false;
			bool nonceMatch = false;
			string proof = null;

			// Everything before this position is the part of the final message covered by the
			// proof.
			int proofIndex = decodedString.IndexOf(",p=");
			foreach(SASLKeyValue kv in keyValues)
			{
				if (kv.Key == "c")
				{
					string strPayload = Encoding.UTF8.GetString(Convert.FromBase64String(kv.Value));
					// The decoded header must equal the one saved from the first message; for
					// example, n,, matches when that message began with n,,.
					channelBindingMatch = (_gs2Header.Equals(strPayload) && strPayload[strPayload.Length- 1] == ',');
				}
				else if (kv.Key == "r")
				{
					nonceMatch = kv.Value.Equals(_nonce);
				}
				else if (kv.Key == "p")
				{
					proof = kv.Value;
					// Adds the final message minus its proof, completing the server's copy of
					// _authMessage.
					_authMessage += decodedString.Substring(0, proofIndex);
				}
			}

			_secret = this._getSecret(_user.UserName, _user.Server);
			ProofData pd = GenerateClientProofAndServerKey();	

			// All three checks must pass; a missing p value leaves proof null and fails.
			if (channelBindingMatch && nonceMatch && proof != null && proof.Equals(Convert.ToBase64String(pd.ClientProof)))
			{
				string serverSignature = GetBase64ServerSignature(pd.ServerKey);

				SASLSuccessResponse success = new SASLSuccessResponse();
				string successData = Convert.ToBase64String(Encoding.UTF8.GetBytes("v=" + serverSignature));
				success.SuccessData = successData;
				this.Principal = this._getPrincipal(this._user, true);
				return success;
			}

			return new SASLFailureResponse(respPacket.SocketID);
		}

		/// <summary>
		/// Needs _secret, _salt, _iterationCount and _authMessage to be set first; both sides call
		/// it to get matching results.
		/// </summary>
		private ProofData GenerateClientProofAndServerKey()
		{
			ProofData pd = new ProofData();
			HMACSHA1 hash = new HMACSHA1(Encoding.UTF8.GetBytes(_secret));
			SHA1CryptoServiceProvider shaCrypto = new SHA1CryptoServiceProvider();
			// The salt followed by the 32-bit big-endian integer 1 is the input to the first HMAC
			// round, keyed with the secret.
			byte[] arg = new byte[_salt.Length + 4];
			_salt.CopyTo(arg, 0);
			arg[_salt.Length]		= 0;
			arg[_salt.Length + 1]	= 0;
			arg[_salt.Length + 2]	= 0;
			arg[_salt.Length + 3]	= 1;

			byte[] prime =  hash.ComputeHash(arg);
			// samKey starts as the same array as the first round; prime is rebound to each new
			// hash result, so only samKey accumulates the XOR of every round.
			byte[] samKey = prime;

			// With 4096 iterations this runs 4095 more rounds; with a count of 1 the first round
			// is the salted key.
			for(int i = 1; i < _iterationCount; i++)
			{
				prime = hash.ComputeHash(prime);
				for(int j = 0; j < samKey.Length; j++)
				{
					samKey[j] = (byte) (samKey[j] ^ prime[j]);
				}
			}

			// Client Key and Server Key are HMACs of fixed labels keyed with the salted key; the
			// stored key is the SHA-1 of the client key.
			hash = new HMACSHA1(samKey);
			byte[] clientKey = hash.ComputeHash(Encoding.UTF8.GetBytes("Client Key"));
			pd.ServerKey = hash.ComputeHash(Encoding.UTF8.GetBytes("Server Key"));
			byte[] storeKey = shaCrypto.ComputeHash( clientKey );

			hash = new HMACSHA1(storeKey);
			byte[] sig = hash.ComputeHash(Encoding.UTF8.GetBytes(_authMessage));

			// Generate proof
			pd.ClientProof = clientKey;
    
			// The client key array itself becomes the proof, XORed byte by byte with the signature
			// over _authMessage.
			for(int i = 0; i < clientKey.Length; i++)
			{
				pd.ClientProof[i] = (byte) (pd.ClientProof[i] ^ sig[i]);
			}

			return pd;
		}

		public SASLChallengeResponse GenerateInitialChallenge (SASLMechanismRequest mechRequest)
		{
			string payload = Encoding.UTF8.GetString(Convert.FromBase64String(mechRequest.CData));

			// Skips two commas to split off the header: for n,,n=user,r=abc the header is n,, and
			// _authMessage becomes n=user,r=abc.
			int	indexer = payload.IndexOf(',') + 1;
			indexer = payload.IndexOf(',', indexer) + 1;
			_authMessage = payload.Substring(indexer);
			_gs2Header = payload.Substring(0, indexer);
			ArrayList keyValues = Utility.ParseKeyValues(payload, false);
			int keyValueIndex = 0;
			SASLKeyValue kv = keyValues[keyValueIndex++] as SASLKeyValue;

			// Only the n and y flags are accepted; any other flag throws.
			if (kv.Key != "n" && kv.Key != "y")
			{
				throw new BadProtocolSASLException("channel binding not supported");
			}

			kv = keyValues[keyValueIndex] as SASLKeyValue;
			if (kv.Key == "a")
			{
				// Ignore authzid for now
				keyValueIndex++;
			}

			while(keyValueIndex < keyValues.Count)
			{
				kv = keyValues[keyValueIndex] as SASLKeyValue;
				if (kv.Key == "n")
				{
					// If there's a username in the challenge, just use it.
					// Else, use the JID's user name. This should only be the case from a mod_legacy_auth which
					// has the user name in the JID uesrname.
					if (!string.IsNullOrEmpty(kv.Value))
					{
						// Undoes the name escaping, so a=2Cb becomes a,b.
						kv.Value = kv.Value.Replace("=2C", ",");
						kv.Value = kv.Value.Replace("=3D", "=");
						_user.UserName = kv.Value;
					}
				}
				else if (kv.Key == "r")
				{
					_nonce = kv.Value;
				}
				keyValueIndex++;
			}

			// The client must echo this extended nonce exactly in its final message.
			_nonce += GetNonce(16);
			_salt = new byte[16];
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(_salt);
			}
			_iterationCount = 4096;
	
			string newPayload = string.Format("r={0},s={1},i={2}", _nonce, Convert.ToBase64String(_salt), _iterationCount);
			_authMessage = string.Format("{0},{1},", _authMessage, newPayload);
	
			return new SASLChallengeResponse(Convert.ToBase64String(Encoding.UTF8.GetBytes(newPayload)));
		}

		public override SASLMechanismRequest GenerateMechanismRequest()
		{
			SASLMechanismRequest req = base.GenerateMechanismRequest();
			// Starts a new exchange by resetting the nonce and _authMessage, so this must be
			// called before GenerateResponse.
			_nonce		= GetNonce(16);
			string cdata = string.Format("n={0},r={1}", _user.UserName, _nonce);
			_authMessage = cdata;
			cdata = ("n,," + cdata);
			cdata = Convert.ToBase64String( Encoding.UTF8.GetBytes(cdata) );
			req.CData = cdata;
			return req;
		}

		public override SASLPacket GenerateResponse(SASLChallengeResponse challengePacket)
		{
			this.DecodeResponse(challengePacket);
			return this.CreateResponsePacket();
		}

		private string GetBase64ServerSignature(byte[] serverKey)
		{
			HMACSHA1 hash = new HMACSHA1(serverKey);
			return Convert.ToBase64String(hash.ComputeHash( Encoding.UTF8.GetBytes(_authMessage)));
		}

		private string GetNonce(int length)
		{
			char[] chars = new char[length];
			byte[] randomByte = new byte[1];
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
			{
				for(int i = 0; i < chars.Length; i++)
				{
					chars[i] = ',';
				}
				for(int i = 0; i < chars.Length; i++)
				{
					do
					{
						rng.GetBytes(randomByte);
						// Maps each random byte into ASCII 33 to 126: byte 11 gives 44, a comma,
						// which is drawn again, and byte 200 gives 33+12=45, a hyphen.
						chars[i] = Convert.ToChar(33 + randomByte[0] % 94);
					} while (chars[i] == ',' || chars[i] == '"');
				}
			}
			return new string(chars);

		}

		public override bool ProcessSuccess(SASLSuccessResponse successPacket)
		{
			bool success = false;

			string decodedString = Encoding.UTF8.GetString( Convert.FromBase64String(successPacket.SuccessData));
			ArrayList	keyValues = Utility.ParseKeyValues(decodedString, false);
			if (keyValues.Count == 1)
			{
				SASLKeyValue kv = keyValues[0] as SASLKeyValue;
				if (kv != null && kv.Key == "v")
				{
					// The signature is recomputed from the server key saved in EncodeResponse and
					// compared in base64.
					success = GetBase64ServerSignature(_serverKey).Equals(kv.Value);
				}
			}

			return success;
		}

		#endregion

		/////////////////////////////////////////////////////////////////////////////////
		// Helper Types
		/////////////////////////////////////////////////////////////////////////////////
		#region Data members

		private struct ProofData
		{
			public byte[] ClientProof;
			public byte[] ServerKey;

		}

		#endregion
	}

}
