using System;
using System.Collections.Generic;
using QUAREVIA.Framework.Core.TimeContract;
using QUAREVIA.Framework.Domain.DataContract;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.AoObjectsFactory;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.CdpClientContract.Label;
using QUAREVIA.Framework.Service.CdpClientContract.LabelList;
using QUAREVIA.Framework.Service.CdpClientContract.Scale;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Domain.Data.Output;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.Service.LabelComponents;

namespace QUAREVIA.Market.Domain.Data
{
	/// <summary>
	/// NONE means no net-change bit was set; ZERO is its own flag and is not the same as NONE.
	/// </summary>
	public enum NetChangeType { NONE, POSITIVE, NEGATIVE, ZERO }

	public static class ObserverStatusConverter
	{
		/// <summary>
		/// Subscribed maps to Available and Error maps to Failed. Every other status counts as
		/// still requested.
		/// </summary>
		public static ValueRequestState Convert(this ObserverStatus status)
		{
			switch (status)
			{
				case ObserverStatus.Subscribed:
					return ValueRequestState.Available;
				case ObserverStatus.Error:
					return ValueRequestState.Failed;
				default:
					return ValueRequestState.Requested;
			}
		}
	}
}

namespace QUAREVIA.Market.Domain.Data.Output
{
	/// <summary>
	/// Carries only the formatted text. T tags the kind of output, but no value of type T is
	/// stored.
	/// </summary>
	public sealed class OutputData<T>
	{
		public OutputData(string formattedValue)
		{
			FormattedValue = formattedValue;
		}

		public string FormattedValue { get; private set; }
	}

	public interface ISubscribableValueOutput
	{
		ValueRequestState State { get; }
		void Subscribe();
		void Unsubscribe();
	}

	public interface ISubscribableValueOutput<T> : ISubscribableValueOutput
	{
		OutputData<T> Value { get; }
	}
}

namespace QUAREVIA.Framework.Service.CdpClientContract.LabelList
{
	public sealed class LabelData
	{
		public LabelData(string cdpLabelTypeId, string name, string longName, string shortName, string description, LabelOutputType outputType)
		{
			CdpLabelTypeId = cdpLabelTypeId;
			Name = name;
			LongName = longName;
			ShortName = shortName;
			Description = description;
			OutputType = outputType;
		}

		public string CdpLabelTypeId { get; private set; }
		public string Name { get; private set; }
		public string LongName { get; private set; }
		public string ShortName { get; private set; }
		public string Description { get; private set; }
		public LabelOutputType OutputType { get; private set; }
	}
}

namespace QUAREVIA.Market.Service.ColumnManagerContract
{
	public enum QuoteMode { Default }

	public sealed class RawColumnData
	{
		public RawColumnData(string name, string longName, string shortName, string description)
		{
			Name = name;
			LongName = longName;
			ShortName = shortName;
			Description = description;
		}

		public string Name { get; private set; }
		public string LongName { get; private set; }
		public string ShortName { get; private set; }
		public string Description { get; private set; }
	}

	public interface IColumnMetaDataProvider
	{
		bool IsMetaDataReady { get; }
		event EventHandler IsMetaDataReadyChanged;
		RawColumnData GetRawColumnData(ColumnTypeId columnTypeId);
		LabelData GetLabelData(ColumnTypeId columnTypeId, QuoteMode quoteMode);
	}
}

namespace QUAREVIA.Market.Service.LabelComponents
{
	/// <summary>
	/// Picks which LabelValueOutput&lt;T&gt; CreateLabelOutput builds.
	/// </summary>
	public enum LabelOutputType { String, Integer, Double, Decimal, DateTime }

	public sealed class LabelSpecification
	{
		/// <summary>
		/// The type defaults to String. Legacy archives store no type, so they rely on this
		/// default.
		/// </summary>
		public LabelSpecification(string name, string fullName, string shortName, string description, LabelOutputType type = LabelOutputType.String)
		{
			Name = name;
			FullName = fullName;
			ShortName = shortName;
			Description = description;
			Type = type;
		}

		public string Name { get; private set; }
		public string FullName { get; private set; }
		public string ShortName { get; private set; }
		public string Description { get; private set; }
		public LabelOutputType Type { get; private set; }
	}

	public sealed class OptionPriceStatusData
	{
		/// <summary>
		/// Returned for a missing status: every flag is false and the net change is NONE.
		/// </summary>
		public static readonly OptionPriceStatusData Empty = new OptionPriceStatusData(false, false, false, false, NetChangeType.NONE);

		public OptionPriceStatusData(bool isFastMarket, bool isYesterday, bool isOld, bool isStale, NetChangeType netChangeType)
		{
			IsFastMarket = isFastMarket;
			IsYesterday = isYesterday;
			IsOld = isOld;
			IsStale = isStale;
			NetChangeType = netChangeType;
		}

		public bool IsFastMarket { get; private set; }
		public bool IsYesterday { get; private set; }
		public bool IsOld { get; private set; }
		public bool IsStale { get; private set; }
		public NetChangeType NetChangeType { get; private set; }
	}

	public static class LabelUtility
	{
		public static LabelSpecification CreateLabelSpecification(LabelData labelData)
		{
			return new LabelSpecification(labelData.Name, labelData.LongName, labelData.ShortName, labelData.Description, labelData.OutputType);
		}

		/// <summary>
		/// Reads four strings in the order name, full name, short name, description, which must
		/// match the order they were written in. No type is read, so the String default applies.
		/// </summary>
		public static LabelSpecification DeserializeLegacyLabelSpecification(IBitReader archive)
		{
			return new LabelSpecification(archive.ReadString(), archive.ReadString(), archive.ReadString(), archive.ReadString());
		}

		/// <summary>
		/// Bits 1, 2, 4 and 8 are fast market, yesterday, old and stale. Bits 16, 32 and 64 are the
		/// net change, tested in the order positive, negative, zero, so the first set bit wins. For
		/// example, 19 (16+2+1) gives fast market, yesterday and POSITIVE, and 48 (16+32) gives
		/// POSITIVE.
		/// </summary>
		public static OptionPriceStatusData ConvertCdpOptionPriceStatus(int? status)
		{
			if (!status.HasValue)
				return OptionPriceStatusData.Empty;
			int value = status.Value;
			NetChangeType netChangeType = (value & 16) != 0 ? NetChangeType.POSITIVE
				: (value & 32) != 0 ? NetChangeType.NEGATIVE
				: (value & 64) != 0 ? NetChangeType.ZERO : NetChangeType.NONE;
			return new OptionPriceStatusData((value & 1) != 0, (value & 2) != 0, (value & 4) != 0, (value & 8) != 0, netChangeType);
		}

		/// <summary>
		/// The generic argument follows the specification's type, and any unlisted type falls back
		/// to string. Nothing is subscribed until Subscribe is called.
		/// </summary>
		public static ISubscribableValueOutput CreateLabelOutput(ILabelProvider labelProvider, IScaleProvider scaleProvider, ITimeZoneManager timeZoneManager,
			Guid optionContextId, string symbol, string labelTypeId, LabelSpecification labelSpecification, DialectMode dialectMode)
		{
			var parameters = new LabelSubscriptionParameters { OptionContextId = optionContextId, DialectMode = dialectMode };
			switch (labelSpecification.Type)
			{
				case LabelOutputType.DateTime:
					return new LabelValueOutput<DateTime>(labelProvider, symbol, labelTypeId, parameters);
				case LabelOutputType.Double:
					return new LabelValueOutput<double>(labelProvider, symbol, labelTypeId, parameters);
				case LabelOutputType.Integer:
					return new LabelValueOutput<int>(labelProvider, symbol, labelTypeId, parameters);
				case LabelOutputType.Decimal:
					return new LabelValueOutput<decimal>(labelProvider, symbol, labelTypeId, parameters);
				default:
					return new LabelValueOutput<string>(labelProvider, symbol, labelTypeId, parameters);
			}
		}

		/// <summary>
		/// Subscribes lazily to a single label. While not subscribed, State is NotAvailable and
		/// Value is null.
		/// </summary>
		private sealed class LabelValueOutput<T> : ISubscribableValueOutput<T>
		{
			private readonly ILabelProvider _labelProvider;
			private readonly string _symbol;
			private readonly string _labelTypeId;
			private readonly LabelSubscriptionParameters _parameters;
			private Framework.Domain.DataContract.Observers.IObserver<OutputData<T>> _observer;

			public LabelValueOutput(ILabelProvider labelProvider, string symbol, string labelTypeId, LabelSubscriptionParameters parameters)
			{
				_labelProvider = labelProvider;
				_symbol = symbol;
				_labelTypeId = labelTypeId;
				_parameters = parameters;
			}

			public ValueRequestState State => _observer == null ? ValueRequestState.NotAvailable : _observer.GetState().Status.Convert();
			public OutputData<T> Value => _observer?.GetLast();

			public void Subscribe()
			{
				// The null check makes repeated Subscribe calls no-ops, so at most one observer is
				// held.
				if (_observer == null)
					_observer = _labelProvider.Subscribe(_symbol, new[] { _labelTypeId }, PriceScale.ExchangeScale, new OutputDataMapper(), _parameters);
			}

			public void Unsubscribe()
			{
				// The observer is released before the reference is cleared. Calling this when not
				// subscribed does nothing.
				_observer?.Release();
				_observer = null;
			}

			private sealed class OutputDataMapper : IDataMapper<OutputData<T>>
			{
				/// <summary>
				/// Column 0 is read as a string whatever T is.
				/// </summary>
				public OutputData<T> Create(IDataRow dataRow) => new OutputData<T>(dataRow.AsString(0));
				/// <summary>
				/// Empty is null, so Value stays null until the first row arrives.
				/// </summary>
				public OutputData<T> Empty => null;
			}
		}
	}
}

namespace QUAREVIA.Market.Service.LabelComponents.AggregatingLabelProvider
{
	/// <summary>
	/// Both Subscribe overloads pass straight through to the wrapped provider. The suspend count is
	/// exposed only through IsSuspended.
	/// </summary>
	public sealed class AggregatingLabelProvider : ILabelProvider
	{
		private readonly ILabelProvider _labelProvider;
		private int _suspendCount;

		public AggregatingLabelProvider(ILabelProvider labelProvider)
		{
			_labelProvider = labelProvider;
		}

		public bool IsSuspended => _suspendCount > 0;

		public void SuspendSubscriptions() => _suspendCount++;

		/// <summary>
		/// Clamped at zero so that extra Resume calls cannot drive the count negative and cancel a
		/// later Suspend.
		/// </summary>
		public void ResumeSubscriptions() => _suspendCount = Math.Max(0, _suspendCount - 1);

		public Framework.Domain.DataContract.Observers.IObserver<T> Subscribe<T>(string symbol, IEnumerable<string> labelTypeIds, PriceScale priceScale,
			IDataMapper<T> dataMapper, LabelSubscriptionParameters parameters)
		{
			return _labelProvider.Subscribe(symbol, labelTypeIds, priceScale, dataMapper, parameters);
		}

		public Framework.Domain.DataContract.Observers.IObserver<T> Subscribe<T>(string symbol, IList<LabelSubscriptionData> labels, IDataMapper<T> dataMapper,
			LabelSubscriptionParameters parameters)
		{
			return _labelProvider.Subscribe(symbol, labels, dataMapper, parameters);
		}
	}
}

namespace QUAREVIA.Market.UI.AccessoriesContract
{
	public interface IViewLauncher
	{
		void LaunchTimeAndSalesView(long documentId);
		void LaunchSnapQuoteView(long documentId);
		void LaunchPreferredTriView(long documentId);
		void LaunchIntradayChartView(long documentId);
		void LaunchHistoricalChartView(long documentId);
		void ActivateOrLaunchDefaultDoubleClickView(long documentId, string symbol);
	}
}

namespace QUAREVIA.Market.UI.Accessories
{
	using QUAREVIA.Market.UI.AccessoriesContract;

	/// <summary>
	/// Each method launches a fixed view name. Only the default double-click view is given the
	/// symbol; all the others pass null.
	/// </summary>
	public sealed class ViewLauncher : IViewLauncher
	{
		private readonly IAoObjectsFactory _aoObjectsFactory;

		public ViewLauncher(IAoObjectsFactory aoObjectsFactory)
		{
			_aoObjectsFactory = aoObjectsFactory;
		}

		public void LaunchTimeAndSalesView(long documentId) => _aoObjectsFactory.LaunchView("TimeAndSales", documentId, null);
		public void LaunchSnapQuoteView(long documentId) => _aoObjectsFactory.LaunchView("SnapQuote", documentId, null);
		public void LaunchPreferredTriView(long documentId) => _aoObjectsFactory.LaunchView("PreferredTrading", documentId, null);
		public void LaunchIntradayChartView(long documentId) => _aoObjectsFactory.LaunchView("IntradayChart", documentId, null);
		public void LaunchHistoricalChartView(long documentId) => _aoObjectsFactory.LaunchView("HistoricalChart", documentId, null);
		public void ActivateOrLaunchDefaultDoubleClickView(long documentId, string symbol) => _aoObjectsFactory.LaunchView("DefaultDoubleClick", documentId, symbol);
	}
}
