using System;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// Provides utility/helper methods for SASL based operations.
	/// </summary>
	public sealed class Utility
	{
		/// <summary>
		/// Private constructor so this class is used only through its static members.
		/// </summary>
		private Utility(){}

		/// <summary>
		/// Adds a key="value" to an array of strings
		/// </summary>
		/// <param name="arr">Array to be modified.  If null, it is created.</param>
		/// <param name="keyName">Key name.</param>
		/// <param name="value">Key value.  If not set (<see cref="Utility.IsNotEmptyString"/>), it is ignored.</param>
		/// <param name="quoted">Flag indicating if the value should be quoted.</param>
		public static void AddKeyValuePairToArray(ref string[] arr, string keyName, string value, bool quoted)
		{
			// Null or empty values add nothing, so a null array stays null when every value is
			// empty.
			if ( Utility.IsNotEmptyString(value) )
			{
				if ( arr == null )
				{
					arr = new string[1];
				}
				else
				{
					// Grows the array by one slot each call, copying every existing entry, so
					// building n pairs costs on the order of n squared copies.
					string[] newarr = new string[arr.Length + 1];
					Array.Copy(arr, 0, newarr, 0, arr.Length);
					
					arr = new string[arr.Length + 1];
					Array.Copy(newarr, 0, arr, 0, arr.Length);
				}

				// The new pair always goes in the last slot, so pairs keep the order in which they
				// were added.
				arr[arr.Length - 1] = CreateKeyValuePair( keyName, value, quoted );
			}
		}

		/// <summary>
		/// Converts a 32 character string to a byte collection
		/// </summary>
		/// <param name="md5Hash">String to convert.</param>
		/// <returns>A byte collection representing the string</returns>
		public static byte[] ConvertMD5StringToBytes(string md5Hash)
		{
			// Expects an even-length hex string; "a1b2" gives two bytes, 0xA1 and 0xB2. An odd
			// length makes the final Substring throw.
			MemoryStream ms = new MemoryStream( Convert.ToInt32( md5Hash.Length / 2 ) );
			int len = md5Hash.Length;

			for( int i = 0; i < len; i+=2 )
			{
				// Each two-character slice is parsed as base 16; any non-hex character throws a
				// FormatException.
				ms.WriteByte( Convert.ToByte( md5Hash.Substring(i,2), 16 ) );
			}

			ms.Flush();
			return ms.ToArray();
		}

		/// <summary>
		/// Creates an 8 bit ASCII string from a bye array
		/// </summary>
		/// <param name="bytes">The byte array to convert</param>
		/// <returns>The converted string</returns>
		public static string CreateASCIIStringFromBytes(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder();
			int len = bytes.Length;

			for( int i = 0; i < len; i++ )
			{
				// Each byte maps to the char with the same code, so 0xE9 becomes U+00E9 with no
				// decoding applied.
				sb.Append( Convert.ToChar( bytes[i] ) );
			}

			return sb.ToString();
		}

		/// <summary>
		/// Generates a hex string repreentation of a byte array
		/// </summary>
		/// <param name="bytes">The bytes to process</param>
		/// <returns>A hex string approximation of the bytes</returns>
		public static string CreateHexStringFromBytes(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder();
			int len = bytes.Length;

			for( int i = 0; i < len; i++ )
			{
				// X2 pads to two digits so every byte yields exactly two characters; 0x0A becomes
				// "0A".
				sb.AppendFormat( CultureInfo.CurrentCulture, "{0:X2}", bytes[i] );
			}

			// Lower-cased at the end, so 0x0A is returned as "0a" and a 16-byte MD5 hash gives 32
			// characters.
			return sb.ToString().ToLower();
		}

		/// <summary>
		/// Creates a key/value pair for inclusion in a string of arguments
		/// </summary>
		/// <param name="key">Key name</param>
		/// <param name="value">Key value</param>
		/// <param name="quoted">True if the value should be quoted, false otherwise</param>
		/// <returns>The formatted key/value string pair</returns>
		public static string CreateKeyValuePair(string key, string value, bool quoted)
		{
			if ( quoted )
			{
				return string.Format("{0}=\"{1}\"", key, value);
			}
			else
			{
				return string.Format("{0}={1}", key, value);
			}
		}

		/// <summary>
		/// Decodes a packet from it's Base 64 encoding
		/// </summary>
		/// <param name="challenge">The challenge packet</param>
		/// <returns>The decoded data</returns>
		public static string Decode(SASLChallengeResponse challenge)
		{
			// Invalid Base64 makes FromBase64String throw a FormatException; the bytes are read as
			// UTF-8.
			byte[] decodedBytes = Convert.FromBase64String(challenge.SASLChallenge);
			return System.Text.Encoding.UTF8.GetString(decodedBytes, 0, decodedBytes.Length);
		}

		/// <summary>
		/// Decodes a packet from it's Base 64 encoding
		/// </summary>
		/// <param name="mechReq">The mechanism request packet</param>
		/// <returns>The decoded data</returns>
		public static string Decode(SASLMechanismRequest mechReq)
		{
			byte[] decodedBytes = Convert.FromBase64String(mechReq.CData);
			return System.Text.Encoding.UTF8.GetString(decodedBytes, 0, decodedBytes.Length);
		}

		/// <summary>
		/// Decodes a packet from it's Base 64 encoding
		/// </summary>
		/// <param name="response">The response packet</param>
		/// <returns>The decoded data</returns>
		public static string Decode(SASLResponse response)
		{
			byte[] decodedBytes = Convert.FromBase64String(response.SASLResponseBas64);
			return System.Text.Encoding.UTF8.GetString(decodedBytes, 0, decodedBytes.Length);
		}

		/// <summary>
		/// Generates an MD5 hash for the given byte array
		/// </summary>
		/// <param name="bytesToHash">Bytes on which to generate a hash</param>
		/// <returns>The MD5 hash of the bytes</returns>
		public static byte[] GetMD5Hash(byte[] bytesToHash)
		{
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] hashedBytes = md5.ComputeHash(bytesToHash);
			// Clear releases the provider once the hash has been computed.
			md5.Clear();
			return hashedBytes;
		}

		/// <summary>
		/// Generates an MD5 hash for the given string and converts that hash
		/// into a hex string.
		/// </summary>
		/// <param name="bytesToHash">Bytes for which to generate a hash</param>
		/// <returns>A hex string approximation of the MD5 hash</returns>
		public static string GetMD5HashAsHexString(byte[] bytesToHash)
		{
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] hashedBytes = md5.ComputeHash(bytesToHash);
			md5.Clear();

			return Utility.CreateHexStringFromBytes(hashedBytes);
		}

		/// <summary>
		/// Generates an MD5 hash for the given string and converts that hash
		/// into a hex string.
		/// </summary>
		/// <param name="stringToHash">String for which to generate a hash</param>
		/// <returns>A hex string approximation of the MD5 hash</returns>
		public static string GetMD5HashAsHexString(string stringToHash)
		{
			// ASCII encoding turns any non-ASCII character into '?' before hashing, so such
			// strings hash differently from their UTF-8 form.
			byte[] bytesToHash = System.Text.Encoding.ASCII.GetBytes(stringToHash);
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] hashedBytes = md5.ComputeHash(bytesToHash);
			md5.Clear();

			return Utility.CreateHexStringFromBytes(hashedBytes);
		}

		/// <summary>
		/// Performs a null and empty check on a string
		/// </summary>
		/// <param name="str">The string to test</param>
		/// <returns>True if the string is not null or empty.  False if it is null or empty.</returns>
		public static bool IsNotEmptyString(string str)
		{
			// A whitespace-only string counts as not empty.
			return (str != null)&&(!str.Equals(string.Empty));
		}

		/// <summary>
		/// Parses key=value pairs from a <see cref="SASLChallengeResponse"/> into a
		/// Hashtable.
		/// </summary>
		/// <param name="challenge">Challenge packet</param>
		/// <returns>Hashtable of names and keys</returns>
		public static ArrayList ParseKeyValues(SASLChallengeResponse challenge)
		{
			return Utility.ParseKeyValues( Utility.Decode(challenge) );
		}

		/// <summary>
		/// Parses key=value pairs from a <see cref="SASLResponse"/> into a
		/// Hashtable.
		/// </summary>
		/// <param name="response">Response packet</param>
		/// <returns>Hashtable of names and keys</returns>
		public static ArrayList ParseKeyValues(SASLResponse response)
		{
			return Utility.ParseKeyValues( Utility.Decode(response) );
		}
		
		/// <summary>
		/// Parses key=value pairs from a decoded string into a Hashtable
		/// </summary>
		/// <param name="decodedText">Decoded challenge response</param>
		/// <returns>ArrayList of names and keys</returns>
		public static ArrayList ParseKeyValues(string decodedText)
		{
			return ParseKeyValues(decodedText, true);
		}

		/// <summary>
		/// Parses key=value pairs; quotedValues false takes a leading quote as part of the value.
		/// </summary>
		public static ArrayList ParseKeyValues(string decodedText, bool quotedValues)
		{
			ArrayList ret = new ArrayList();
			
			// Walks the text as key=value pairs split by commas; quoted values may hold commas.
			// For a="x,y",b=2 the result is a with x,y, then b with 2.
			int i = 0;
			int length = decodedText.Length;

			while(i < length)
			{
				// The text after the last pair must contain '='; without one, IndexOf returns -1
				// and Substring throws.
				int keyIdx = decodedText.IndexOf('=', i);
				string key = decodedText.Substring(i, keyIdx - i);
				
				int quoteCheckIdx = keyIdx + 1;
				string value = string.Empty;

				// A trailing "key=" at the very end gives an empty value and stops the loop.
				if (quoteCheckIdx == length)
				{
					i = length;
				}
				else if (quotedValues && decodedText.Substring(quoteCheckIdx, 1).Equals("\"") )
				{
					quoteCheckIdx++;
					// The value runs to the next quote; escaped quotes inside a value are not
					// recognised.
					int closeQuoteIdx = decodedText.IndexOf('"', quoteCheckIdx);
					int valLength = closeQuoteIdx - quoteCheckIdx;

					value = decodedText.Substring(quoteCheckIdx, valLength);
					// Skips the closing quote and the comma after it.
					i = closeQuoteIdx + 2;
				}
				else if ( decodedText.Substring(quoteCheckIdx, 1).Equals(",") )
				{
					// "key=," gives an empty value and moves on to the next pair.
					i = quoteCheckIdx + 1;
				}
				else
				{
					// An unquoted value runs to the next comma, or to the end of the text when
					// there is none.
					int commaIdx = decodedText.IndexOf(',', quoteCheckIdx);
					if ( commaIdx == -1 )
					{
						commaIdx = length;
					}

					int strLen = commaIdx - quoteCheckIdx;
					value = decodedText.Substring( quoteCheckIdx, strLen );
					i = commaIdx + 1;
				}

				ret.Add( new SASLKeyValue( key, value ) );
			}

			return ret;
		}
	}
}
