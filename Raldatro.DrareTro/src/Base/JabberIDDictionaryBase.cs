#region Using Directives

using System;
using System.Collections;

#endregion

namespace Raldatro.DrareTro.Base
{

	/// <summary>
	/// Base class for collections containing <see cref="JabberID" /> objects.
	/// </summary>
	public abstract class JabberIDDictionaryBase : IEnumerable
	{

		/// <summary>
		/// Keys are stored as the string form of JabberID, so two distinct JabberID objects with
		/// the same text map to one entry.
		/// </summary>
		private Hashtable _innerHashtable = new Hashtable();

		#region Properties

		/// <summary>
		/// The number of <see cref="JabberID" /> objects in this collection.
		/// </summary>
        public int Count { get { return _innerHashtable.Count; } }

		/// <summary>
		///  Gets the inner hashtable object.
		/// </summary>
        protected Hashtable InnerHashtable { get { return _innerHashtable; } }

        /// <summary>
        /// Gets the key of the collection
        /// </summary>        
        public ICollection Keys { get { return _innerHashtable.Keys;}}

		/// <summary>
		///  Gets an object that can be used to synchronize access to the collection.
		/// </summary>
        public object SyncRoot { get { return _innerHashtable.SyncRoot; } }

		/// <summary>
		/// Gets a collection containing all the <see cref="JabberID" /> objects in this collection.
		/// </summary>
        public ICollection Values { get { return _innerHashtable.Values; } }

		#endregion

		/// <summary>
		/// Ctor.
		/// </summary>
		protected JabberIDDictionaryBase() { }

		#region Methods

		/// <summary>
		/// Inserts a <see cref="JabberID" /> object into the collection.
		/// </summary>
		/// <param name="key">The <see cref="JabberID" /> of the object to insert.</param>
		/// <param name="item">The <see cref="JabberID" /> object to insert.</param>
		protected void AddJabberIDItem(JabberID key, object item)
		{
			// Add throws on a duplicate key, while SetJabberIDItem overwrites silently.
			_innerHashtable.Add(key.ToString(), item);
		}

        /// <summary>
        /// Clears the contents of the dictionary.
        /// </summary>
        public void Clear()
        {
            _innerHashtable.Clear();
        }

        /// <summary>
		/// Determine if the specified <see cref="JabberID" /> object is in the collection.
		/// </summary>
		/// <param name="key">The <see cref="JabberID" /> of the object to find in the collection.</param>
		public bool Contains(JabberID key)
		{
			return Contains(key.ToString());
		}

		/// <summary>
		/// Determine if the specified <see cref="JabberID" /> object is in the collection.
		/// </summary>
		/// <param name="normalizedJabberID">The string value of the <see cref="JabberID" /> of the object to find in the collection.</param>
		public bool Contains(string normalizedJabberID)
		{
			// The string overloads take the key exactly as stored, so a caller must pass the same
			// text that ToString produces.
			return _innerHashtable.Contains(normalizedJabberID);
		}


		/// <summary>
		/// Determine if the specified <see cref="JabberID" /> object is in the collection.
		/// </summary>
		/// <param name="key">The <see cref="JabberID" /> of the object to find in the collection.</param>
		public bool ContainsKey(JabberID key)
		{
			return Contains(key);
		}

        /// <summary>
        /// Determine if the specified object is in the values collection.
        /// </summary>
        /// <param name="value">The object to find in the collection.</param>
        public bool ContainsValue(object value)
        {
            foreach (object item in _innerHashtable.Values)
            {
                // Each value is compared with Equals, so the lookup takes time proportional to the
                // number of entries and fails on a null value.
                if (item.Equals(value))
                    return true;
            }

            return false;
        }

		/// <summary>
		/// Returns an enumerator over the <see cref="JabberID" /> objects in this collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// The enumerator yields DictionaryEntry pairs of key text and value, in no fixed
			// order.
			return _innerHashtable.GetEnumerator();
		}

		/// <summary>
		/// Returns the stored <see cref="JabberID" /> object.
		/// </summary>
		/// <param name="key">The key of the JabberID pair whose value we're looking for.</param>
		protected object GetJabberIDItem(JabberID key)
		{
			// A missing key returns null instead of throwing.
			return _innerHashtable[key.ToString()];
		}

		/// <summary>
		/// Removes a speicified <see cref="JabberID" /> from the collection.
		/// </summary>
		/// <param name="key">The <see cref="JabberID" /> of the object to delete.</param>
		public void Remove(JabberID key)
		{
			// Removing a key that is not present does nothing.
			_innerHashtable.Remove(key.ToString());
		}

        /// <summary>
        /// Removes a speicified <see cref="JabberID" /> from the collection.
        /// </summary>
        /// <param name="normalizedJabberID">The <see cref="JabberID" /> of the object to delete.</param>
        public void Remove(string normalizedJabberID)
        {
            _innerHashtable.Remove(normalizedJabberID);
        }

		/// <summary>
		/// Stores a specified <see cref="JabberID" /> object in the collection.
		/// </summary>
		/// <param name="key">The <see cref="JabberID" /> of the object to store.</param>
		/// <param name="Value">The <see cref="JabberID" /> object to store.</param>
		protected void SetJabberIDItem(JabberID key, Object Value)
		{
			_innerHashtable[key.ToString()] = Value;
		}

		#endregion

    }

}
