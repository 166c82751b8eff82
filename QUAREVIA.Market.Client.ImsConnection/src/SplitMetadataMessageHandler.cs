/*
 * Adapts the generic request and response handler to metadata messages, so that each incoming
 * response reports its chunk number and total chunk count to the progress state.
 */
using QUAREVIA.Framework.Core.MessageProcessorContract;
using QUAREVIA.Market.Domain.Metadata.Protocol;

namespace QUAREVIA.Market.Client.ImsConnection
{
    /// <summary>
    /// Sends MetadataRequest and gets MetadataResponse in chunks, tracking their progress.
    /// </summary>
    internal sealed class SplitMetadataMessageHandler : MessageHandler<MetadataRequest, MetadataResponse>
    {
        public SplitMetadataMessageHandler(IImsDataAccess imsDataAccess, IMessageProcessor messageProcessor)
            : base(imsDataAccess, messageProcessor)
        { }

        protected override void SetResponseProgress(MetadataResponse response, ChunkProgressState progressState)
        {
            // The chunk count is read from every response rather than once, and this class keeps
            // no chunk state of its own.
            progressState.AddNewChunk(response.ChunkNumber, response.ChunkCount);
        }
    }
}
