namespace Raldatro.DrareTro.Administration.ServerToServer
{
    /// <summary>
    /// The direction of a S2S connection
    /// </summary>
    public enum S2SConnectionDirection
    {
        /// <summary>
        /// First member, so it is the default value of an unset field.
        /// </summary>
        Unknown,
        Incoming,
        Outgoing,
        In = Incoming,
        Out = Outgoing
    }
}
