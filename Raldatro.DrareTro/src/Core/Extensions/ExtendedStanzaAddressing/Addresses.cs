using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	/// <summary>
	/// The address list of an addresses element (XEP-0033).
	/// </summary>
	public class Addresses : SerializableList<Address>
	{
		public Addresses() : base(RegisteredJabberNamespaces.ExtendedStanzaAddressing, "addresses", "address")
		{
		}

		public Address[] this[AddressTypeEnum type]
		{
			// Returns a new array each time, empty when no address has that type.
			get { return this.FindAll(delegate(Address a) { return a.AddressType == type; }).ToArray(); }
		}

		/// <summary>
		/// The first address whose jid and type equal the key wins; when none does, this returns
		/// false and address is null.
		/// </summary>
		public bool TryGetValue(JabberID jid, AddressTypeEnum type, out Address address)
		{
			AddressKey key = new AddressKey();
			key.jid = jid;
			key.type = type;
			address = this.Find(delegate(Address a)
			{
				AddressKey other = new AddressKey();
				other.jid = a.Jid;
				other.type = a.AddressType;
				return key.Equals(other);
			});
			return address != null;
		}
	}
}
