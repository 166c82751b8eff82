/*
 * Contract for packets that carry an error: a settable code, a text, and the PacketException
 * behind them.
 */
namespace Raldatro.DrareTro.Base
{
    public interface IErrorPacket
    {
        string ErrorCode
        {
            get;
            set;
        }

        string ErrorText
        {
            get;
            set;
        }

        PacketException UnderlyingException
        {
            get;
            set;
        }
    }
}
