/*
 * Start, stop, pause and resume control, plus a readable current ManageableState.
 */
namespace Raldatro.DrareTro.Base
{
    public interface IManageable
    {
        void Pause();
        void Resume();
        void Start();
        void Stop();

        ManageableState ManageableState
        {
            get;
        }
    }
}
