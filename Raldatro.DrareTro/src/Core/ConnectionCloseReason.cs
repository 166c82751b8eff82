/*
 * Reasons a connection closed. SessionStreamClosed is 0, and each later member counts upward in
 * declaration order.
 */
namespace Raldatro.DrareTro.Core
{
    public enum ConnectionCloseReason
    {
        SessionStreamClosed = 0,
        UnexpectedDisconnect,
        ConnectionTerminated,
        UnknownClose,
        InsufficientStreamSecurity,
        FatalExceptionOccurred,
        IncompatableClientVersion,
    }
}
