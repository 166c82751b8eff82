using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// This exception is thrown when an XMPP-2 compliant server doesn't 
	/// support the issuance of resources and thus the session-establishment
	/// that occurs during the resource-binding SASL binding phase is not available
	/// </summary>
	[Serializable]
	public class ServerDoesntSupportResourcesException : ApplicationException, ISerializable
	{
		public ServerDoesntSupportResourcesException () : 
			base("The server did not response with a resource binding stream feature. Unable to bind resource.")
		{
			
		}

		public ServerDoesntSupportResourcesException(string description) : base(description)
		{
			
		}


		/// <summary>
		/// Required because the class is marked Serializable, so it can be rebuilt from serialized
		/// data.
		/// </summary>
		protected ServerDoesntSupportResourcesException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
			
		}
		
		/// <summary>
		/// Keeps the lower-level failure as the inner exception so its details are not lost.
		/// </summary>
		public ServerDoesntSupportResourcesException(string description, Exception innerExeception) 
			: base(description, innerExeception)
		{
			
		}
	}
}
