/*
 * Holds the caller's state and completion callback for an asynchronous file send, plus a slot for
 * an exception.
 */
using System;


namespace Raldatro.DrareTro.Core
{
  /// <summary>
  /// Summary description for FileSendAsyncState.
  /// </summary>
  public class FileSendAsyncState
	{
    public object UserState;
    public AsyncCallback CallBack;
    public Exception AsyncException;
    
    internal FileSendAsyncState(object state, AsyncCallback cb)
    {
      this.UserState = state;
      this.CallBack = cb;
    }
	}
}
