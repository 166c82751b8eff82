/*
 * Keeps stream features keyed by name behind a ReaderWriterLock, and every access to the map goes
 * through that lock with no timeout. Add, Remove and the indexer setter change the map under the
 * writer lock. The other members hold the reader lock, including AddGlobalDependency and
 * SetPersistableMode, which change the stored features rather than the map.
 * GetNextAvailableFeature builds on GetAvailableFeatures, which gathers still-available features
 * into a new dictionary via Clone; it then sorts them and checks each against the remote features.
 */
using System;
using System.Collections.Generic;

namespace Raldatro.DrareTro.Core.Stream
{
	public class StreamFeatureDictionary
	{
		/// <summary>
		/// Keys use the default case-sensitive string comparison, while AddGlobalDependency
		/// compares names ignoring case.
		/// </summary>
		private Dictionary<string, StreamFeature> _ht = new Dictionary<string, StreamFeature>();
		private System.Threading.ReaderWriterLock _rwLock = new System.Threading.ReaderWriterLock();

		public void Add(StreamFeature value)
		{

			_rwLock.AcquireWriterLock(-1);
			try
			{
				// Dictionary.Add throws ArgumentException when a feature with the same name is
				// already present; the indexer setter replaces it instead.
				_ht.Add(value.Name, value);
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}

		}

		public void AddGlobalDependency(string featureName)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				// Every feature except the one whose own name equals featureName, ignoring case, gains the
				// dependency, and it is added at most once.
				foreach (StreamFeature x_feature in _ht.Values)
					if ((!x_feature.Name.Equals(featureName, StringComparison.InvariantCultureIgnoreCase)) && (!x_feature.Dependencies.Contains(featureName)))
						x_feature.Dependencies.Add(featureName);
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public void AssertRequiredFeaturesApplied(System.Collections.ObjectModel.Collection<string> appliedFeatures)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				// Throws for the first required feature, in dictionary enumeration order, whose
				// name is absent from appliedFeatures.
				foreach (StreamFeature x_feature in _ht.Values)
					if (x_feature.Required && (!appliedFeatures.Contains(x_feature.Name)))
						throw new ApplicationException(string.Format("Stream feature {0} was required but not applied", x_feature.Name));
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public bool Contains(StreamFeature feature)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				return _ht.ContainsKey(feature.Name);
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public bool Contains(string featureName)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				return _ht.ContainsKey(featureName);
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public List<StreamFeature> GetAllValues()
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				// Copies the references into a new list so callers can iterate it after the lock
				// is released.
				return new List<StreamFeature>(_ht.Values);
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public StreamFeatureDictionary GetAvailableFeatures(System.Collections.ObjectModel.ReadOnlyCollection<string> appliedFeatures)
		{
			StreamFeatureDictionary x_new_dictionary = new StreamFeatureDictionary();
			_rwLock.AcquireReaderLock(-1);
			try
			{
				// Only features whose IsAvailable accepts appliedFeatures are kept, and the new
				// dictionary receives what Clone returns rather than the stored objects.
				foreach (StreamFeature x_feature in _ht.Values)
					if (x_feature.IsAvailable(appliedFeatures))
						x_new_dictionary.Add((StreamFeature)x_feature.Clone());
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
			return x_new_dictionary;
		}

		public StreamFeature GetNextAvailableFeature(System.Collections.ObjectModel.ReadOnlyCollection<string> appliedFeatures, StreamFeaturesResponse remoteFeatures)
		{
			StreamFeatureDictionary x_available_features =
				GetAvailableFeatures(appliedFeatures);

			List<StreamFeature> x_sorted_features =
				x_available_features.GetAllValues();

			if (x_sorted_features.Count > 0)
			{
				StreamFeature[] x_array =
					x_sorted_features.ToArray();

				// Array.Sort uses StreamFeature's own comparison, so the first sorted entry found
				// in remoteFeatures wins. The method returns null when none qualifies or none is
				// available.
				Array.Sort(x_array);

				for (int i = 0; i < x_array.Length; i++)
					if (
						x_array[i].ContainedInFeatures(
							remoteFeatures))
						return x_array[i];
			}

			return null;
		}

		public void Remove(StreamFeature value)
		{
			_rwLock.AcquireWriterLock(-1);
			try
			{
				// Removing a name that is not present does nothing.
				_ht.Remove(value.Name);
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		public void Remove(string key)
		{
			_rwLock.AcquireWriterLock(-1);
			try
			{
				_ht.Remove(key);
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		public void SetPersistableMode(Raldatro.DrareTro.Base.PersistableModeEnum mode)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				foreach (StreamFeature x_feature in _ht.Values)
					x_feature.PersistanceMode = mode;
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public StreamFeature this[string featureName]
		{
			get
			{
				_rwLock.AcquireReaderLock(-1);
				try
				{
					StreamFeature rs;
					// The getter returns null for an unknown name instead of throwing.
					if (_ht.TryGetValue(featureName, out rs))
					{
						return rs;
					}
					else return null;
				}
				finally
				{
					_rwLock.ReleaseReaderLock();
				}
			}
			set
			{
				_rwLock.AcquireWriterLock(-1);
				try
				{
					_ht[featureName] = value;
				}
				finally
				{
					_rwLock.ReleaseWriterLock();
				}
			}
		}
	}
}
