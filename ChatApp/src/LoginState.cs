namespace ChatApp
{
    /// <summary>
    /// Values double as indexes into StatusImageList, whose keys 0 to 3 follow this order; keep
    /// them aligned.
    /// </summary>
    public enum LoginState
    {
        Online = 0,
        Away = 1,
        Busy = 2,
        Offline = 3
    }

    public enum ChatReceipt
    {
        None = 0,
        SentToRemote = 100,
        AcceptedByRemote = 200
    }
}
