/*
 * Carries the stream concerned, a data size and a direction to event handlers, and inherits from
 * CancelEventArgs a Cancel flag that a handler can set.
 */
namespace Raldatro.DrareTro.Core.Bytestreams
{
    public class BytestreamDataEventArgs : System.ComponentModel.CancelEventArgs
    {
        private int _dataSize;
        private BytestreamDataDirection _direction;
        private Bytestream _stream;

        /// <summary>
        /// The setters are private, so these three values are fixed once assigned here; no argument
        /// is checked for null or range.
        /// </summary>
        public BytestreamDataEventArgs(Bytestream stream, int dataSize, BytestreamDataDirection direction)
        {            
            Stream = stream;
            DataSize = dataSize;
            Direction = direction;
        }

        public int DataSize {
            get { return _dataSize; }
            private set { _dataSize = value; }
        }

        public BytestreamDataDirection Direction
        {
            get { return _direction; }
            private set { _direction = value; }
        }

        public Bytestream Stream
        {
            get { return _stream; }
            private set { _stream = value; }
        }
    }
}
