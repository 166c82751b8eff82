using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for XMPPBufferTooMuchDataException.
	/// </summary>
	[Serializable]
	public class XMPPBufferTooMuchDataException : Exception, ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the XMPPBufferTooMuchDataException class.
		/// </summary>
		public XMPPBufferTooMuchDataException() 
		{
		}
		/// <summary>
		/// Initializes a new instance of the XMPPBufferTooMuchDataException class.  This sets the <b>description</b> parameter.
		/// </summary>
		/// <param name="description">A description for the exception and how it happened</param>
		public XMPPBufferTooMuchDataException(string description) 
			: base(description)
		{}

		/// <summary>
		/// Initializes a new instance of the XMPPBufferTooMuchDataException class
		/// </summary>
		/// <param name="maxBufferSize">Max Amount of buffer allowed</param>
		/// <param name="neededBufferSize">Amount of buffer needed to store new data</param>
		public XMPPBufferTooMuchDataException(int maxBufferSize, int neededBufferSize) 
			: base(string.Format("A buffer size violation has occurred.  A buffer size of {0} bytes would be needed and {1} bytes is the current maximum size.", neededBufferSize, maxBufferSize))
		{}

		/// <summary>
		/// Initializes a new instance of the XMPPBufferTooMuchDataException class
		/// </summary>
		/// <param name="maxBufferSize">Max Amount of buffer allowed</param>
		/// <param name="neededBufferSize">Amount of buffer needed to store new data</param>
		public XMPPBufferTooMuchDataException(long maxBufferSize, long neededBufferSize) 
			: base(string.Format("A buffer size violation has occurred.  A buffer size of {0} bytes would be needed and {1} bytes is the current maximum size.", neededBufferSize, maxBufferSize))
		{}

		/// <summary>
		/// Initializes a new instance of the XMPPBufferTooMuchDataException
		/// </summary>
		/// <param name="info">Serialization Info</param>
		/// <param name="context">Serialization Context</param>
		protected XMPPBufferTooMuchDataException(	SerializationInfo info,
			StreamingContext context): base(info, context) {}

		/// <summary>
		/// Initializes a new instance of the XMPPBufferTooMuchDataException class with a description and an inner exception
		/// </summary>
		/// <param name="description">A description for the exception</param>
		/// <param name="innerExeception">Inner Exception</param>
		public XMPPBufferTooMuchDataException(string description, Exception innerExeception) 
		:base(description, innerExeception)
		{}

	}
}
