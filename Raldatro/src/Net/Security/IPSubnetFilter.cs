using System.Net;

namespace Raldatro.Net.Security
{
	/// <summary>
	/// Matches every address of a subnet, given as an IPAddress or an IPEndPoint.
	/// </summary>
	public class IPSubnetFilter : FilterBase<IPSubnet>
	{
		public override bool Matches(object value)
		{
			IPAddress ip = IPFilter.ToAddress(value);
			return ip != null && Value != null && Value.Contains(ip);
		}
	}
}
