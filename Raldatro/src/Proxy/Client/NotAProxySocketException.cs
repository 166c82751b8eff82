using System;

namespace Raldatro.Proxy.Client
{
	/// <summary>
	/// Thrown when proxy settings are given to a socket that is not a ProxySocket.
	/// </summary>
	[Serializable]
	public class NotAProxySocketException : Exception
	{
		public NotAProxySocketException() : base("The socket is not a ProxySocket.")
		{
		}
	}
}
