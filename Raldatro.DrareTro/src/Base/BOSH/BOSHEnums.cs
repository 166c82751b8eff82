namespace Raldatro.DrareTro.Base.BOSH
{
    #region BOSHPacketType
    /// <summary>
    /// Member values are implicit, numbered 0 to 5 in declaration order, so reordering changes
    /// them.
    /// </summary>
    public enum BOSHPacketType
    {
        None,
        SessionCreationRequest,
        SessionCreationResponse,
        SessionPacket,
        SessionTerminateRequest,
        SessionTerminateResponse
    }
    #endregion BOSHPacketType

    #region BOSHSessionState
    /// <summary>
    /// A session moves forward through these states in declaration order, from Initialized to
    /// Disconnected.
    /// </summary>
    public enum BOSHSessionState
    {
        Initialized,
        Connected,
        StreamOpening,
        StreamOpened,
        StreamFeaturesSent,
        Disconnecting,
        Disconnected
    }
    #endregion BOSHSessionState
}
