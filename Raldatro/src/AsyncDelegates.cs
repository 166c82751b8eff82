/*
 * Declares delegate signatures for Begin/End style asynchronous buffer reads and writes, and for
 * obtaining and returning byte buffers.
 */
using System;

namespace Raldatro {
	delegate IAsyncResult BeginAsyncOperationDelegate(Byte[] buffer, Int32 offset, Int32 count,
									AsyncCallback callback, Object state);

	delegate Int32 EndAsyncReadOperationDelegate(IAsyncResult asyncResult);

	delegate void EndAsyncWriteOperationDelegate(IAsyncResult asyncResult);

	public delegate Byte[] GetBufferDelegate();

	public delegate void ReturnBufferDelegate(Byte[] buff);
}
