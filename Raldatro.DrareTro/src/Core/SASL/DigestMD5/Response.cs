/*
 * Holds the fields of a DIGEST-MD5 SASL response and converts them to and from comma-separated
 * key=value text, either plain or Base64 encoded. GetSASLKeyValueString writes every field in a
 * fixed order through Utility.AddKeyValuePairToArray. The Parse overloads read such text back
 * through Utility.ParseKeyValues into a fresh instance.
 */
using System;
using System.Collections;
using System.Text;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.SASL.DigestMD5
{
	/// <summary>
	/// Base class for representing the challenge as specified in RFC 2831
	/// </summary>
	public sealed class Response
	{
		#region Instance Fields
		/// <summary>
		/// Public fields named after the keys they carry; the keys serv-type and digest-uri map to
		/// servtype and digesturi.
		/// </summary>
		public string realm;
		public string username;
		public string nonce;
		public string cnonce;
		public string nc;
		public string qop;
		public string digesturi;
		public string response;
		public string charset;
		public string authzid;
		public string servtype;
		public string host;
	#endregion

		#region Construction
		/// <summary>
		/// Every field starts as an empty string rather than null.
		/// </summary>
		public Response()
		{
			this.realm = string.Empty;
			this.username = string.Empty;
			this.nonce = string.Empty;
			this.cnonce = string.Empty;
			this.nc = string.Empty;
			this.qop = string.Empty;
			this.digesturi = string.Empty;
			this.response = string.Empty;
			this.charset = string.Empty;
			this.authzid = string.Empty;
			this.servtype = string.Empty;
			this.host = string.Empty;
		}

		/// <summary>
		/// The computed response value is not taken here and stays empty until it is assigned; the
		/// other fields take the arguments as given, so a null argument leaves that field null.
		/// </summary>
		public Response(string realmIn, string usernameIn,
			string nonceIn, string cnonceIn,
			string ncIn, string qopIn,
			string digestUriIn, string charsetIn, string authzidIn,
			string servtypeIn, string hostIn)
		{
			this.realm = string.Empty;
			this.username = string.Empty;
			this.nonce = string.Empty;
			this.cnonce = string.Empty;
			this.nc = string.Empty;
			this.qop = string.Empty;
			this.digesturi = string.Empty;
			this.response = string.Empty;
			this.charset = string.Empty;
			this.authzid = string.Empty;
			this.servtype = string.Empty;
			this.host = string.Empty;

			this.realm = realmIn;
			this.username = usernameIn;
			this.nonce = nonceIn;
			this.cnonce = cnonceIn;
			this.nc = ncIn;
			this.qop = qopIn;
			this.digesturi = digestUriIn;
			this.charset = charsetIn;
			this.authzid = authzidIn;
			this.servtype= servtypeIn;
			this.host = hostIn;
		}
		#endregion

		#region Standard Methods
		public string GetEncodedSASLKeyValueString()
		{
			byte[] byteStream;

			// Encodes the key/value text as UTF-8 before Base64, so values that are not ASCII keep
			// their bytes.
			byteStream		= Encoding.UTF8.GetBytes(GetSASLKeyValueString());

			return Convert.ToBase64String(byteStream, 0, byteStream.Length);
		}


		public string GetSASLKeyValueString()
		{
			// Starts null and may grow through the ref parameter on each call below; the last
			// argument is true for the keys whose inline examples show quoted values.
			string[] keyValArray = null;

			////realm="somerealm",
			Utility.AddKeyValuePairToArray(ref keyValArray, "realm", this.realm, true);
       			
			Utility.AddKeyValuePairToArray(ref keyValArray, "username", this.username, true);
       			
			////nonce="1ztxj0Qn7m963sFT/ka7P3HH12bEVsC04SUZ604I",
			Utility.AddKeyValuePairToArray(ref keyValArray, "nonce", this.nonce, true);
       			
			////cnonce="nELYKZXLw2mhfWc4s/T3IgOtqGfJfM2zGLJvkd2p",
			Utility.AddKeyValuePairToArray(ref keyValArray, "cnonce", this.cnonce, true);
       			
			////nc=00000001,
			Utility.AddKeyValuePairToArray(ref keyValArray, "nc", this.nc, false);
       			
			////qop=auth,
			Utility.AddKeyValuePairToArray(ref keyValArray, "qop", this.qop, false);
       			
			////digest-uri="xmpp/example.com",
			Utility.AddKeyValuePairToArray(ref keyValArray, "digest-uri", this.digesturi, true);
       			
			////response=87dd142ecd13c4f771adc164725af059,
			Utility.AddKeyValuePairToArray(ref keyValArray, "response", this.response, false);
       			
			////charset=utf-8
			Utility.AddKeyValuePairToArray(ref keyValArray, "charset", this.charset, false);
       			
			Utility.AddKeyValuePairToArray(ref keyValArray, "authzid", this.authzid, true);
			Utility.AddKeyValuePairToArray(ref keyValArray, "serv-type", this.servtype, false);
			Utility.AddKeyValuePairToArray(ref keyValArray, "host", this.host, true);

			// If no pair was added, the array can still be null or empty, and an empty string is
			// returned instead.
			if(keyValArray != null && keyValArray.Length > 0)
			{
				// Pairs are joined in the order they were added, realm first and host last, with
				// commas and no spaces.
				return string.Join(",", keyValArray);
			}
			return string.Empty;
		}

		public static Response Parse(SASLResponse responsePacket)
		{
			try
			{
				// Any failure while splitting or reading keys becomes a BadProtocolSASLException
				// that carries the original message and the packet.
				return Parse(Utility.ParseKeyValues(responsePacket));
			}
			catch(Exception parsefail)
			{
				throw new BadProtocolSASLException(parsefail.Message, responsePacket);
			}
		}

		public static Response Parse(ArrayList keyValues)
		{
			Response retVal = new Response();

			// Keys are matched exactly and with case; unknown keys are ignored, and a repeated key
			// overwrites the earlier value, so realm=a followed by realm=b gives b.
			foreach(SASLKeyValue keyVal in keyValues)
			{
				switch(keyVal.Key)
				{
					case "realm": 
						retVal.realm = keyVal.Value;
						break;
					case "username":
						retVal.username = keyVal.Value;
						break;
					case "nonce":
						retVal.nonce = keyVal.Value;
						break;
					case "cnonce":
						retVal.cnonce = keyVal.Value;
						break;
					case "nc":
						retVal.nc = keyVal.Value;
						break;
					case "qop":
						retVal.qop = keyVal.Value;
						break;
					case "digest-uri":
						retVal.digesturi = keyVal.Value;
						break;
					case "response":
						retVal.response = keyVal.Value;
						break;
					case "charset":
						retVal.charset = keyVal.Value;
						break;
					case "authzid":
						retVal.authzid = keyVal.Value;
						break;
					case "serv-type":
						retVal.servtype = keyVal.Value;
						break;
					case "host":
						retVal.host = keyVal.Value;
						break;


				}
			}

			return retVal;
		}

		public static Response Parse(string keyValues)
		{
			// Unlike the packet overload, this one does not wrap exceptions raised while parsing
			// the raw text.
			return Parse(Utility.ParseKeyValues(keyValues));
		}
		#endregion
	}
}
