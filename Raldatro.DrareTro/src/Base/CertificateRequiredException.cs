using System;
using System.Runtime.Serialization;
using Raldatro.Net.Security;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for CertificateRequiredException.
	/// </summary>
	[Serializable]
	public class CertificateRequiredException : XMPPSocketListenerException, ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the exception.
		/// </summary>
		public CertificateRequiredException()
		{
		}
		/// <summary>
		/// Initializes a new instance of the exception.  This sets the <b>description</b> parameter.
		/// </summary>
		/// <param name="description">A description for the exception</param>
		public CertificateRequiredException(string description) : base(description)
		{}
		

		/// <summary>
		/// Initializes a new instance of the exception for a listener that needs a certificate for the requested protocol.
		/// </summary>
		/// <param name="listenerID">The ID of the stream which is associated with the exception</param>
		/// <param name="protocol">The protocol that was requested.</param>
		public CertificateRequiredException(long listenerID, SupportedSecureProtocol protocol) : base(listenerID, String.Format("In order to listen on a socket with the '{0}' protocol you must provide a certificate.", protocol))
		{}
		
			
		/// <summary>
		/// Initializes a new instance of the exception
		/// </summary>
		/// <param name="info">Serialization Info</param>
		/// <param name="context">Serialization Context</param>
		protected CertificateRequiredException(	SerializationInfo info,
			StreamingContext context): base(info, context) {}
		
		
		/// <summary>
		/// Initializes a new instance of the exception copying the values from the specified exception.
		/// </summary>
		/// <param name="description">A description for the exception</param>
		/// <param name="innerExeception">An inner exception to wrap inside of this exception</param>
		public CertificateRequiredException(string description, Exception innerExeception) : base(description, innerExeception)
		{}

	}
}
