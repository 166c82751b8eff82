namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Typed view over the base dictionary where JabberID keys map to string values.
	/// </summary>
	public class JabberIDStringDictionary : JabberIDDictionaryBase
	{
		public void Add(JabberID key, string value) 
		{
			AddJabberIDItem(key, value);
		}

		/// <summary>
		/// Provides access to the value associated with the specified <see cref="JabberID"/> object.
		/// </summary>
		public string this[JabberID key] 
		{
			// The cast turns a null item into null, but throws if a non-string value was stored
			// under the key.
			get { return (string)GetJabberIDItem(key); }
			set { SetJabberIDItem(key, value); }
		}
	}
}
