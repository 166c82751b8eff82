namespace Raldatro.DrareTro.Administration.ServerToServer
{
    /// <summary>
    /// Summarises the connections between one pair of domains, distinguishing which direction is
    /// established.
    /// </summary>
    public enum S2SDomainPairConnectionGroupState
    {
        NotConnected,
        Negotiating,
        ConnectedIncoming,
        ConnectedOutgoing,
        ConnectedBoth
    }
}
