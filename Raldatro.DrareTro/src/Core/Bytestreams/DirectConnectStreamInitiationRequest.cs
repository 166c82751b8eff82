using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// Stream initiation offer of the direct-connect profile.
    /// </summary>
    public class DirectConnectStreamInitiationRequest : StreamInitiationRequest
    {
        /// <summary>
        /// Both constructors fix the direct-connect namespace and the default MIME type; only the
        /// stream fields differ.
        /// </summary>
        public DirectConnectStreamInitiationRequest() : base(MividorNamespaces.DirectConnect, DefaultMimeType)
        {
        }

        public DirectConnectStreamInitiationRequest(string streamID, string[] streamMethods, JabberID to)
            : base(MividorNamespaces.DirectConnect, DefaultMimeType, streamID, streamMethods, to)
        {
        }
    }
}
