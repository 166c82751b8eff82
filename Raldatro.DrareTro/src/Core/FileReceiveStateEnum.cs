using System;

namespace Raldatro.DrareTro.Core
{
    #region Enumerations
    /// <summary>
    /// Enumerated Type used to indicate the file transfer event that took place during the transfer operation.
    /// </summary>
    public enum FileReceiveStateEnum
    {
        /// <summary>
        /// Only Disconnected is set explicitly, so the values after it follow in order and
        /// reordering them changes their numbers.
        /// </summary>
        Disconnected = 0,
        Connected,
        ReceivingData,
        CalculatingChecksum,
        ErrorOccurred,
        Completed,        
    }
    #endregion
}
