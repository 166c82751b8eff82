using System;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	///		Defines the Key/Value pairs that are used in SASL challenge packets.
	/// </summary>
	public class SASLKeyValue
	{
		/// <summary>
		///		The name of the Key portion of the KeyValue pair.
		/// </summary>
		public string Key;

		/// <summary>
		///		The Value of the key portion of the KeyValue pair.
		/// </summary>
		public string Value;

		/// <summary>
		///		Constructs a key/value pair; null parts become empty strings.
		/// </summary>
		/// <param name="theKey"></param>
		/// <param name="theValue"></param>
		public SASLKeyValue(string theKey, string theValue)
		{
			// Null parts become empty strings so that Key and Value are never null.
			if (theKey == null)
				theKey = String.Empty;

			if (theValue == null)
				theValue = String.Empty;

			//If the value has quotes in it already, then we need to remove them.
			theValue = theValue.Replace("\"","");

			Key = theKey;
			Value = theValue;
		}
	}
}
