namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	using System;
	using System.Xml;
	using Raldatro.DrareTro.Base;

	/// <summary>
	/// Defines the address elment used in the ExtendedStanzaAddressing addressing extension.
	/// </summary>
	/// <remarks>XEP-0033 Section 6.1</remarks>
	public class Address : SerializableItem
	{
		/// <summary>
		/// Used to cache the type of <see cref="AddressTypeEnum"/> for parsing.
		/// </summary>
		public static Type CachedAddressTypeEnum = typeof(AddressTypeEnum);

		/// <summary>
		/// The cached value of the address type.
		/// </summary>
		private AddressTypeEnum _addressType;

		/// <summary>
		/// Defines if this stanza has been delivered.
		/// </summary>
		private bool _delivered;

		/// <summary>
		/// A optional human readable description of the stanza.
		/// </summary>
		private string _description;

		/// <summary>
		/// Defines if the enum needs to be refreshed, because the type was set externally.
		/// </summary>
		private bool _enumRequiresRefresh;

		/// <summary>
		/// The jid of the target recipient.
		/// </summary>
		private JabberID _jid;

		/// <summary>
		/// The pub/sub node id of the target recipient.
		/// </summary>
		private string _node;

		/// <summary>
		/// The cached value of the address type.
		/// </summary>
		private string _type;

		/// <summary>
		/// Defines if the string address needs to be refreshed, because the type was set externally.
		/// </summary>
		private bool _typeRequiresRefresh;

		/// <summary>
		/// A optional URI.
		/// </summary>
		private string _uri;

		/// <summary>
		/// Set up defaults for this class.
		/// </summary>
		public Address() : base("address", "http://jabber.org/protocol/address")
		{
			// With both flags set, the first read of either Type or AddressType converts from the
			// other field, and neither has been assigned yet.
			this._enumRequiresRefresh = true;
			this._typeRequiresRefresh = true;
		} // Address

		/// <summary>
		/// Clones this object.
		/// </summary>
		/// <returns>A clone of this object.</returns>
		public override object Clone()
		{
			Address addressClone = new Address()
			{
				Type = this.Type,
				Uri = this.Uri,
				Description = this.Description,
				Node = this.Node,
				Delivered = this.Delivered
			};

			if (this.Jid != null)
			{
				// The JID is copied with CloneAsJID so the clone does not share it, while the
				// strings are shared as they are.
				addressClone.Jid = this.Jid.CloneAsJID();
			} // if

			return addressClone;
		} // Clone

		/// <summary>
		/// Serialies this item down to XML.
		/// </summary>
		/// <param name="properties">The properties node to serialize this object into.</param>
		public override void GetProperties(System.Xml.XmlElement properties)
		{
			// StartGetProperties creates the element, EndGetProperties appends it, and the
			// attributes must be added in between.
			XmlElement addresselement = this.StartGetProperties(properties);

			if (!string.IsNullOrEmpty(this.Type))
			{
				this.AddAttributeIfNotNullOrEmpty(addresselement, "type", this.Type);
			} // if

			if (this.Jid != null)
			{
				this.AddAttributeIfNotNullOrEmpty(addresselement, "jid", this.Jid.ToString());
			} // if

			if (!string.IsNullOrEmpty(this.Uri))
			{
				this.AddAttributeIfNotNullOrEmpty(addresselement, "uri", this.Uri);
			} // if

			if (!string.IsNullOrEmpty(this.Description))
			{
				this.AddAttributeIfNotNullOrEmpty(addresselement, "desc", this.Description);
			} // if

			if (!string.IsNullOrEmpty(this.Node))
			{
				this.AddAttributeIfNotNullOrEmpty(addresselement, "node", this.Node);
			} // if

			// Delivered is written only when true, so an absent attribute reads back as false.
			if (this.Delivered)
			{
				addresselement.SetAttribute("delivered", "true");
			} // if

			this.EndGetProperties(properties, addresselement);
		} // GetProperties

		/// <summary>
		/// Given a XmlElement a subclasses element, can get its data and needed properties.
		/// </summary>
		/// <param name="properties">The XMl to get the properties from.</param>
		/// <remarks>Properties are defined in XPath that do not use nodes to seach.</remarks>
		public override void SetProperties(System.Xml.XmlElement properties)
		{
			this.Type = this.GetAttribute(properties, "type", string.Empty);
			// A missing jid attribute becomes JabberID.Empty rather than null, so after a round
			// trip Jid is never null.
			this.Jid = this.GetAttribute(properties, "jid", JabberID.Empty);
			this.Uri = this.GetAttribute(properties, "uri", string.Empty);
			this.Description = this.GetAttribute(properties, "desc", string.Empty);
			this.Node = this.GetAttribute(properties, "node", string.Empty);
			this.Delivered = XMLNodeUtilities.GetBooleanAttribute(properties, "delivered", false);
		} // SetProperties

		/// <summary>
		/// Gets or sets the address type of this recipient.
		/// </summary>
		public AddressTypeEnum AddressType
		{
			// The string is parsed lazily; an empty or unknown type makes Enum.Parse throw here
			// and leaves the refresh flag set.
			get
			{
				// If we need to refresh the internal property.
				if (this._enumRequiresRefresh) 
				{
					// Try to parse the value, ingore the case about the string.
					this._addressType = (AddressTypeEnum)Enum.Parse(CachedAddressTypeEnum, this._type, true);

					// We were successful processing the string, so we can reset the flag.
					this._enumRequiresRefresh = false;
				} // if

				return this._addressType;
			} // get
			// Assigning the value that is already current changes no flags.
			set
			{
				// If we are assingining and actual new value.
				if (this._enumRequiresRefresh || this._addressType != value)
				{
					// Save the value.
					this._addressType = value;

					// We just set the actual enum, so we do not need to reparse.
					this._enumRequiresRefresh = false;

					// Now we need to refresh the type to correspond to the enum.
					this._typeRequiresRefresh = true;
				} // if
			} // set
		} // AddressType

		/// <summary>
		/// Gets or sets the delivered status of the recipient.
		/// </summary>
		public bool Delivered
		{
			get { return this._delivered; }
			set { this._delivered = value; }
		} // Delivered

		/// <summary>
		/// Gets or sets the optional human readable description of the stanza or addressee.
		/// </summary>
		public string Description
		{
			get { return this._description; }
			set { this._description = value; }
		} // Description

		/// <summary>
		/// Gets or sets the jabberid of the targeted recipient.
		/// </summary>
		public JabberID Jid
		{
			get { return this._jid; }
			set { this._jid = value; }
		} // Jid

		/// <summary>
		/// Gets or sets the pub/sub node id of the targeted recipient.
		/// </summary>
		public string Node
		{
			get { return this._node; }
			set { this._node = value; }
		} // Node

		/// <summary>
		/// Gets or sets the address type of the recipient.
		/// </summary>
		public string Type
		{
			get
			{
				// Do we need to refresh the string value to the correct enum value?
				if (this._typeRequiresRefresh)
				{
					// The string form is the enum name as it is spelled in code, so its casing
					// follows AddressTypeEnum.
					this._type = this._addressType == AddressTypeEnum.bcc ? "bcc" : this._addressType.ToString().ToLowerInvariant();
					this._typeRequiresRefresh = false;
				} // if

				return this._type;

			} // get
			// The comparison ignores case, so "To" over "to" keeps the old spelling and triggers
			// no reparse.
			set
			{
				// If this is not the same value as the one we are setting currently...
				if (this._typeRequiresRefresh || !string.Equals(this._type, value, StringComparison.OrdinalIgnoreCase))
				{
					// Set the new value...
					this._type = value;

					// Since we just set the type, we do not need to refresh the string value.
					this._typeRequiresRefresh = false;

					// Since we have a new string value, the correct enum affilate of it.
					this._enumRequiresRefresh = true;
				} // if
			} // set
		} // Type

		/// <summary>
		/// Gets or sets the optional URI, depending on type this may be an xmpp: or e-mail URI RFC 2368.
		/// </summary>
		public string Uri
		{
			get { return this._uri; }
			set { this._uri = value; }
		} // Uri
	} // Address
} // Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
