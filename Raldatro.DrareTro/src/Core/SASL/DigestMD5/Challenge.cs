/*
 * Holds the fields of a DIGEST-MD5 challenge. It writes them out as a comma-joined key-value
 * string, which can also be given as Base64, and Parse fills them back in from a
 * SASLChallengeResponse.
 */
using System;
using System.Collections;
using System.Text;

namespace Raldatro.DrareTro.Core.SASL.DigestMD5
{
	/// <summary>
	/// A DIGEST-MD5 challenge of the SASL exchange.
	/// </summary>
	public sealed class Challenge
	{
		public ArrayList realms = new ArrayList();
		public string nonce = String.Empty;
		public string qop = String.Empty;
		public string charset = String.Empty;
		public string algorithm = String.Empty;
		public string rspauth = String.Empty;
		
		public Challenge()
		{
		}

		public string GetEncodedSASLKeyValueString()
		{
			// Base64 is taken over the UTF-8 bytes, so an empty key-value string gives an empty
			// result.
			byte[] all = Encoding.UTF8.GetBytes( this.GetSASLKeyValueString() );
			return Convert.ToBase64String( all, 0, all.Length );
		}

		public string GetSASLKeyValueString()
		{
			// rawdata starts as null and Utility.AddKeyValuePairToArray grows it by ref. Each
			// realm gets its own pair, and every realm comes before nonce.
			string[] rawdata = null;
			
			int count = realms.Count;
			// add realms
			for( int i = 0; i < count; i++ )
			{
				Utility.AddKeyValuePairToArray( ref rawdata, "realm", Convert.ToString( this.realms[i] ), true );
			}

			Utility.AddKeyValuePairToArray( ref rawdata, "nonce", nonce, true );
			Utility.AddKeyValuePairToArray( ref rawdata, "qop", qop, true );
			Utility.AddKeyValuePairToArray( ref rawdata, "charset", charset, false );
			Utility.AddKeyValuePairToArray( ref rawdata, "algorithm", algorithm, false );
			Utility.AddKeyValuePairToArray( ref rawdata, "rspauth", rspauth, false );

			// When no pair was added, rawdata can still be null, so the empty string is returned
			// instead.
			if( rawdata!=null && rawdata.Length>0 )
			{
				return String.Join( ",", rawdata );
			}

			return String.Empty;
		}

		public static Challenge Parse( SASLChallengeResponse challengeResp )
		{
			ArrayList values = Utility.ParseKeyValues( challengeResp );
			Challenge challenge = new Challenge();
			// Keys not named in the switch are ignored. For a repeated key, realm appends every
			// value, while the other keys keep the last one.
			foreach( SASLKeyValue kv in values )
			{
				switch( kv.Key )
				{
					case "realm":
					{
						challenge.realms.Add( kv.Value );
						break;
					}
					case "nonce":
					{
						challenge.nonce = kv.Value;
						break;
					}
					case "qop":
					{
						challenge.qop = kv.Value;
						break;
					}
					case "charset":
					{
						challenge.charset = kv.Value;
						break;
					}
					case "algorithm":
					{
						challenge.algorithm = kv.Value;
						break;
					}
					case "rspauth":
					{
						challenge.rspauth = kv.Value;
						break;
					}
				}
			}
			return challenge;
		}
	}
}
