using System;
using System.Collections;

namespace Raldatro.DrareTro.Server.ServerCore.SASL
{
	/// <summary>
	/// This is a custom class that has been derived from IDictionary for the
	/// specific purpose of holding AuthNegotiator sub-types as values.
	/// </summary>
	public class AuthNegotiators : IDictionary
	{
		/// <summary>
		/// Keys are always strings and values always AuthNegotiator instances; the object overloads
		/// check this and the typed overloads rely on the compiler.
		/// </summary>
		private System.Collections.Hashtable _hashtable = new Hashtable();
	
		#region ICollection
		public void CopyTo(Array array, int index)
		{
			_hashtable.CopyTo(array, index);
		}

		public int Count
		{
			get { return _hashtable.Count; }
		}

		public bool IsSynchronized 
		{
			get { return _hashtable.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return _hashtable.SyncRoot; }
		}
		#endregion

		#region IDictionary
		public void Add(object key, object value)
		{
			// The object overload checks types at runtime, because IDictionary callers can pass
			// anything.
			if (!(key is string)) throw new ArgumentException("key must be a string.");
			if (!(value is AuthNegotiator)) throw new ArgumentException("value must be an AuthNegotiator.");

			_hashtable.Add(key, value);
		}

		/// <summary>
		/// Adds the value to the AuthNegotiator Dictionary with the key specified.
		/// </summary>
		/// <param name="key">The key to lookup the value with.</param>
		/// <param name="value">The AuthNegotiator derived type.</param>
		public void Add(string key, AuthNegotiator value)
		{
			_hashtable.Add(key, value);
		}

		/// <summary>
		/// Adds the AuthNegotiator derived type to the Collection using its
		/// MechanismName property as the key.
		/// </summary>
		/// <param name="mech">The AuthNegotiator to be added.</param>
		public void Add(AuthNegotiator mech)
		{
			// Keyed by MechanismName; adding a second negotiator with the same name throws from
			// Hashtable.Add.
			_hashtable.Add(mech.MechanismName, mech);
		}

		public void Clear()
		{
			_hashtable.Clear();
		}

		public bool Contains(object key)
		{
			if (!(key is string)) throw new ArgumentException("key must be a string.");

			return _hashtable.Contains(key);
		}

		/// <summary>
		/// Returns true if the Collection contains the specified key.
		/// </summary>
		/// <param name="key">The key to be searched for.</param>
		/// <returns>True if the Collection contains the specified key.</returns>
		public bool Contains(string key)
		{
			return _hashtable.Contains(key);
		}

		public IDictionaryEnumerator GetEnumerator()
		{
			return _hashtable.GetEnumerator();
		}

		public bool IsFixedSize
		{
			get { return _hashtable.IsFixedSize; }
		}

		public bool IsReadOnly
		{
			get { return _hashtable.IsReadOnly; }
		}

		public object this [object key]
		{
			get 
			{
				if (!(key is string)) throw new ArgumentException("key must be a string.");

				// A missing key returns null rather than throwing.
				return _hashtable[key]; 
			}
			set 
			{
				if (!(key is string)) throw new ArgumentException("key must be a string.");
				if (!(value is AuthNegotiator)) throw new ArgumentException("value must be an AuthNegotiator.");

				_hashtable[key] = value; 
			}
		}
	
		/// <summary>
		/// Returns the AuthNegotiator value keyed by the index.
		/// </summary>
		/// <param name="key">The key to reference by.</param>
		/// <returns>The AuthNegotiator derived type identified by the key.</returns>
		public AuthNegotiator this[string key]
		{
			get { return (AuthNegotiator)_hashtable[key]; }
			// The typed setter has no type check; the compiler enforces AuthNegotiator, but a null
			// value can still be stored.
			set { _hashtable[key] = value; }
		}
	
		public ICollection Keys
		{
			get { return _hashtable.Keys; }
		}

		public void Remove(object key)
		{
			if (!(key is string)) throw new ArgumentException("key must be a string.");

			_hashtable.Remove(key);
		}

		public ICollection Values
		{
			get { return _hashtable.Values; }
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Non-generic enumeration goes through the IDictionary enumerator, so it yields
			// DictionaryEntry items.
			return ((IDictionary)this).GetEnumerator();
		}

		public System.Collections.IEnumerator GetEnumerator1()
		{
			return _hashtable.GetEnumerator();
		}
		
		#endregion
	}
}
