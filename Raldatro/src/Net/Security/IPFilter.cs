using System.Net;

namespace Raldatro.Net.Security
{
	/// <summary>
	/// Matches one IP address, given as an IPAddress or an IPEndPoint.
	/// </summary>
	public class IPFilter : FilterBase<IPAddress>
	{
		internal static IPAddress ToAddress(object value)
		{
			IPEndPoint endPoint = value as IPEndPoint;
			return endPoint != null ? endPoint.Address : value as IPAddress;
		}

		public override bool Matches(object value)
		{
			IPAddress ip = ToAddress(value);
			return ip != null && Value != null && ip.Equals(Value);
		}
	}
}
