using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// A class designed to provide culture-independent, 
	/// strongly-typed case-insensitive lookups utilising
	/// JabberID class.
	/// </summary>
	public class JabberIDDictionary : JabberIDDictionaryBase
	{
		/// <summary>
		/// Adds the specified resource to the JabberIDDictionary
		/// </summary>
		/// <param name="key">The JabberID used as the key.</param>
		/// <param name="value">The value stored under the key.</param>
		public void Add(JabberID key, object value)
		{
			// Key handling, including case folding, is done by the base class.
			AddJabberIDItem(key, value);
		}

		/// <summary>
		/// Gets and sets JabberIDDictionary item.
		/// </summary>
		public object this[JabberID key]
		{
			// Casting is left to the caller; the value is returned as object.
			get { return (GetJabberIDItem(key)); }
			set { SetJabberIDItem(key, value); }
		}
	}
}
