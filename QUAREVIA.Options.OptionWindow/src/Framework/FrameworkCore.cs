using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace QUAREVIA.Framework.Core.Utility
{
	public static class HashCodeUtility
	{
		public const int SEED = 17;

		/// <summary>
		/// One combining step: seed * 31 + hash, wrapping on overflow, with null counting as 0.
		/// Chained: hash(hash(SEED, a), b) = (17 * 31 + ha) * 31 + hb.
		/// </summary>
		public static int hash(int seed, object value)
		{
			unchecked { return seed * 31 + (value == null ? 0 : value.GetHashCode()); }
		}
	}

	public static class DoubleUtility
	{
		private const double EPSILON = 1e-9;

		/// <summary>
		/// Values less than 1e-9 apart compare as 0, e.g. 1.0 against 1.0 + 1e-10. NaN falls
		/// through to CompareTo, which orders NaN below every number.
		/// </summary>
		public static int Compare(double left, double right)
		{
			return Math.Abs(left - right) < EPSILON ? 0 : left.CompareTo(right);
		}
	}
}

namespace QUAREVIA.Framework.Domain.Data
{
	/// <summary>
	/// Every instance of the same concrete type is equal to every other and shares one hash code.
	/// </summary>
	public abstract class EquatableType
	{
		public override bool Equals(object obj) => obj != null && obj.GetType() == GetType();
		public override int GetHashCode() => GetType().GetHashCode();
	}
}

namespace QUAREVIA.Framework.Domain.Data.Collections
{
	/// <summary>
	/// Two-way map. Keys must be unique and values must be unique. Keys and Values keep insertion
	/// order.
	/// </summary>
	public sealed class DualMap<TKey, TValue>
	{
		private readonly List<TKey> _keys = new List<TKey>();
		private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();
		private readonly Dictionary<TValue, TKey> _keysByValue = new Dictionary<TValue, TKey>();

		public IReadOnlyCollection<TKey> Keys => _keys.AsReadOnly();
		/// <summary>
		/// Builds a new list on every call.
		/// </summary>
		public IReadOnlyCollection<TValue> Values => _keys.Select(key => _values[key]).ToList();
		public TValue this[TKey key] => _values[key];
		public TKey this[TValue value] => _keysByValue[value];

		/// <summary>
		/// Dictionary.Add throws ArgumentException on a duplicate key or value.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			_values.Add(key, value);
			_keysByValue.Add(value, key);
			_keys.Add(key);
		}

		public bool TryGetValue(TKey key, out TValue value) => _values.TryGetValue(key, out value);
		public bool TryGetKey(TValue value, out TKey key) => _keysByValue.TryGetValue(value, out key);

		public void Clear()
		{
			_keys.Clear();
			_values.Clear();
			_keysByValue.Clear();
		}
	}
}

namespace QUAREVIA.Framework.Domain.DataContract.Observers
{
	public sealed class DataChangedEventArgs<T> : EventArgs
	{
		public DataChangedEventArgs(T oldValue, T newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public T OldValue { get; private set; }
		public T NewValue { get; private set; }
	}
}

namespace QUAREVIA.Framework.Core.TimeContract
{
	public interface ITimeZoneManager
	{
	}
}

namespace QUAREVIA.Framework.Core.PreferencesContract
{
	public interface IPreferenceManager
	{
		event EventHandler PreferencesChanged;
		Color GetColor(string preferenceName);
	}
}

namespace QUAREVIA.Framework.Core.PreferencesContract.SystemWide
{
	/// <summary>
	/// Caches eight system-wide colors. They are reloaded on every PreferencesChanged before
	/// Updated is raised.
	/// </summary>
	public sealed class SystemWidePreferencesConsumer
	{
		private readonly IPreferenceManager _preferenceManager;

		public SystemWidePreferencesConsumer(IPreferenceManager preferenceManager)
		{
			_preferenceManager = preferenceManager;
		}

		public event EventHandler Updated;

		public Color FastMktTextColor { get; private set; }
		public Color FastMktBkColor { get; private set; }
		public Color NetChgPosTextColor { get; private set; }
		public Color NetChgNegTextColor { get; private set; }
		public Color NetChgZeroTextColor { get; private set; }
		public Color NetChgPosBkColor { get; private set; }
		public Color NetChgNegBkColor { get; private set; }
		public Color NetChgZeroBkColor { get; private set; }

		public void LoadAndSubscribe(string section)
		{
			// Loads first, so the colors are set before any change notification.
			load();
			_preferenceManager.PreferencesChanged += onPreferencesChanged;
		}

		public void Unsubscribe()
		{
			_preferenceManager.PreferencesChanged -= onPreferencesChanged;
		}

		private void onPreferencesChanged(object sender, EventArgs e)
		{
			// Reloads before raising Updated, so handlers read the new colors.
			load();
			Updated?.Invoke(this, EventArgs.Empty);
		}

		private void load()
		{
			// The preference name is the property name, so renaming a property changes the key it
			// reads.
			FastMktTextColor = _preferenceManager.GetColor(nameof(FastMktTextColor));
			FastMktBkColor = _preferenceManager.GetColor(nameof(FastMktBkColor));
			NetChgPosTextColor = _preferenceManager.GetColor(nameof(NetChgPosTextColor));
			NetChgNegTextColor = _preferenceManager.GetColor(nameof(NetChgNegTextColor));
			NetChgZeroTextColor = _preferenceManager.GetColor(nameof(NetChgZeroTextColor));
			NetChgPosBkColor = _preferenceManager.GetColor(nameof(NetChgPosBkColor));
			NetChgNegBkColor = _preferenceManager.GetColor(nameof(NetChgNegBkColor));
			NetChgZeroBkColor = _preferenceManager.GetColor(nameof(NetChgZeroBkColor));
		}
	}
}

namespace QUAREVIA.Framework.Core.ComponentsContract.Diagnostics.DataflowTracker
{
	public enum DataflowCheckpoint
	{
		OptionMonthsSubscriptionStarted,
		OptionMonthsDataRetrieved,
		OptionInstrumentsSubscriptionStarted,
		OptionInstrumentsPreparedForSubscriptions,
		OptionInstrumentsDataRetrieved,
		OptionInstrumentsDataProcessed,
		OptionPanelModelCommodityApplying,
		OptionPanelModelSymbolResolutionFinish,
		OptionPanelModelMonthsRequestStart,
		OptionPanelModelMonthsRequestFinish,
		OptionPanelModelMonthSymbolsRequestStart,
		OptionPanelModelMonthSymbolsRequestFinish,
		OptionPanelModelOptionValueOutputCreationStart,
		OptionPanelModelStickToPanelFinish
	}

	public enum DataflowSection
	{
		OptionWindowComputeAndMarketDataParsing
	}

	public sealed class Dataflow
	{
		public Dataflow(IList<KeyValuePair<DataflowCheckpoint, DateTime>> checkpoints)
		{
			Checkpoints = checkpoints;
		}

		public IList<KeyValuePair<DataflowCheckpoint, DateTime>> Checkpoints { get; private set; }
	}

	public interface IDataflowTracker
	{
		void ReportCheckpoint(object source, DataflowCheckpoint checkpoint);
	}

	public interface IDataflowProcessor
	{
		void Process(Dataflow dataflow);
	}

	public interface IDataflowTrackerConfigurator
	{
		IList<DataflowSection> GetSections();
		IList<IDataflowProcessor> GetSectionProcessors(DataflowSection section);
	}
}

namespace QUAREVIA.Framework.Core.Components.Diagnostics.DataflowTracker.Processors
{
	using QUAREVIA.Framework.Core.ComponentsContract.Diagnostics.DataflowTracker;

	public static class ProcessorUtil
	{
		/// <summary>
		/// ToDictionary throws on a repeated checkpoint, so each one may appear at most once.
		/// </summary>
		public static Dictionary<DataflowCheckpoint, DateTime> ListOfUniquePairsToDictionary(IList<KeyValuePair<DataflowCheckpoint, DateTime>> pairs)
		{
			return pairs.ToDictionary(pair => pair.Key, pair => pair.Value);
		}

		public static void WriteLine(string fileName, string text)
		{
			// Appends, creating the file if it does not exist.
			File.AppendAllText(fileName, text + Environment.NewLine);
		}

		public static string ConvertTimeSpanToString(TimeSpan timeSpan)
		{
			// Rounded whole milliseconds in invariant culture, e.g. 1.6 ms gives "2".
			return timeSpan.TotalMilliseconds.ToString("F0", CultureInfo.InvariantCulture);
		}
	}
}

namespace QUAREVIA.Framework.Interop.DotNetFrameworkContract
{
	public static class DomainEnvironment
	{
		/// <summary>
		/// Defaults to the current user's temp folder.
		/// </summary>
		public static string LogDirectory { get; set; } = Path.GetTempPath();
	}
}

namespace QUAREVIA.Framework.Service.RtdLinkBuilderContract
{
	public interface IRtdLinkBuilder
	{
		string BuildLink(string symbol, string labelName);
	}
}

namespace QUAREVIA.Framework.UI.BrandingContract
{
	public sealed class BrandingHelper
	{
		public BrandingHelper(string defaultContractName)
		{
			DefaultContractName = defaultContractName;
		}

		public string DefaultContractName { get; private set; }
	}
}
