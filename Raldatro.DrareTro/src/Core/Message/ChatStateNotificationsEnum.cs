/*
 * Chat states spaced by hundreds, from Active at 100 to Gone at 500. None is zero.
 */
namespace Raldatro.DrareTro.Core.Message
{
    public enum ChatStateNotificationsEnum
    {
        None=0,
        Active=100,
        Composing=200,
        Paused=300,
        Inactive=400,
        Gone=500
    }
}
