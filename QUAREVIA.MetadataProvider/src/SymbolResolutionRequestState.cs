/*
 * Tracks one symbol-resolution request position by position, so the output array keeps the
 * caller's order even when symbols repeat. A map from each proposed symbol to all of its indices
 * lets one result fill every duplicate, and a set of pending indices decides when the request is
 * Ready. Results arrive through Update and are read back through Data, Items or GetPendingSymbols.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using QUAREVIA.Market.Domain.Metadata.Instrument.Interfaces;
using QUAREVIA.Market.Domain.Metadata.Protocol.Enums;
using DotNetComponentsLib;

namespace QUAREVIA.MetadataProvider
{
	internal sealed class SymbolResolutionRequestState<TOutput>
		where TOutput : struct
	{
		/// <summary>
		/// One position's state: the symbol as requested and, once resolved, the instrument, the
		/// response flags and the output struct.
		/// </summary>
		public class Item
		{
			public readonly string ProposedSymbol;
			public readonly IInstrumentMetadata Instrument;
			public readonly ResolutionResponseFlags ResponseFlags;
			public readonly TOutput Data;

			/// <summary>
			/// Placeholder for an unresolved position: there is no instrument, and the output is
			/// default(TOutput).
			/// </summary>
			public Item(string proposedSymbol)
				: this(proposedSymbol, new TOutput())
			{
			}

			public Item(string proposedSymbol, TOutput data)
			{
				ProposedSymbol = proposedSymbol;
				Data = data;
			}

			public Item(string proposedSymbol, IInstrumentMetadata instrument, TOutput data, ResolutionResponseFlags responseFlags = ResolutionResponseFlags.None)
			{
				ProposedSymbol = proposedSymbol;
				Instrument = instrument;
				Data = data;
				ResponseFlags = responseFlags;
			}

            /// <summary>
            /// Without the MayHaveHigherOptimalPriority flag no follow-up is needed. With it, a
            /// follow-up is needed when the new instrument's RelativeOrder differs, or when both
            /// are futures and IsMostActive differs.
            /// </summary>
            public bool NeedFollowUpRequest(IInstrumentMetadata newInstrument)
            {
                if ((ResponseFlags & ResolutionResponseFlags.MayHaveHigherOptimalPriority) == 0)
                    return false;

                if (newInstrument.RelativeOrder != Instrument.RelativeOrder)
                    return true;

                if (newInstrument is IFutureInstrumentMetadata newFuture && 
                    Instrument is IFutureInstrumentMetadata oldFuture &&
                    newFuture.IsMostActive != oldFuture.IsMostActive)
                {
                    return true;
                }

                return false;
            }
        }

		private readonly IList<Item> _requestItems;
		private readonly IDictionary<string, List<int>> _proposedSymbolToIndicesMap;
		private readonly HashSet<int> _pendingSymbolIndices;

		public SymbolResolutionRequestState(string[] symbols, InstrumentInfoRequestParams requestParams)
		{
			symbols.VerifyArgumentNotNull("symbols");
			// An empty symbol list is rejected, since a request with nothing pending would be
			// Ready from the start.
			QUAREVIAUtils.VerifyArgument(symbols.Length != 0, "Cannot create request without symbols");
			Params = requestParams;

			_requestItems = symbols.Select(symbol => new Item(symbol)).ToList();
			_proposedSymbolToIndicesMap = new Dictionary<string, List<int>>(symbols.Length);
			_pendingSymbolIndices = new HashSet<int>();
			// For ["A","B","A"] this builds A→[0,2] and B→[1], with {0,1,2} pending.
			for (var i = 0; i < symbols.Length; ++i)
			{
				getOrCreateValue(_proposedSymbolToIndicesMap, symbols[i]).Add(i);
				_pendingSymbolIndices.Add(i);
			}
		}

		public override string ToString()
		{
			return
				new ToStringUtility(GetType()).Append("Symbols", Symbols)
					.Append("Type", Params.Type)
					.Append("Mode", Params.Mode)
					.Append("Dialect", Params.DialectCode)
					.Append("Countries", Params.PreferredCountries)
					.Append("Types", Params.PreferredTypes)
					.Append("Dead", Params.ResolveDeadInstrument)
					.Append("Updates", Params.NeedUpdates)
					.ToString();
		}

		public void Update(IEnumerable<Item> symbolOutputInfos)
		{
			symbolOutputInfos.VerifyArgumentNotNull("symbolOutputInfos");
			// A result for "A" fills both index 0 and index 2 and clears them from pending. A
			// symbol that was not requested is logged and skipped, and the remaining results are
			// still applied.
			foreach (var updatedInfo in symbolOutputInfos)
			{
				try
				{
					foreach (var index in getInstrumentIndices(updatedInfo.ProposedSymbol))
					{
						_requestItems[index] = updatedInfo;
						_pendingSymbolIndices.Remove(index);
					}
				}
				catch (ArgumentException e)
				{
					Log.Warn(e, "[SymbolResolutionRequestState.Update] Unexpected response.");
				}
			}
		}

		public string[] GetPendingSymbols()
		{
			// A duplicated symbol appears once for each pending index, and the order follows the
			// set's enumeration.
			List<string> result = new List<string>(_pendingSymbolIndices.Count);
			foreach (var symbolIndex in _pendingSymbolIndices)
			{
				result.Add(_requestItems[symbolIndex].ProposedSymbol);
			}
			return result.ToArray();
		}

		public IEnumerable<string> Symbols
		{
			get
			{
				return _requestItems.Select(item => item.ProposedSymbol).ToList();
			}
		}

		public InstrumentInfoRequestParams Params { get; private set; }

		public TOutput[] Data
		{
			get
			{
				// Outputs come in request order; positions still pending hold default(TOutput).
				return _requestItems.Select(item => item.Data).ToArray();
			}
		}

		public IEnumerable<Item> Items
		{
			get
			{
				return _requestItems;
			}
		}

		public bool Ready
		{
			get
			{
				return _pendingSymbolIndices.Count == 0;
			}
		}

		private IEnumerable<int> getInstrumentIndices(string instrument)
		{
			List<int> index;
			if (_proposedSymbolToIndicesMap.TryGetValue(instrument, out index))
			{
				return index;
			}

			throw new ArgumentException(string.Format("Requested instruments don't include {0}.", instrument));
		}

		private static TValue getOrCreateValue<TKey, TValue>(IDictionary<TKey, TValue> container, TKey key) where TValue : new()
		{
			TValue value;
			if (!container.TryGetValue(key, out value))
			{
				value = new TValue();
				container.Add(key, value);
			}
			return value;
		}
	}
}
