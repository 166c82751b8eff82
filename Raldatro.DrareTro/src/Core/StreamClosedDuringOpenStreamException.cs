using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// This exception is thrown when the Beginning an opening the stream is closed prematurly.
	/// </summary>
    [Serializable]
	public class StreamClosedDuringOpenStreamException : ApplicationException
	{
		/// <summary>
		/// Construct an exception with the default description.
		/// </summary>
		public StreamClosedDuringOpenStreamException() : 
			base( "The stream was closed during the open stream request.")
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Error description</param>
		public StreamClosedDuringOpenStreamException( string description) : 
			base( description)
		{ }

		/// <summary>
		/// Deserialization constructor
		/// </summary>
		/// <param name="info">Stream we read serialized data from</param>
		/// <param name="context">
		/// Scope of the deserialization. Used for security and remoting configuration
		/// </param>
		protected StreamClosedDuringOpenStreamException( SerializationInfo info, 
			StreamingContext context) :
				base( info, context)
		{ }

		/// <summary>
		/// Conversion constructor
		/// </summary>
		/// <param name="description">Error description</param>
		/// <param name="innerExeception">Inner exception</param>
		public StreamClosedDuringOpenStreamException( string description, 
			Exception innerExeception) : base( description, innerExeception)
		{ }
	}
}
