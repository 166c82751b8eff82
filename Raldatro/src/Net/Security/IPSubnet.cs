using System;
using System.Net;

namespace Raldatro.Net.Security
{
	/// <summary>
	/// A network address with its netmask.
	/// </summary>
	public class IPSubnet
	{
		public IPSubnet(IPAddress address, IPAddress netmask)
		{
			Address = address;
			Netmask = netmask;
		}

		public IPAddress Address { get; private set; }

		public IPAddress Netmask { get; private set; }

		/// <summary>
		/// True when the address lies in this subnet; an address of another family never does.
		/// </summary>
		public bool Contains(IPAddress ip)
		{
			byte[] net = Address.GetAddressBytes(), mask = Netmask.GetAddressBytes(), test = ip.GetAddressBytes();
			if (test.Length != net.Length || mask.Length != net.Length)
				return false;
			for (int i = 0; i < net.Length; i++)
				if ((test[i] & mask[i]) != (net[i] & mask[i]))
					return false;
			return true;
		}

		/// <summary>
		/// Reads "address/netmask"; the netmask may also be a prefix length.
		/// </summary>
		public static IPSubnet Parse(string text)
		{
			string[] parts = text.Split('/');
			IPAddress address = IPAddress.Parse(parts[0].Trim());
			int bits;
			if (!int.TryParse(parts[1].Trim(), out bits))
				return new IPSubnet(address, IPAddress.Parse(parts[1].Trim()));
			byte[] mask = new byte[address.GetAddressBytes().Length];
			for (int i = 0; i < mask.Length; i++)
				mask[i] = (byte)(0xFF << 8 - Math.Max(0, Math.Min(8, bits - i * 8)));
			return new IPSubnet(address, new IPAddress(mask));
		}

		public override bool Equals(object obj)
		{
			IPSubnet other = obj as IPSubnet;
			return other != null && Address.Equals(other.Address) && Netmask.Equals(other.Netmask);
		}

		public override int GetHashCode()
		{
			return Address.GetHashCode() ^ Netmask.GetHashCode();
		}

		public override string ToString()
		{
			return Address + "/" + Netmask;
		}
	}
}
