/*
 * Binds in-band bytestream data IQ requests to this handler and passes each one straight to the
 * base class's generic IQ request handling, so the type adds only the packet-type registration.
 */
using System.Drawing.Imaging;
using System.Security.Cryptography;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.Trace;

using Raldatro.DrareTro.Server.ServerCore.Data;

using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
    [Traceable(TraceLevel.Normal)]
    public class IQInBandBytestreamDataHandlers : IQPacketHandlerBase
    {

        #region Initialization
        public IQInBandBytestreamDataHandlers(InProcessGatewayBase g)
            : base(g)
        {
        }
        #endregion

        #region Handlers


        [HandlesPacketOfType(typeof(InBandBytestreamDataRequest))]
        protected void InBandBytestreamDataRequestHandler(PacketTransaction pt)
        {
            BasicIQRequestHandler(pt);
        }


        #endregion
    }
}
