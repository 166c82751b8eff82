/*
 * Receipt states. None is zero, Request is 100 and Received is 200.
 */
namespace Raldatro.DrareTro.Core.Message
{
    public enum ChatReceiptEnum
    {
        None=0,
        Received=200,
        Request=100
    }
}
