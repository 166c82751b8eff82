namespace QUAREVIA.Options.Domain.Data
{
    /// <summary>
    /// CallOption and PutOption are aliases with the same values as Call and Put, so they compare
    /// equal.
    /// </summary>
    public enum OptionType
    {
        Call,
        Put,
        CallOption = Call,
        PutOption = Put
    }
}
