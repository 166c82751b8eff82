/*
 * Lists the connection states of a domain pair, with alias names for the base states and one extra
 * state.
 */
namespace Raldatro.DrareTro.Administration.ServerToServer
{
    public enum S2SDomainPairConnectionGroupState
    {
        NotConnected,
        Negotiating,
        ConnectedIncoming,
        ConnectedOutgoing,
        ConnectedBoth,
        /// <summary>
        /// Aliases share a base value, so ToString may return either name.
        /// </summary>
        Connected = ConnectedBoth,
        BiDirectional = ConnectedBoth,
        InUse = ConnectedBoth,
        IncomingConnection = ConnectedIncoming,
        Incoming = ConnectedIncoming,
        OutgoingConnection = ConnectedOutgoing,
        Outgoing = ConnectedOutgoing,
        Disconnected = NotConnected,
        Unassigned = NotConnected,
        Idle = NotConnected,
        /// <summary>
        /// 5 comes after ConnectedBoth (4), so Disabled differs from every other state.
        /// </summary>
        Disabled = 5
    }
}
