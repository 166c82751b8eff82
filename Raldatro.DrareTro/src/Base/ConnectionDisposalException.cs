namespace Raldatro.DrareTro.Base
{
	using System;

	/// <summary>
	/// This exception class can be thrown any time an error occurs
	/// disposing a Client Connection object.
	/// </summary>
	[Serializable]
	public class ConnectionDisposalException : XMPPSocketException

	{
		//**********************************************
		// Construtor
		public ConnectionDisposalException () : base()
		{
		}

		//**********************************************
		// Construtor
		public ConnectionDisposalException ( string description ) : base(description)
		{
		}
        
		//**********************************************
		// Construtor
		public ConnectionDisposalException ( long socketID, Exception Inner) : base(socketID, "Could not dispose the ClientConnection object: " + Inner.Message, Inner )
		{
			
		}

		/// <summary>
		/// The supplied message is added after a fixed prefix, so Message always begins with that
		/// text.
		/// </summary>
		public ConnectionDisposalException( long socketID, string Message) : base(socketID, "Could not dispose the ClientConnection object: " + Message)
		{
			
		}

		//**********************************************
		// Construtor used for Serialization
		protected ConnectionDisposalException ( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)

		{
		} // ConnectionDisposalException ( SerializationInfo, StreamingContext )
        
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="innerExeception">Inner exception.</param>
		public ConnectionDisposalException(string description, Exception innerExeception) : base(description, innerExeception)
		{
			
		}

	} // ConnectionDisposalException

} // Raldatro.DrareTro.Base
