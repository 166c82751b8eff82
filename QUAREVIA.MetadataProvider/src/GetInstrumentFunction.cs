/*
 * Declares a try-style delegate that looks up instrument metadata by integer id, returning it
 * through an out parameter.
 */
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Market.Domain.Metadata.Instrument.Interfaces;
using QUAREVIA.Market.Domain.Metadata.Protocol.Enums;

namespace QUAREVIA.MetadataProvider
{
    public delegate bool GetInstrumentFunction(int id, out IInstrumentMetadata instrument);
}
