namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// Status of the Bytestream 
    /// </summary>
    public enum BytestreamStatus
    {
        /// <summary>
        /// Closed is the zero default, so a new status value starts out closed.
        /// </summary>
        Closed,
        Open,
        Error
    }
}
