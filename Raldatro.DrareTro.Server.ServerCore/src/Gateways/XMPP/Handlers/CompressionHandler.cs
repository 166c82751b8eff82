/*
 * Handles a client's stream compression request. An already compressed socket raises an
 * undefined-condition stream error. Otherwise the license edition is checked, and then the
 * domain's AllowCompression setting chooses between two paths. One replies with a failure message.
 * The other confirms, drops the socket's active session, switches the socket to the compressor
 * named in the request and records the compression feature as applied. The finally block marks the
 * transaction handled on every path, thrown license errors included.
 */
using Raldatro.Compression;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.Licensing;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers
{
    public class CompressionHandler : PacketHandlerBase
    {
        public CompressionHandler(XMPPGateway gw) : base (gw)
        {
        }

        [HandlesPacketOfType(typeof(CompressRequest),
            false, false, false, PacketMappingSocketCategoryEnum.Any)]
        public void HandleCompressRequest(PacketTransaction pt)
        {
            try
            {
                if (pt.Socket.Compressed)
                {
                    SessionManager.Server.HandleException(
                            new UndefinedConditionStreamException(pt.Socket.SocketID,
                                                                  "Stream is already compressed"));
                }
                else
                {
                    // Only the Professional and Enterprise editions pass; any other throws
                    // LicenseException, which still reaches the finally block.
                    if (LicenseInfo.Edition != ProductEdition.Professional
                        && LicenseInfo.Edition != ProductEdition.Enterprise)
                    {
                        throw new LicenseException("Your edition of DrareTro Server cannot compress streams.");
                    }

                    CompressRequest request = WConvert.ToCompressRequest(pt.Packet);

                    CompressedResponse response = new CompressedResponse(request);

                    // The domain is found from the socket ID, and that domain's properties decide
                    // whether compression is allowed.
                    if (SessionManager.GetDomainProperties(
                        SessionManager.GetDomain(pt.Socket.SocketID)).AllowCompression)
                    {
                        // Sent synchronously, before ChangeCompression switches the socket below.
                        SessionManager.SendPacketSynchronous(new CompressedResponse(request));
                    }
                    else
                    {
                        // The rejection carries the failure text and returns without touching the
                        // session, the socket or the feature list.
                        response.ComplianceFailureMessage =
                            "This server domain does not support compression";
                        SessionManager.SendAndForget(response);

                        return;
                    }

                    //Because the <compress> element is only allowed pre-negotiation, we don't
                    //need to worry about losing session state, because at this point, the session
                    //will never have any state anyway
                    SessionManager.RemoveActiveSession(pt.Socket.SocketID);

                    // The method name from the request selects the compressor that the socket uses
                    // from here on.
                    ISymmetricBinaryCompressor compressor =
                        CompressionFactory.GetCompressor(request.CompressionMethod);

                    pt.Socket.ChangeCompression(compressor);

                    SessionManager.StreamFeatureApplied(pt.Socket.SocketID,
                                                        CompressionStreamFeature.Name);
                }
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }
    }
}
