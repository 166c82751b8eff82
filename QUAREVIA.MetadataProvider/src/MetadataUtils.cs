/*
 * Shares helpers for COM interop: it copies struct arrays to and from unmanaged memory, settles a
 * request when its response is null, and builds the pending-call exception.
 */
using System;
using System.Runtime.InteropServices;
using QUAREVIA.Framework.Core.Utility;

namespace QUAREVIA.MetadataProvider
{
	public static class MetadataUtils
	{
		/// <summary>
		/// Used as the HResult of GetPendingCallException, so clients can tell "not yet available"
		/// apart from other failures.
		/// </summary>
		public const int PENDING_CALL_HRESULT = unchecked((int)0x8000000AL);
		public const int INVALID_INSTRUMENT_ID = -1;

		/// <summary>
		/// Allocates one block of element size times count bytes and writes each struct at its
		/// offset: three 12-byte structs take 36 bytes at offsets 0, 12 and 24. The caller owns the
		/// block.
		/// </summary>
		public static IntPtr PackArray<T>(T[] array)
		{
			QUAREVIAUtils.VerifyNotNull(array, "Input array is null.");

			int length = Marshal.SizeOf(typeof(T));
			IntPtr result = Marshal.AllocHGlobal(length*array.Length);

			for (int i = 0; i < array.Length; ++i)
			{
				IntPtr item = result + i*length;
				Marshal.StructureToPtr(array[i], item, false);
			}

			return result;
		}

		/// <summary>
		/// Copies each struct out and destroys it in place, then frees the block and zeroes the
		/// caller's pointer. With length 0 it returns an empty array and leaves the pointer as it
		/// was.
		/// </summary>
		public static T[] UnpackAndFreeArray<T>(ref IntPtr array, int length)
		{
			QUAREVIAUtils.VerifyNotNull(array, "Input array is null.");

			if (length == 0)
				return new T[0];

			int size = Marshal.SizeOf(typeof(T));
			T[] result = new T[length];
			for (int i = 0; i < length; ++i)
			{
				IntPtr item = array + i*size;
				result[i] = (T)Marshal.PtrToStructure(item, typeof(T));
				Marshal.DestroyStructure(item, typeof(T));
			}

			Marshal.FreeHGlobal(array);
			array = IntPtr.Zero;

			return result;
		}

		/// <summary>
		/// Returns true for any non-null response; otherwise it logs if the error text is empty,
		/// puts the request into the error state and returns false.
		/// </summary>
		public static bool CheckRequestSuccess<TRequest, TResponse>(TRequest request, TResponse response, string errorDescription)
			where TRequest : Request where TResponse : class
		{
			if (response != null)
				return true;

			if (string.IsNullOrEmpty(errorDescription))
			{
				Log.Error("Empty error description upon {0}", request);
			}

			request.OnError(errorDescription);
			return false;
		}

		public static COMException GetPendingCallException()
		{
			return new COMException("The data necessary to complete this operation is not yet available.",
				PENDING_CALL_HRESULT);
		}
	}
}
