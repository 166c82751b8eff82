/*
 * Internal completion contract for stream-opening async results: complete normally or with an
 * exception, and expose the open state.
 */
using System;

namespace Raldatro.DrareTro.Core
{
    internal interface IOpenStreamAsyncResult
    {
        void SetComplete();
        void SetComplete(Exception ex);

        OpenStreamAsyncState OpenStreamState { get; }
    }
}
