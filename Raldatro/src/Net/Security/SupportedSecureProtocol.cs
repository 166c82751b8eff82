namespace Raldatro.Net.Security
{
	/// <summary>
	/// Repesents the secure protocol to use.
	/// </summary>
	public enum SupportedSecureProtocol
	{
		/// <summary>
		/// No secure protocol.
		/// </summary>
		None	= 0,

		/// <summary>
		/// Use Secure Socket Layer protocol version 3.
		/// </summary>
		Ssl3	= 1,

		/// <summary>
		/// Use Transport Layer Security protocol version 1.
		/// </summary>
		Tls1	= 2,

		TLSv1	= Tls1,

		TLS		= Tls1,

		Default	= 3
	}
}
