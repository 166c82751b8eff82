namespace Raldatro.Proxy.Server
{
    /// <summary>
    /// Represents an Interface for a ByteBufferPool object.
    /// </summary>
    public interface IByteBufferPool
    {

        /// <summary>
        /// Checkouts a byte buffer.
        /// </summary>
        byte[] CheckOut();

        /// <summary>
        /// Checks in a byte buffer.
        /// </summary>
        void CheckIn(byte[] buffer);
    }
}
