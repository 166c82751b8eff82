/*
 * Carries progress for a bytestream transfer: the constructor hands stream, data size and
 * direction to the base and stores percent, expected and current byte counts. Private setters make
 * these read-only after construction, and the megabyte values are computed from the byte fields on
 * each read.
 */
namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// Progress event for a bytestream transfer that carries sizes in bytes. The megabyte
    /// properties divide by 1048576 (2^20), so 3145728 bytes reads as 3.0.
    /// </summary>
    public class PercentCompleteDataEventArgs : BytestreamDataEventArgs
    {
        private int _currentSizeBytes;
        private int _expectedSizeBytes;
        private int _percentComplete;

        /// <summary>
        /// percentComplete is stored as given; nothing here checks it against the byte counts or
        /// limits it to 0–100.
        /// </summary>
        public PercentCompleteDataEventArgs(Bytestream stream, int dataSize, BytestreamDataDirection direction, int percentComplete, int expectedSizeBytes, int currentSizeBytes) : base(stream, dataSize, direction)
        {
            this.PercentComplete = percentComplete;
            this.ExpectedSizeBytes = expectedSizeBytes;
            this.CurrentSizeBytes = currentSizeBytes;
        }

        public int CurrentSizeBytes
        {
            get
            {
                return this._currentSizeBytes;
            }
            private set
            {
                this._currentSizeBytes = value;
            }
        }

        public double CurrentSizeMegabytes
        {
            get
            {
                // The double divisor keeps the fraction: 1572864 bytes gives 1.5, where integer
                // division would give 1.
                return (this._currentSizeBytes / 1048576.0);
            }
        }

        public int ExpectedSizeBytes
        {
            get
            {
                return this._expectedSizeBytes;
            }
            private set
            {
                this._expectedSizeBytes = value;
            }
        }

        public double ExpectedSizeMegabytes
        {
            get
            {
                // An expected size of 0 reads as 0.0.
                return (this._expectedSizeBytes / 1048576.0);
            }
        }

        public int PercentComplete
        {
            get
            {
                return this._percentComplete;
            }
            private set
            {
                this._percentComplete = value;
            }
        }
    }
}
