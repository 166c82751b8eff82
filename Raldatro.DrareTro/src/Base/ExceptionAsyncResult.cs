/*
 * Wraps an Exception as the user state of an async result.
 */
using System;
using Raldatro.Threading;

namespace Raldatro.DrareTro.Base
{
	internal class ExceptionAsyncResult : AsyncResultBase<Exception>
	{
		public ExceptionAsyncResult(Exception userState) : base(userState, null)
		{
			
		}
	}
}
