using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Domain.Data.TimeSeries;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.CdpClientContract.InstrumentGroup;
using QUAREVIA.Framework.Service.CdpClientContract.Label;
using QUAREVIA.Framework.Service.CdpClientContract.Scale;

namespace QUAREVIA.Framework.Service.CdpClientContract
{
	public interface IDataRow
	{
		bool IsCompleted { get; }
		string AsString(int index);
		int AsInt32(int index);
		int? AsNullableInt32(int index);
		double? AsNullableDouble(int index);
		DateTime? AsNullableUtcDateTime(int index);
	}

	public interface IDataMapper<out T>
	{
		T Create(IDataRow dataRow);
		T Empty { get; }
	}

	public interface ICdpAdapter
	{
		ILabelProvider LabelProvider { get; }
		IInstrumentGroupProvider InstrumentGroupProvider { get; }
		IScaleProvider ScaleProvider { get; }
	}

	public interface IRefreshingManager
	{
		event EventHandler RefreshFinished;
	}

	public enum DialectMode { Default, Normal, English, Best }

	public enum DataUpdateNotificationMode { SessionInheritedMode }

	public enum ErrorMode { DetailedTimeDetailed }

	public enum EntryDuplicationMode { Disabled, Skip, Min, AllPotential }

	public enum PriceScale { Raw, Ignore, ExchangeScale, EntryScaleExchangeOverride }

	public enum ScaleStringFormat { Default, MaxPrecision }

	/// <summary>
	/// When stringFormat is omitted, StringFormat is ScaleStringFormat.Default.
	/// </summary>
	public sealed class ScaleMode
	{
		public ScaleMode(PriceScale priceScale, ScaleStringFormat stringFormat = ScaleStringFormat.Default)
		{
			PriceScale = priceScale;
			StringFormat = stringFormat;
		}

		public PriceScale PriceScale { get; private set; }
		public ScaleStringFormat StringFormat { get; private set; }
	}
}

namespace QUAREVIA.Framework.Domain.Data.TimeSeries
{
	public enum DataUpdateMode { NormalUpdate, OnChange, SequentialFull }
}

namespace QUAREVIA.Framework.Service.CdpClientContract.Scale
{
	public interface IScaleProvider
	{
	}
}

namespace QUAREVIA.Framework.Service.CdpClientContract.Label
{
	public sealed class LabelSubscriptionData
	{
		public LabelSubscriptionData(string labelTypeId, ScaleMode scaleMode)
		{
			LabelTypeId = labelTypeId;
			ScaleMode = scaleMode;
		}

		public string LabelTypeId { get; private set; }
		public ScaleMode ScaleMode { get; private set; }
	}

	public sealed class LabelSubscriptionParameters
	{
		public DialectMode DialectMode { get; set; }
		public DataUpdateMode DataUpdateMode { get; set; }
		public DataUpdateNotificationMode DataUpdateNotificationMode { get; set; }
		public Guid OptionContextId { get; set; }
		public ErrorMode ErrorMode { get; set; }
	}

	public interface ILabelProvider
	{
		/// <summary>
		/// This overload applies one PriceScale to every label id. The overload below carries a
		/// separate ScaleMode for each label.
		/// </summary>
		Domain.DataContract.Observers.IObserver<T> Subscribe<T>(string symbol, IEnumerable<string> labelTypeIds, PriceScale priceScale, IDataMapper<T> dataMapper,
			LabelSubscriptionParameters parameters);

		Domain.DataContract.Observers.IObserver<T> Subscribe<T>(string symbol, IList<LabelSubscriptionData> labels, IDataMapper<T> dataMapper,
			LabelSubscriptionParameters parameters);
	}
}

namespace QUAREVIA.Framework.Service.CdpClientContract.InstrumentGroup
{
	/// <summary>
	/// Each member is a distinct power of two so that members can be combined with |. Any new
	/// member has to take the next free bit, 512.
	/// </summary>
	[Flags]
	public enum InstrumentAttributes
	{
		None = 0,
		Base = 1,
		ExpirationDate = 2,
		PutCallIndicator = 4,
		Strike = 8,
		SessionTradingStatus = 16,
		BestBidBestAskBestBidVolumeBestAskVolume = 32,
		TheoPrice = 64,
		OptionType = 128,
		StrikePrice = 256
	}

	public enum OptionType { Call, Put }

	public sealed class OptionGroupSubscriptionParameters
	{
		/// <summary>
		/// A shared instance with every filter left null. Its setters are private, so it cannot be
		/// changed after construction.
		/// </summary>
		public static readonly OptionGroupSubscriptionParameters Empty = new OptionGroupSubscriptionParameters();

		public OptionGroupSubscriptionParameters(OptionType? optionType = null, int? minStrike = null, int? maxStrike = null,
			int? optionSeriesStartNumber = null, int? optionSeriesEndNumber = null)
		{
			OptionType = optionType;
			MinStrike = minStrike;
			MaxStrike = maxStrike;
			OptionSeriesStartNumber = optionSeriesStartNumber;
			OptionSeriesEndNumber = optionSeriesEndNumber;
		}

		public OptionType? OptionType { get; private set; }
		public int? MinStrike { get; private set; }
		public int? MaxStrike { get; private set; }
		public int? OptionSeriesStartNumber { get; private set; }
		public int? OptionSeriesEndNumber { get; private set; }
	}

	public interface IInstrumentGroupProvider
	{
		/// <summary>
		/// When the optional arguments are not given, the dialect is DialectMode.Default and
		/// updates use DataUpdateMode.NormalUpdate.
		/// </summary>
		Domain.DataContract.Observers.IObserver<IEnumerable<T>> SubscribeOnOptionGroup<T>(string symbol, IDataMapper<T> dataMapper, InstrumentAttributes attributes,
			OptionGroupSubscriptionParameters parameters, EntryDuplicationMode duplicationMode, DialectMode dialectMode = DialectMode.Default,
			DataUpdateMode dataUpdateMode = DataUpdateMode.NormalUpdate);
	}
}

namespace QUAREVIA.Framework.Service.ExpressionResolutionManagerContract
{
	public sealed class ResolvedExpressionData
	{
		public string ProposedExpression { get; set; }
		public string LaunchSymbol { get; set; }
		public bool IsResolved { get; set; }
		public string QuareviaFullSymbol { get; set; }
		public string CountryCode { get; set; }
		public string OptionCommodityName { get; set; }
		public string QuareviaOptionCommodityName { get; set; }
		public string MonthCode { get; set; }
		public string Year { get; set; }
		/// <summary>
		/// This starts at int.MinValue rather than 0, so an unassigned strike differs from a strike
		/// of 0.
		/// </summary>
		public int Strike { get; set; } = int.MinValue;
	}

	public sealed class ResolvedExpressionArgs : EventArgs
	{
		public ResolvedExpressionArgs(uint requestId, ResolvedExpressionData resolvedExpressionData)
		{
			RequestId = requestId;
			ResolvedExpressionData = resolvedExpressionData;
		}

		public uint RequestId { get; private set; }
		public ResolvedExpressionData ResolvedExpressionData { get; private set; }
	}

	public interface IExpressionResolutionManager
	{
		event EventHandler<ResolvedExpressionArgs> ExpressionResolved;
		event EventHandler<ResolvedExpressionArgs> ExpressionRemoved;
		uint PlaceRequest(string expression);
		uint PlaceRequestQuarevia(string quareviaSymbol);
		void ReleaseRequest(uint requestId);
	}
}

namespace QUAREVIA.Framework.Service.AoObjectsFactory
{
	public interface IAoObjectsFactory
	{
		void LaunchView(string viewName, long documentId, string symbol);
	}
}

namespace QUAREVIA.Market.Service.ColumnManagerContract.Column
{
	using QUAREVIA.Framework.Domain.DataContract;

	public enum ColumnType { Label, Order, Position }

	public sealed class ColumnTypeId : IEquatable<ColumnTypeId>, IArchiveSerializable
	{
		/// <summary>
		/// The version byte is written first. Deserialize reads it and ignores it.
		/// </summary>
		private const byte SERIALIZATION_VERSION = 0;

		public ColumnTypeId(ColumnType columnType, string key)
		{
			ColumnType = columnType;
			// Null is turned into an empty key. ReadString never returns null, so Key is never
			// null and GetHashCode cannot throw.
			Key = key ?? string.Empty;
		}

		public ColumnTypeId(IBitReader archive)
		{
			Deserialize(archive);
		}

		public static ColumnTypeId CreateDataLabelId(string labelKey) => new ColumnTypeId(ColumnType.Label, labelKey);
		public static ColumnTypeId CreateOrderColumnId(object orderEntityType) => new ColumnTypeId(ColumnType.Order, orderEntityType.ToString());

		public ColumnType ColumnType { get; private set; }
		public string Key { get; private set; }

		public T GetColumnKey<T>()
		{
			// Enums are parsed by name or number, strings are returned unchanged, and any other
			// type goes through its TypeDescriptor converter with the invariant culture. For
			// example, Key "42" read as int gives 42. An unknown enum name throws.
			return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), Key) : typeof(T) == typeof(string) ? (T)(object)Key : (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(Key);
		}

		public void Serialize(IBitWriter archive)
		{
			archive.WriteByte(SERIALIZATION_VERSION);
			// ColumnType values 0 to 2 fit in a byte. This byte order (version, type, key) must
			// match Deserialize.
			archive.WriteByte((byte)ColumnType);
			archive.WriteString(Key);
		}

		public void Deserialize(IBitReader archive)
		{
			// The version byte has to be consumed even though it is unused, otherwise the type and
			// key would be read from the wrong offsets.
			archive.ReadByte();
			ColumnType = (ColumnType)archive.ReadByte();
			Key = archive.ReadString();
		}

		/// <summary>
		/// Keys are compared ordinally and case-sensitively.
		/// </summary>
		public bool Equals(ColumnTypeId other) => !ReferenceEquals(other, null) && ColumnType == other.ColumnType && Key == other.Key;
		public override bool Equals(object obj) => Equals(obj as ColumnTypeId);
		public override int GetHashCode() => ((int)ColumnType * 397) ^ Key.GetHashCode();
		public override string ToString() => ColumnType + "." + Key;
		/// <summary>
		/// The static object.Equals handles null on either side before calling the override, so two
		/// nulls are equal and a null never equals an instance.
		/// </summary>
		public static bool operator ==(ColumnTypeId left, ColumnTypeId right) => Equals(left, right);
		public static bool operator !=(ColumnTypeId left, ColumnTypeId right) => !Equals(left, right);
	}
}

namespace QUAREVIA.Market.Service.ColumnManagerContract
{
	using QUAREVIA.Market.Service.ColumnManagerContract.Column;

	public sealed class ColumnData
	{
		public ColumnData(ColumnTypeId typeId, string name, string description)
		{
			TypeId = typeId;
			Name = name;
			Description = description;
		}

		public ColumnTypeId TypeId { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
	}
}
