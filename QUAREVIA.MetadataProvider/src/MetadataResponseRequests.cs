using System.Collections.Generic;
using System.Linq;
using DotNetComponentsLib;
using QUAREVIA.Market.Domain.Metadata.Instrument;
using QUAREVIA.Market.Domain.Metadata.Protocol;

namespace QUAREVIA.MetadataProvider
{
	/// <summary>
	/// Base for requests whose result is a whole MetadataResponse.
	/// </summary>
	public abstract class MetadataResponseRequest : Request
	{
		protected MetadataResponseRequest(int requestId)
			: base(requestId)
		{
		}

		public MetadataResponse Response { get; private set; }

		public void OnResponse(MetadataResponse response, string error)
		{
			// The receive time is recorded even when the response turns out to be a failure.
			SetResponseReceivedTime();
			// On failure Response stays null, so IsDataAvailable stays false.
			if (!MetadataUtils.CheckRequestSuccess(this, response, error))
				return;
			Response = response;
			OnResponse();
		}

		protected override bool IsDataAvailable => Response != null;
	}

	public sealed class ExchangeListRequest : MetadataResponseRequest, IExchangeListRequest
	{
		public ExchangeListRequest(int requestId) : base(requestId) { }
	}

	public sealed class InstrumentListRequest : MetadataResponseRequest, IInstrumentListRequest
	{
		public InstrumentListRequest(int requestId) : base(requestId) { }
	}

	public sealed class DialectUserInterfaceInfoRequest : MetadataResponseRequest, IDialectUserInterfaceInfoRequest
	{
		public DialectUserInterfaceInfoRequest(int requestId) : base(requestId) { }
	}

	public sealed class ContributorInfoRequest : MetadataResponseRequest, IContributorInfoRequest
	{
		public ContributorInfoRequest(int requestId) : base(requestId) { }
	}

	public sealed class MarketDataTagRequest : MetadataResponseRequest, IMarketDataTagRequest
	{
		public MarketDataTagRequest(int requestId) : base(requestId) { }
	}

	public sealed class DialectMetadataRequest : MetadataResponseRequest, IDialectMetadataRequest
	{
		public DialectMetadataRequest(int requestId, byte dialectCode)
			: base(requestId)
		{
			DialectCode = dialectCode;
		}

		public byte DialectCode { get; }
	}

	/// <summary>
	/// Not a MetadataResponseRequest. Its data is pushed in directly through OnResponse rather than
	/// coming from a response.
	/// </summary>
	public sealed class MarketStatusMappingMetadataRequest : Request, IMarketStatusMappingMetadataRequest
	{
		public MarketStatusMappingMetadataRequest(int requestId) : base(requestId) { }

		public MarketStatusMappingMetadata[] Data { get; private set; }

		public void OnResponse(IEnumerable<MarketStatusMappingMetadata> values)
		{
			// ToArray takes a snapshot, so later changes to the source do not show. values must
			// not be null.
			Data = values.ToArray();
			OnResponse();
		}

		protected override bool IsDataAvailable => Data != null;
	}
}
