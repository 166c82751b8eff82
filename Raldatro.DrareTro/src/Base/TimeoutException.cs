using System;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// When a time-out event occurs, this exception will be thrown.
	/// The most common case is when a request is sent and there is
	/// no response by the end of a given time-out.
	/// </summary>
	[Serializable]
	public class TimeoutException : Exception, ISerializable
	{
		/// <summary>
		/// 
		/// </summary>
		public TimeoutException()
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="msg"></param>
		public TimeoutException(string msg) : base(msg)
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected TimeoutException(SerializationInfo info, StreamingContext context)
			:base(info, context)
		{
		}

		/// <summary>
		/// Use this contructor when an exception occurs as a result
		/// of calling another method from within this class.
		/// </summary>
		/// <param name="description">Description of the error that occurred</param>
		/// <param name="innerExeception">The exception that triggered this exception to be thrown.</param>
		public TimeoutException(string description, Exception innerExeception)
			: base(description, innerExeception)
		{
		}
	}
}
