/*
 * An async result holding an object user state, passing null as the base's second argument.
 */
using Raldatro.Threading;

namespace Raldatro.DrareTro.Base
{
    internal class ObjectAsyncResult : AsyncResultBase<object>
    {
        public ObjectAsyncResult(object userState)
            : base(userState, null)
        {
        }
    }
}
