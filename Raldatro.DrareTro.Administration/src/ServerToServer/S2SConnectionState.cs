namespace Raldatro.DrareTro.Administration.ServerToServer
{
    /// <summary>
    /// Describes the state of a S2S connection
    /// </summary>
    public enum S2SConnectionState
    {
        /// <summary>
        /// First member, so it is the default value of an unset field.
        /// </summary>
        Pending,
        Connected,
        NotConnected,
        Closing,
        Unknown,
        Active = Connected,
        Closed = Closing,
        Opened = Pending
    }
}
