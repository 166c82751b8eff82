namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// Defines the state-machine for the xmpp socket.
    /// </summary>
    public enum XmppSocketState
    {
        /// <summary>
        /// Moves in order from Active to Disposing to Disposed, with Inactive at the start.
        /// </summary>
        Inactive = 0,
        Active = 1,
        Disposing = 2,
        Disposed = 3,
    }
}
