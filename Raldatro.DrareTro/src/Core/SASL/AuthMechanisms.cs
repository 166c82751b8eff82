/*
 * A dictionary of SASL authentication mechanisms keyed by name and backed by a Hashtable, plus
 * logic to pick a mechanism the server also offers. The untyped IDictionary members reject
 * non-string keys and non-AuthMechanism values with ArgumentException; the typed members pass
 * straight through. Selection reads the server's mechanism names from stream features and walks
 * the local mechanisms by descending priority. It returns one that the server lists and whose
 * priority is above a floor. Passing the mechanism tried last raises that floor for a retry.
 */
using System;
using System.Collections;
using Raldatro.DrareTro.Core.Stream;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// Summary description for AuthMechanisms.
	/// </summary>
	public class AuthMechanisms : IDictionary
	{
		private Hashtable _hashtable = new Hashtable();

		#region IDictionary
		/// <summary>
		/// This typed access has no checks, and the getter returns null for a missing key.
		/// </summary>
		public AuthMechanism this[string key]
		{
			get {return (AuthMechanism)_hashtable[key];}
			set {_hashtable[key] = value;}
		}
		public object this[object key]
		{
			get
			{
				if (!(key is string))
					throw new ArgumentException("key must be a string.");
				return _hashtable[key];
			}
			set
			{
				if (!(key is string))
					throw new ArgumentException("key must be a string.");
				if (!(value is AuthMechanism))
					throw new ArgumentException("value must be an AuthMechanism.");
				_hashtable[key] = value;
			}
		}


		public ICollection Keys
		{
			get {return _hashtable.Keys;}
		}

		public ICollection Values
		{
			get {return _hashtable.Values;}
		}

		public void Remove(object key)
		{
			if (!(key is string))
				throw new ArgumentException("key must be a string.");
			else
				_hashtable.Remove(key);
		}
		public bool Contains(string key)
		{
			return _hashtable.Contains(key);
		}
		public void Add(string key, AuthMechanism value)
		{
			_hashtable.Add(key, value);
		}

		public IDictionaryEnumerator GetEnumerator()
		{
			return _hashtable.GetEnumerator();
		}

		/// <summary>
		/// Backs the explicit IEnumerable.GetEnumerator implementation further down.
		/// </summary>
		public IEnumerator GetEnumerator1()
		{
			return _hashtable.GetEnumerator();
		}

		public object SyncRoot
		{
			get {return _hashtable.SyncRoot;}
		}
		public bool Contains(object key)
		{
			if (!(key is string))
				throw new ArgumentException("key must be a string.");
			return _hashtable.Contains(key);
		}

		public void Clear()
		{
			_hashtable.Clear();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator1();
		}

		public void CopyTo(Array array, int index)
		{
			_hashtable.CopyTo(array, index);
		}

		public bool IsReadOnly
		{
			get {return _hashtable.IsReadOnly;}
		}

		public bool IsSynchronized
		{
			get {return _hashtable.IsSynchronized;}
		}

		public bool IsFixedSize
		{
			get {return _hashtable.IsFixedSize;}
		}

		public int Count
		{
			get {return _hashtable.Count;}
		}
		public void Add(object key, object value)
		{
			if (!(key is string))
				throw new ArgumentException("key must be a string.");
			else if (!(value is AuthMechanism))
				throw new ArgumentException("value must be an AuthMechanism.");
			else
				_hashtable.Add(key, value);
		}
		/// <summary>
		/// Keys the entry by mech.Name. Hashtable.Add throws ArgumentException if that name is
		/// already present.
		/// </summary>
		public void Add(AuthMechanism mech)
		{
			_hashtable.Add(mech.Name, mech);
		}
		/// <summary>
		/// Adds each mechanism under its name. A duplicate name throws partway through, and the
		/// mechanisms added before it stay in place.
		/// </summary>
		public void Add(AuthMechanisms mechs)
		{
			foreach (AuthMechanism mech in mechs.Values)
			{
				_hashtable.Add(mech.Name, mech);
			}
		}

		#region Mechanism Selection
		public AuthMechanism GetHighestPriorityMechanismInStreamFeatures(StreamFeaturesResponse features)
		{
			return GetHighestPriorityMechanismInStreamFeatures(features, int.MinValue);
		}
		public AuthMechanism GetHighestPriorityMechanismInStreamFeatures(StreamFeaturesResponse features, AuthMechanism previousMechanism)
		{
			// previousMechanism must not be null, because its priority becomes the exclusive lower
			// bound.
			return GetHighestPriorityMechanismInStreamFeatures(features, previousMechanism.Priority);
		}
		private AuthMechanism GetHighestPriorityMechanismInStreamFeatures(StreamFeaturesResponse features, int lastPriority)
		{
			AuthMechanismsStreamFeature sFeature = AuthMechanismsStreamFeature.CreateFromStreamFeatures(features);
			// Throws when the server offered no mechanisms at all, which differs from offering
			// none that match locally.
			if (sFeature.Mechanisms.Count == 0)
				throw new NoMechanismsLoadedException();

			AuthMechanism highestPriMech = null;
			ArrayList sortedList = GetSortedList();

			for (int i = 0; i < sortedList.Count; i++)
			{
				AuthMechanism mech = (AuthMechanism)sortedList[i];
				// Only mechanisms strictly above lastPriority qualify. The public overload without
				// a previous mechanism passes int.MinValue, so every mechanism qualifies there.
				if (mech.Priority > lastPriority)
				{
					foreach (string remoteMechName in sFeature.Mechanisms)
					{
						if (remoteMechName.Equals(mech.Name))
						{
							// Names are compared case-sensitively. The break leaves only the inner
							// loop, so a later, lower-priority match overwrites this one. For
							// example, with local priorities 30, 20 and 10 all offered and a floor
							// of int.MinValue, the result is the priority-10 mechanism. Passing
							// that one back as previousMechanism then yields the priority-20
							// mechanism.
							highestPriMech = mech;
							break;
						}
					}
				}
			}

			if (highestPriMech == null)
				throw new NoMatchingMechanismsException();

			return highestPriMech;
		}

		public ArrayList GetSortedList()
		{
			ArrayList list = new ArrayList();
			foreach (AuthMechanism mech in this.Values)
				list.Add(mech);
			list.Sort(new AuthMechanismSorter());
			return list;
		}
		#endregion

		private class AuthMechanismSorter : IComparer
		{
			#region IComparer Members
			public int Compare(object x, object y)
			{
				AuthMechanism ax = (AuthMechanism)x;
				AuthMechanism ay = (AuthMechanism)y;
				CaseInsensitiveComparer cic = new CaseInsensitiveComparer();

				// The arguments are swapped so that higher priorities sort first. For int
				// priorities the case-insensitive comparer simply compares the numbers.
				return cic.Compare(ay.Priority, ax.Priority);
			}
			#endregion
		}
		#endregion
	}
}
