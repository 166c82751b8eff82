using System;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// OpenStreamPendingException thrown when a request to create a new Stream using a
	/// Session is already in Pending State.
	/// </summary>
	[Serializable]
	public class OpenStreamPendingException : ApplicationException
	{
		public OpenStreamPendingException() : base()
		{}

		/// <summary>
		/// The message tells the caller to use a second Session, because one Session keeps only one
		/// open-stream request pending at a time.
		/// </summary>
		public OpenStreamPendingException(string hostName)
			: base(string.Format("An Open Stream request is already Pending to {0}. " +
            "If more than one stream is required, create a second Session object.", hostName))
		{}

		/// <summary>
		/// This constructor lets the exception be deserialized, as the Serializable attribute
		/// needs.
		/// </summary>
		protected OpenStreamPendingException(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{}

		public OpenStreamPendingException(string description, Exception innerExeception) 
				: base(description, innerExeception)
		{}
	}
}
