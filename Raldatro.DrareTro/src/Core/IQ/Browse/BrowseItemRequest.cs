using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Browse
{
    /// <summary>
    /// This packet represents an iq stanza of type
    /// get. It is mainly use to query detailed information
    /// about a specific item.
    /// </summary>
    public class BrowseItemRequest : IQGetPacket
    {
        /// <summary>
        /// Blank constructor.
        /// </summary>
        public BrowseItemRequest() : base("jabber:iq:browse", "item", typeof(BrowseResponse))
        {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="To">The <see cref="JabberID"/> of the remote entity
        /// for whom the request is meant.</param>
        public BrowseItemRequest(JabberID To) : base("jabber:iq:browse", "item", typeof(BrowseResponse))
        {
            this.To = To;
        }
    }
}
