#region Using Directives

using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

#endregion

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Serializable exception that is thrown when an unknown exception type is detected in a packet that is being deserialized.
	/// </summary>
	[Serializable]
	public class UnknownExceptionTypeException : ApplicationException, ISerializable
	{
        /// <summary>
        /// Creates an instance of an UnknownExceptionTypeException.
        /// </summary>
		public UnknownExceptionTypeException()
			: base()
		{
		}

		/// <summary>
		/// Creates an instance of an UnknownExceptionTypeException.
		/// </summary>
		/// <param name="exString">The string that was unable to be mapped to an exception type.</param>
		public UnknownExceptionTypeException(string exString)
			: base(string.Format("Unknown exception type {0}", exString))
		{
		}

        /// <summary>
        /// Creates an instance of an UnknownExceptionTypeException from serialized data.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
		protected UnknownExceptionTypeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Creates an instance of an UnknownExceptionTypeException.
		/// </summary>
		/// <param name="description">The string that was unable to be mapped to an exception type.</param>
		/// <param name="innerExeception">Inner exception</param>
		public UnknownExceptionTypeException(string description, Exception innerExeception)
			: base(description, innerExeception)
		{
		}
	}

	/// <summary>
	/// Serializable exception that is thrown when appending data to an XMPPBuffer fails.
	/// </summary>
	[Serializable]
	public class XMPPBufferAppendException : Exception, ISerializable
	{
		/// <summary>
		/// Creates an instance of an XMPPBufferAppendException.
		/// </summary>
		public XMPPBufferAppendException()
			: base()
		{
		}

		/// <summary>
		/// Creates an instance of an XMPPBufferAppendException wrapping an unexpected exception.
		/// </summary>
		/// <param name="innerEx">Inner exception</param>
		public XMPPBufferAppendException(Exception innerEx)
			: base("An unexpected exception occurred while appending data to an XMPPBuffer.", innerEx)
		{
		}

		/// <summary>
		/// Creates an instance of an XMPPBufferAppendException.
		/// </summary>
		/// <param name="description">Error description</param>
		public XMPPBufferAppendException(string description)
			: base(description)
		{
		}

		/// <summary>
		/// Creates an instance of an XMPPBufferAppendException from serialized data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected XMPPBufferAppendException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Creates an instance of an XMPPBufferAppendException.
		/// </summary>
		/// <param name="description">Error description</param>
		/// <param name="innerExeception">Inner exception</param>
		public XMPPBufferAppendException(string description, Exception innerExeception)
			: base(description, innerExeception)
		{
		}
	}

}
