using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	/// <summary>
	/// Addressing Key struct.
	/// </summary>
	public struct AddressKey
	{
		/// <summary>
		/// An ESAAddress type to be matched on.
		/// </summary>
		public AddressTypeEnum type;
		/// <summary>
		/// A JID to match.
		/// </summary>
		public JabberID jid;

		/// <summary>
		/// Performs a comparison on the received instance with the given instance.
		/// </summary>
		/// <param name="obj">An instance of AddressKey to compare with.</param>
		/// <returns>Returns whether the two instances are equal or not.</returns>
		public override bool Equals(object obj)
		{
			// A null JID equals null, so a key with no JID compares equal to a null object.
			if (this.jid == null && obj == null) return true;
			else if (obj == null) return false;

			// Type and JID must both match; JID equality is delegated to JabberID.Equals.
			if (!(obj is AddressKey)) return false;
			AddressKey keysToCompare = (AddressKey) obj;
			if (this.jid == null)
				return keysToCompare.type == this.type && keysToCompare.jid == null;
			if (keysToCompare.type == this.type &&
				this.jid.Equals(keysToCompare.jid))
				return true;

			return false;
		}
	}
}
