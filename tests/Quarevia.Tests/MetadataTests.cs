using System;
using System.Collections.Generic;
using System.Threading;
using DotNetComponentsLib;
using QUAREVIA.Framework.Core.Components;
using QUAREVIA.Framework.Core.MessageProcessorContract;
using QUAREVIA.Framework.Core.UnicasterContract;
using QUAREVIA.Framework.Interop.Components;
using QUAREVIA.Framework.Service.IniFileContract;
using QUAREVIA.Market.Client.ImsConnection;
using QUAREVIA.Market.Domain.Metadata.Instrument;
using QUAREVIA.Market.Domain.Metadata.Instrument.Interfaces;
using QUAREVIA.Market.Domain.Metadata.Protocol;
using QUAREVIA.Market.Domain.Metadata.Protocol.Enums;
using QUAREVIA.Metadata.Domain.Metadata.Instrument.Enums;
using Xunit;

namespace Quarevia.Tests
{
    public class MetadataTests
    {
        /// <summary>
        /// Resolves only F.US.EPZ6, to instrument id 1, and leaves any other symbol unresolved.
        /// Send answers with chunks 2, 0 and 1, whose instruments are ids 3, 1 and 2.
        /// </summary>
        private class Ims : IImsDataAccess, IMessageProcessor
        {
            public ConnectionStatus ConnectionStatus => ConnectionStatus.Connected;
            public event EventHandler<ConnectionStatusEventArgs> ConnectionStatusChanged;
            public readonly List<MetadataRequest> Requests = new List<MetadataRequest>();

            public void RequestMetadata(MetadataRequest request, Action<MetadataResponse, string> onResponse, TimeSpan timeOut)
            {
                Requests.Add(request);
                var response = new MetadataResponse();
                if (Array.IndexOf(request.Symbols, "F.US.EPZ6") >= 0)
                {
                    response.ResolvedSymbols["F.US.EPZ6"] = 1;
                    response.Metadata = Chunk(1);
                }
                onResponse(response, null);
            }

            public void Send(object request, Action<object> onMessage)
            {
                // The order 2, 0, 1 makes the join depend on ChunkNumber rather than arrival
                // order.
                foreach (int chunk in new[] { 2, 0, 1 })
                    onMessage(new MetadataResponse { ChunkNumber = chunk, ChunkCount = 3, Metadata = Chunk(chunk + 1) });
            }
        }

        private class IniFile : IIniFile
        {
            public string GetValue(string section, string key, string defaultValue) => defaultValue;
            public string GetValue(string section, string key, string defaultValue, IniFileIdentifier identifier) => defaultValue;
            public void SetValue(string section, string key, string value, IniFileIdentifier identifier) { }
        }

        private class Callback : IRequestCallback
        {
            public readonly ManualResetEvent Ready = new ManualResetEvent(false);
            public void OnReady() => Ready.Set();
            public void OnUpdate() { }
            public void OnProgress(int availableChunksCount, int totalChunksCount) { }
        }

        /// <summary>
        /// Builds a one-instrument container whose commodity (10), prefix (100) and currency (5)
        /// are all present, so the converter can follow every link. Only the instrument id varies
        /// between calls.
        /// </summary>
        private static MetadataContainer Chunk(int instrumentId)
        {
            var metadata = new MetadataContainer();
            metadata.Instruments[instrumentId] = new InstrumentMetadata
            {
                InstrumentId = instrumentId, FullName = "F.US.EPZ6", CSpecTypeCode = "F", CommodityId = 10, SymbolPrefixId = 100
            };
            metadata.Commodities[10] = new CommodityMetadata
            {
                CommodityType = TickerPlantCommodityType.Futures, CountryCode = "US", CurrencyId = 5,
                InstrumentCounts = { [InstrumentType.Commodity] = 1 }
            };
            metadata.PrefixMetadatas[100] = new PrefixMetadata { SymbolPrefix = "EP", Description = "E-mini S&P 500" };
            metadata.Currencies[5] = new CurrencyMetadata { CurrencyName = "USD" };
            return metadata;
        }

        [Fact]
        public void SplitHandlerJoinsAllChunksIntoOneResponse()
        {
            var ims = new Ims();
            var handler = new SplitMetadataMessageHandler(ims, ims);
            MetadataResponse joined = null;
            int calls = 0;
            handler.Send(new MetadataRequest(), (response, error) => { joined = response; calls++; }, TimeSpan.FromSeconds(5));
            // All three chunks must end in a single callback, not one per chunk.
            Assert.Equal(1, calls);
            // Chunks 0, 1 and 2 carry instrument ids 1, 2 and 3, so all three ids must be present
            // after the join.
            Assert.Equal(new[] { 1, 2, 3 }, new SortedSet<int>(joined.Metadata.Instruments.Keys));
        }

        /// <summary>
        /// Delivers chunk 0 of 2 and never the second one.
        /// </summary>
        private class ChunkLosingProcessor : IMessageProcessor
        {
            public void Send(object request, Action<object> onMessage)
                => onMessage(new MetadataResponse { ChunkNumber = 0, ChunkCount = 2, Metadata = Chunk(1) });
        }

        [Fact]
        public void SplitHandlerReportsAnErrorWhenAChunkNeverComes()
        {
            var handler = new SplitMetadataMessageHandler(new Ims(), new ChunkLosingProcessor());
            var answered = new ManualResetEvent(false);
            MetadataResponse joined = null;
            string error = null;
            // Only the 200 ms timeout can end this request, so the answer is awaited through an
            // event.
            handler.Send(new MetadataRequest(), (response, e) => { joined = response; error = e; answered.Set(); }, TimeSpan.FromMilliseconds(200));
            Assert.True(answered.WaitOne(5000));
            // A partial join is not handed out: the response is null and an error is set.
            Assert.Null(joined);
            Assert.NotNull(error);
        }

        [Fact]
        public void InstrumentInfoReadsContributorParametersWithoutParam()
        {
            var metadata = Chunk(1);
            // The Params element has no Param children; conversion must still succeed and leave no
            // price tick offset.
            metadata.PrefixMetadatas[100].ContributorParameters.Add(new ContributorParameter { AdjustmentParams = "<Params />" });
            // The lookup delegate never finds another instrument.
            var info = QUAREVIA.MetadataProvider.MetadataConverter.CreateInstrumentInfo(metadata.Instruments[1], metadata.Commodities[10],
                metadata.PrefixMetadatas[100], metadata.Currencies[5], null, (int id, out IInstrumentMetadata i) => { i = null; return false; },
                new InstrumentInfoRequestParams { Mode = InstrumentInfoRequestMode.IIRM_Default });
            Assert.Equal("F.US.EPZ6", info.QuareviaFullName);
            Assert.False(info.HasPriceTickOffset);
        }

        [Fact]
        public void MetadataProviderAnswersInstrumentRequestForTheComHost()
        {
            var ims = new Ims();
            var components = new ComponentManager();
            components.Register<IImsDataAccess>(ims);
            components.Register<IIniFile>(new IniFile());
            // Registered before the provider is created and started.
            ComponentManagerAx.ComponentManagerInstance = components;
            IMetadataProvider provider = new QUAREVIA.MetadataProvider.MetadataProvider();
            provider.Start();
            // Cleared so results cached by another test cannot answer without a request reaching
            // Ims.
            provider.ClearCache();

            // Mixes a symbol Ims resolves with one it does not.
            var request = (IInstrumentInfoRequest)provider.GetInstrumentInfo(7, new[] { "F.US.EPZ6", "F.US.NONE" },
                new InstrumentInfoRequestParams { Mode = InstrumentInfoRequestMode.IIRM_Default });
            var callback = new Callback();
            request.SetCallback(callback);
            // The callback is attached only after the request is made, and OnReady is still
            // expected.
            Assert.True(callback.Ready.WaitOne(10000));
            InstrumentInfo[] data = request.GetData();
            provider.Shutdown();

            Assert.Null(request.GetError());
            Assert.Equal(InstrumentResolutionResult.Success, data[0].ResolutionResult);
            Assert.Equal("F.US.EPZ6", data[0].QuareviaFullName);
            Assert.Equal("EP", data[0].BasicInfo.name);
            Assert.Equal(contracttype.Futures, data[0].CSpecType);
            Assert.Equal("USD", data[0].currency);
            // The unknown symbol gets NotFound without failing the whole request.
            Assert.Equal(InstrumentResolutionResult.NotFound, data[1].ResolutionResult);
            // Both symbols go to Ims in a single request.
            Assert.Single(ims.Requests);
        }
    }
}
