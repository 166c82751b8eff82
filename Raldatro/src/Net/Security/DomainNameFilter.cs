using System;

namespace Raldatro.Net.Security
{
	/// <summary>
	/// Matches a domain name, ignoring case; a value "*.example.com" matches example.com and its subdomains.
	/// </summary>
	public class DomainNameFilter : FilterBase<string>
	{
		public override bool Matches(object value)
		{
			if (value == null || string.IsNullOrEmpty(Value))
				return false;
			string domain = value.ToString();
			if (Value.StartsWith("*."))
				return domain.Equals(Value.Substring(2), StringComparison.OrdinalIgnoreCase)
					|| domain.EndsWith(Value.Substring(1), StringComparison.OrdinalIgnoreCase);
			return domain.Equals(Value, StringComparison.OrdinalIgnoreCase);
		}
	}
}
