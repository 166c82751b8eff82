using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QUAREVIA.Framework.Domain.Data.TimeSeries;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.CdpClientContract.InstrumentGroup;
using QUAREVIA.Framework.Service.CdpClientContract.Label;
using QUAREVIA.Framework.Service.CdpClientContract.Scale;
using QUAREVIA.Framework.Service.ExpressionResolutionManagerContract;

namespace QUAREVIA.Options.OptionWindow.Example
{
	/// <summary>In-memory market data standing in for the CDP connection: one option chain with two months.</summary>
	public sealed class DemoMarket : ICdpAdapter, ILabelProvider, IInstrumentGroupProvider, IScaleProvider, IExpressionResolutionManager
	{
		/// <summary>
		/// Resolutions are queued rather than raised inside PlaceRequest, so the caller holds the
		/// request id before its event arrives. Pump delivers them.
		/// </summary>
		private readonly Queue<Action> _pending = new Queue<Action>();
		/// <summary>
		/// Pre-incremented, so the first id issued is 1.
		/// </summary>
		private uint _lastRequestId;

		public DemoMarket(string commodity, double underlyingPrice, params int[] strikes)
		{
			Commodity = commodity;
			UnderlyingPrice = underlyingPrice;
			Strikes = strikes;
			// Each pair is a month code and a four-digit year. The symbol code below relies on the
			// year being at least four characters long.
			Months = new[] { Tuple.Create("Z", "2024"), Tuple.Create("H", "2025") };
		}

		public string Commodity { get; private set; }
		public double UnderlyingPrice { get; private set; }
		public int[] Strikes { get; private set; }
		public Tuple<string, string>[] Months { get; private set; }
		/// <summary>
		/// The strike closest to the underlying. OrderBy is stable, so a tie goes to the strike
		/// listed first. With 4052.25 and strikes 4000 to 4100 in steps of 25, this gives 4050
		/// (distance 2.25).
		/// </summary>
		public int AtTheMoneyStrike => Strikes.OrderBy(strike => Math.Abs(strike - UnderlyingPrice)).First();

		public ILabelProvider LabelProvider => this;
		public IInstrumentGroupProvider InstrumentGroupProvider => this;
		public IScaleProvider ScaleProvider => this;

		public event EventHandler<ResolvedExpressionArgs> ExpressionResolved;
		public event EventHandler<ResolvedExpressionArgs> ExpressionRemoved;

		/// <summary>
		/// Example: ("ES", "Z", "2024", "C", 4050) gives "ES Z24 C4050".
		/// </summary>
		public static string OptionSymbol(string commodity, string month, string year, string prefix, int strike) =>
			commodity + " " + month + year.Substring(2) + " " + prefix + strike.ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// Runs queued actions until the queue is empty, including actions enqueued while pumping.
		/// </summary>
		public void Pump()
		{
			while (_pending.Count > 0)
				_pending.Dequeue()();
		}

		public uint PlaceRequest(string expression) => placeRequest(expression, false);

		public uint PlaceRequestQuarevia(string quareviaSymbol) => placeRequest(quareviaSymbol, true);

		public void ReleaseRequest(uint requestId)
		{
		}

		private uint placeRequest(string expression, bool isQuareviaSymbol)
		{
			var requestId = ++_lastRequestId;
			// Null becomes empty, and matching ignores case and surrounding spaces.
			// ProposedExpression still keeps the raw input.
			var text = (expression ?? string.Empty).Trim().ToUpperInvariant();
			var data = new ResolvedExpressionData { ProposedExpression = expression, LaunchSymbol = isQuareviaSymbol ? "=" + expression : expression };
			// A month symbol is the commodity, the month code and the last year digit, e.g. "ESZ4"
			// for ("Z", "2024").
			var month = Months.FirstOrDefault(m => text == Commodity + m.Item1 + m.Item2.Substring(3));
			// The bare commodity resolves to the first month. Anything else stays unresolved but
			// is still reported through the event.
			if (text == Commodity || month != null)
			{
				month = month ?? Months[0];
				data.IsResolved = true;
				data.QuareviaFullSymbol = text;
				data.CountryCode = "US";
				data.OptionCommodityName = Commodity;
				data.QuareviaOptionCommodityName = Commodity;
				data.MonthCode = month.Item1;
				data.Year = month.Item2;
			}
			// Raised only by Pump. If no handler is attached at that moment, the result is
			// dropped.
			_pending.Enqueue(() => ExpressionResolved?.Invoke(this, new ResolvedExpressionArgs(requestId, data)));
			return requestId;
		}

		public QUAREVIA.Framework.Domain.DataContract.Observers.IObserver<IEnumerable<T>> SubscribeOnOptionGroup<T>(string symbol, IDataMapper<T> dataMapper, InstrumentAttributes attributes,
			OptionGroupSubscriptionParameters parameters, EntryDuplicationMode duplicationMode, DialectMode dialectMode, DataUpdateMode dataUpdateMode)
		{
			var rows = new List<object[]>();
			// The commodity is the text after the first '.', or the whole symbol when there is no
			// dot (IndexOf gives -1, plus 1 is 0).
			var commodity = symbol.Substring(symbol.IndexOf('.') + 1);
			// The series number is 1-based, and null, 0 or negative values pick the first month. A
			// number above Months.Length throws.
			var month = Months[Math.Max(0, (parameters.OptionSeriesStartNumber ?? 1) - 1)];
			// Branch order matters. Without a series number the month list is returned, otherwise
			// the first matching attribute decides the row shape.
			if (commodity == Commodity && !parameters.OptionSeriesStartNumber.HasValue)
			{
				rows.AddRange(Months.Select(m => new object[] { m.Item1, m.Item2 }));
			}
			else if (commodity == Commodity && (attributes & InstrumentAttributes.BestBidBestAskBestBidVolumeBestAskVolume) != 0)
			{
				// Row is (strike, 1 for the at-the-money strike, else 0).
				rows.AddRange(Strikes.Select(strike => new object[] { strike, strike == AtTheMoneyStrike ? 1 : 0 }));
			}
			else if (commodity == Commodity && (attributes & InstrumentAttributes.TheoPrice) != 0)
			{
				// All calls come first, then all puts. Each row is (prefix, strike, "=" + option
				// symbol).
				foreach (var prefix in new[] { "C", "P" })
					rows.AddRange(Strikes.Select(strike => new object[] { prefix, strike, "=" + OptionSymbol(Commodity, month.Item1, month.Item2, prefix, strike) }));
			}
			else if (commodity == Commodity)
			{
				foreach (var prefix in new[] { "C", "P" })
					rows.AddRange(Strikes.Select(strike => new object[] { prefix, month.Item1, month.Item2, strike, OptionSymbol(Commodity, month.Item1, month.Item2, prefix, strike) }));
			}
			// An unknown commodity yields no rows, which is reported as Error with an empty list.
			return new DemoObserver<IEnumerable<T>>(rows.Count == 0 ? ObserverStatus.Error : ObserverStatus.Subscribed,
				rows.Select(row => dataMapper.Create(new DemoRow(row))).ToList());
		}

		public QUAREVIA.Framework.Domain.DataContract.Observers.IObserver<T> Subscribe<T>(string symbol, IEnumerable<string> labelTypeIds, PriceScale priceScale, IDataMapper<T> dataMapper,
			LabelSubscriptionParameters parameters)
		{
			return new DemoObserver<T>(ObserverStatus.Subscribed, dataMapper.Create(new DemoRow(labelTypeIds.Select(label => labelValue(symbol, label)).ToArray())));
		}

		public QUAREVIA.Framework.Domain.DataContract.Observers.IObserver<T> Subscribe<T>(string symbol, IList<LabelSubscriptionData> labels, IDataMapper<T> dataMapper, LabelSubscriptionParameters parameters)
		{
			return Subscribe(symbol, labels.Select(label => label.LabelTypeId), PriceScale.ExchangeScale, dataMapper, parameters);
		}

		/// <summary>
		/// Expects "commodity month prefix+strike". With fewer than three parts the strike is 0 and
		/// the instrument is priced as a put. Labels that read parts[1] need at least two parts.
		/// </summary>
		private object labelValue(string symbol, string label)
		{
			var parts = symbol.Split(' ');
			var isCall = parts.Length > 2 && parts[2].StartsWith("C", StringComparison.Ordinal);
			var strike = parts.Length > 2 ? int.Parse(parts[2].Substring(1), CultureInfo.InvariantCulture) : 0;
			// Intrinsic value plus 10. With underlying 4052.25, C4000 gives 52.25 + 10 = 62.25, so
			// bid is 62.00 and ask is 62.50.
			var price = Math.Max(0, isCall ? UnderlyingPrice - strike : strike - UnderlyingPrice) + 10;
			switch (label)
			{
				case "optionundsymbol": return Commodity + parts[1];
				case "longdescription": return Commodity + " options, " + parts[1] + ", demo";
				case "underlyingprice": return UnderlyingPrice.ToString("F2", CultureInfo.InvariantCulture);
				case "expirationdate": return new DateTime(2024, 12, 20);
				case "averagevolatility": return 18.5;
				case "optionintrate": return 4.25;
				case "optionpricestatus": return 0;
				case "bid": return (price - 0.25).ToString("F2", CultureInfo.InvariantCulture);
				case "ask": return (price + 0.25).ToString("F2", CultureInfo.InvariantCulture);
				case "delta": return (isCall ? 0.5 : -0.5).ToString("F2", CultureInfo.InvariantCulture);
				// Any other label gets the mid price.
				default: return price.ToString("F2", CultureInfo.InvariantCulture);
			}
		}

		private sealed class DemoRow : IDataRow
		{
			private readonly object[] _values;

			public DemoRow(object[] values)
			{
				_values = values;
			}

			public bool IsCompleted => true;
			public string AsString(int index) => Convert.ToString(value(index), CultureInfo.InvariantCulture);
			public int AsInt32(int index) => Convert.ToInt32(value(index), CultureInfo.InvariantCulture);
			/// <summary>
			/// Null is checked first because Convert turns null into 0, not null.
			/// </summary>
			public int? AsNullableInt32(int index) => value(index) == null ? (int?)null : AsInt32(index);
			public double? AsNullableDouble(int index) => value(index) == null ? (double?)null : Convert.ToDouble(value(index), CultureInfo.InvariantCulture);
			/// <summary>
			/// Only a boxed DateTime passes. Any other type gives null.
			/// </summary>
			public DateTime? AsNullableUtcDateTime(int index) => value(index) as DateTime?;

			private object value(int index)
			{
				// Fails with an ArgumentOutOfRangeException naming the index, for any position
				// outside the row.
				if (index < 0 || index >= _values.Length) throw new ArgumentOutOfRangeException(nameof(index));
				return _values[index];
			}
		}

		/// <summary>
		/// Snapshot observer. Status and value are fixed at construction, and Release does nothing.
		/// </summary>
		private sealed class DemoObserver<T> : QUAREVIA.Framework.Domain.DataContract.Observers.IObserver<T>
		{
			private readonly ObserverState _state;
			private readonly T _last;

			public DemoObserver(ObserverStatus status, T last)
			{
				_state = new ObserverState(status);
				_last = last;
			}

			public event EventHandler<DataEventArgs<ObserverState>> StateChanged;
			public event EventHandler<DataEventArgs<T>> LastChanged;
			public ObserverState GetState() => _state;
			public T GetLast() => _last;
			public void Release() { }
		}
	}
}
