using System;
using Raldatro.Threading;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core
{
  internal class OpenStreamAsyncResult : AsyncResultBase<OpenStreamAsyncState>, IOpenStreamAsyncResult
  {
    #region IOpenStreamAsyncResult Members

    /// <summary>
    /// These are explicit members, so the state and completion are reachable only through
    /// IOpenStreamAsyncResult.
    /// </summary>
    OpenStreamAsyncState IOpenStreamAsyncResult.OpenStreamState
    {
      get { return this.MyAsyncState; }
    }

    void IOpenStreamAsyncResult.SetComplete()
    {
      this.SetComplete();
    }

    void IOpenStreamAsyncResult.SetComplete(Exception ex)
    {
      this.SetComplete(ex);
    }

    #endregion

    /// <summary>
    /// Copies the connection, timeout and options from an earlier result into a new one with the
    /// same settings; the earlier callback and user state are not passed to the base.
    /// </summary>
    public OpenStreamAsyncResult(OpenStreamAsyncResult previousAr)
    {
      this.MyAsyncState.Connection = previousAr.MyAsyncState.Connection;
      this.MyAsyncState.MsTimeout = previousAr.MyAsyncState.MsTimeout;
      this.MyAsyncState.Options = previousAr.MyAsyncState.Options;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpenStreamAsyncResult"/> class.
    /// </summary>
    /// <param name="msTimeout">The ms timeout.</param>
    /// <param name="options">The options.</param>
    /// <param name="connection">Active global connection (defines URI of connected server)</param>
    /// <param name="callback">The callback.</param>
    /// <param name="userState">State of the user.</param>
    public OpenStreamAsyncResult(int msTimeout, ConnectionOptions options, Session connection, AsyncCallback callback, object userState)
      : base(callback, userState)
    {
      this.MyAsyncState.Connection = connection;
      this.MyAsyncState.MsTimeout = msTimeout;
      this.MyAsyncState.Options = options;
    }
  }
}
