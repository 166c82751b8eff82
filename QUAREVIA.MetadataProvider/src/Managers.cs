using System;
using DotNetComponentsLib;
using QUAREVIA.Market.Client.ImsConnection;
using QUAREVIA.Market.Domain.Metadata.Protocol;
using QUAREVIA.Market.Domain.Metadata.Protocol.Enums;

namespace QUAREVIA.MetadataProvider
{
	/// <summary>
	/// Base for managers that send a single metadata request per call and complete a request object
	/// from the callback.
	/// </summary>
	internal abstract class MetadataRequestManager
	{
		private readonly IImsDataAccess _imsDataAccess;
		private readonly MetadataCache _metadataCache;
		private readonly TimeSpan _imsRequestTimeout;

		protected MetadataRequestManager(IImsDataAccess imsDataAccess, MetadataCache metadataCache, TimeSpan imsRequestTimeout)
		{
			_imsDataAccess = imsDataAccess;
			_metadataCache = metadataCache;
			_imsRequestTimeout = imsRequestTimeout;
		}

		protected TRequest Send<TRequest>(TRequest request, MetadataRequest metadataRequest) where TRequest : MetadataResponseRequest
		{
			// Stamped before sending, so the measured time includes the whole round trip.
			request.SetRequestSentTime();
			_imsDataAccess.RequestMetadata(metadataRequest, (response, error) =>
			{
				// The cache is merged before the request completes, so consumers reading the cache
				// on completion already see the new data. A null response or a null cache skips
				// merging.
				if (response != null)
					_metadataCache?.Update(response);
				request.OnResponse(response, error);
			}, _imsRequestTimeout);
			// Returned at once. The result arrives later through the callback.
			return request;
		}
	}

	internal sealed class ExchangeManager : MetadataRequestManager
	{
		public ExchangeManager(IImsDataAccess imsDataAccess, MetadataCache metadataCache, TimeSpan imsRequestTimeout)
			: base(imsDataAccess, metadataCache, imsRequestTimeout) { }

		public IExchangeListRequest GetExchangeList(int requestId)
			=> Send(new ExchangeListRequest(requestId), new MetadataRequest { Type = MetadataRequestType.Exchanges });
	}

	internal sealed class InstrumentListRequestManager : MetadataRequestManager
	{
		public InstrumentListRequestManager(IImsDataAccess imsDataAccess, MetadataCache metadataCache, TimeSpan imsRequestTimeout)
			: base(imsDataAccess, metadataCache, imsRequestTimeout) { }

		public IInstrumentListRequest GetInstrumentList(int requestId, int exchangeId, contracttype contractType)
			=> Send(new InstrumentListRequest(requestId), new MetadataRequest
			{
				Type = MetadataRequestType.InstrumentList,
				ExchangeId = exchangeId,
				ContractType = MetadataConverter.Convert(contractType)
			});
	}

	internal sealed class DialectUserInterfaceManager : MetadataRequestManager
	{
		public DialectUserInterfaceManager(IImsDataAccess imsDataAccess, TimeSpan imsRequestTimeout)
			: base(imsDataAccess, null, imsRequestTimeout) { }

		public IDialectUserInterfaceInfoRequest GetDialectUserInterfaceInfo(int requestId, byte dialectCode, string knownRevision)
			=> Send(new DialectUserInterfaceInfoRequest(requestId), new MetadataRequest
			{
				Type = MetadataRequestType.DialectUserInterface,
				DialectCode = dialectCode,
				KnownRevision = knownRevision
			});
	}

	internal sealed class ContributorManager : MetadataRequestManager
	{
		public ContributorManager(IImsDataAccess imsDataAccess, MetadataCache metadataCache, TimeSpan imsRequestTimeout)
			: base(imsDataAccess, metadataCache, imsRequestTimeout) { }

		public IContributorInfoRequest MakeRequest(int requestId)
			=> Send(new ContributorInfoRequest(requestId), new MetadataRequest { Type = MetadataRequestType.Contributors });
	}
}
