using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration
{
    /// <summary>
    /// An interface for an XMPP Client
    /// </summary>
    interface IXMPPClient
    {
        /// <summary>
        /// The session through which an implementer sends its requests to the server.
        /// </summary>
        Session XMPPConnection { get; }
    }
}
