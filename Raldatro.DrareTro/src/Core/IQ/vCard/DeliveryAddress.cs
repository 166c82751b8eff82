/*
 * Holds one vCard delivery address: a list of type flags plus seven optional text parts.
 * GetProperties writes the address as vcard-temp child elements, SetProperties reads them back,
 * and ToString renders the same data as a vCard text ADR line. All three use the same fixed order:
 * post office box, extended address, street, locality, region, postal code, country.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Raldatro.DrareTro.Core.IQ.vCard
{
	public class DeliveryAddress
	{
		private List<AddressTypeAttributes> _addressAttributes;  //HOME and WORK only
		private string _country;  //ADR child, Delivery Address Country is optional
		private string _extendedAddress; //ADR child, Delivery Address Extended is optional
		private string _locality; //ADR child, Delivery Address Locality is optional
		private string _postalCode;  //ADR child, Delivery Address PostalCode is optional
		private string _postOfficeBox;  //ADR child, Delivery Address Post Office Box is optional
		private string _region; //ADR child, Delivery Address Region is optional
		private string _street; //ADR child, Delivery Address Street is optional

		public DeliveryAddress()
		{
			this._addressAttributes = new List<AddressTypeAttributes>();
		}

		/// <summary>
		/// The params array lets callers pass any number of type flags, including none.
		/// </summary>
		public DeliveryAddress(string poBox, string extendedAddr, string street, string locality, string region, string zip, string country, params AddressTypeAttributes[] addrAttributes)
		{
			this._addressAttributes = new List<AddressTypeAttributes>();
			this._postOfficeBox = poBox;
			this._extendedAddress = extendedAddr;
			this._street = street;
			this._locality = locality;
			this._region = region;
			this._postalCode = zip;
			this._country = country;

			foreach (AddressTypeAttributes att in addrAttributes)
			{
				this._addressAttributes.Add(att);
			}
		}

		#region Methods
		public void GetProperties(XmlElement addressElement)
		{
			// Each type flag becomes an empty element named after the enum value, and these come
			// before the text parts.
			foreach (AddressTypeAttributes att in this._addressAttributes)
			{
				string elementName = att.ToString();
				XmlElement element = addressElement.OwnerDocument.CreateElement(elementName, "vcard-temp");
				addressElement.AppendChild(element);
			}

			// Null and empty parts are both left out, so a part set to an empty string will not
			// survive a round trip through XML.
			if (!string.IsNullOrEmpty(this._postOfficeBox))
			{
				XmlElement poBoxElement = addressElement.OwnerDocument.CreateElement("POBOX", "vcard-temp");
				addressElement.AppendChild(poBoxElement);
				poBoxElement.InnerText = this._postOfficeBox;
			}

			if (!string.IsNullOrEmpty(this._extendedAddress))
			{
				XmlElement extendedAddressElement = addressElement.OwnerDocument.CreateElement("EXTADD", "vcard-temp");
				addressElement.AppendChild(extendedAddressElement);
				extendedAddressElement.InnerText = this._extendedAddress;
			}

			if (!string.IsNullOrEmpty(this._street))
			{
				XmlElement streetElement = addressElement.OwnerDocument.CreateElement("STREET", "vcard-temp");
				addressElement.AppendChild(streetElement);
				streetElement.InnerText = this._street;
			}

			if (!string.IsNullOrEmpty(this._locality))
			{
				XmlElement localityElement = addressElement.OwnerDocument.CreateElement("LOCALITY", "vcard-temp");
				addressElement.AppendChild(localityElement);
				localityElement.InnerText = this._locality;
			}

			if (!string.IsNullOrEmpty(this._region))
			{
				XmlElement regionElement = addressElement.OwnerDocument.CreateElement("REGION", "vcard-temp");
				addressElement.AppendChild(regionElement);
				regionElement.InnerText = this._region;
			}

			if (!string.IsNullOrEmpty(this._postalCode))
			{
				XmlElement postalCodeElement = addressElement.OwnerDocument.CreateElement("PCODE", "vcard-temp");
				addressElement.AppendChild(postalCodeElement);
				postalCodeElement.InnerText = this._postalCode;
			}

			if (!string.IsNullOrEmpty(this._country))
			{
				XmlElement countryElement = addressElement.OwnerDocument.CreateElement("CTRY", "vcard-temp");
				addressElement.AppendChild(countryElement);
				countryElement.InnerText = this._country;
			}
		}

		/// <summary>
		/// Looks up each part by its local name in the vcard-temp namespace.
		/// </summary>
		public void SetProperties(XmlElement addressElement)
		{
			XmlElement poBoxElement = addressElement["POBOX", "vcard-temp"];
			// A part whose element is missing keeps its old value instead of being cleared, so
			// reusing an instance can carry over parts from an earlier read.
			if (poBoxElement != null) { this._postOfficeBox = poBoxElement.InnerText; }

			XmlElement extendedAddressElement = addressElement["EXTADD", "vcard-temp"];
			if (extendedAddressElement != null) { this._extendedAddress = extendedAddressElement.InnerText; }

			XmlElement streetElement = addressElement["STREET", "vcard-temp"];
			if (streetElement != null) { this._street = streetElement.InnerText; }

			XmlElement localityElement = addressElement["LOCALITY", "vcard-temp"];
			if (localityElement != null) { this._locality = localityElement.InnerText; }

			XmlElement regionElement = addressElement["REGION", "vcard-temp"];
			if (regionElement != null) { this._region = regionElement.InnerText; }

			XmlElement postalCodeElement = addressElement["PCODE", "vcard-temp"];
			if (postalCodeElement != null) { this._postalCode = postalCodeElement.InnerText; }

			XmlElement countryElement = addressElement["CTRY", "vcard-temp"];
			if (countryElement != null) { this._country = countryElement.InnerText; }

			// The type flags, unlike the text parts, are always rebuilt from scratch.
			this._addressAttributes.Clear();

			foreach (XmlNode node in addressElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement e = node as XmlElement;

					try
					{
						// Any child that is not one of the seven known part names is read as a
						// type flag. The compare uses the qualified name and ignores the
						// namespace.
						if (
							(e.Name != "POBOX") &&
							(e.Name != "EXTADD") &&
							(e.Name != "STREET") &&
							(e.Name != "LOCALITY") &&
							(e.Name != "REGION") &&
							(e.Name != "PCODE") &&
							(e.Name != "CTRY")
							)
						{
							// Enum.Parse ignores case, so a lowercase flag name is accepted. A
							// name that is not an enum member throws, and the catch below drops
							// that element while the loop goes on.
							AddressTypeAttributes att = (AddressTypeAttributes)Enum.Parse(typeof(AddressTypeAttributes), e.Name, true);
							this._addressAttributes.Add(att);
						}
					}
					catch (Exception)
					{
						
					}
				}
			}
		}

		//this converts the delivery address into the vCard text format
		public override string ToString()
		{
			StringBuilder vCardStringBuilder = new StringBuilder();

			// For example, with no type flags, street "S", country "C" and every other part null,
			// the result is "ADR:;;S;;;;C\r\n".
			vCardStringBuilder.Append("ADR");

			foreach (AddressTypeAttributes att in this._addressAttributes)
			{
				vCardStringBuilder.Append(";");
				// Each type is preceded by a semicolon; the colon follows the last type, or
				// "ADR" alone when there are no types.
				vCardStringBuilder.Append(att.ToString());
			}

			vCardStringBuilder.Append(":");

			// A null part adds nothing before its separator, so all seven positions are always
			// kept, six semicolons in total.
			vCardStringBuilder.Append(this._postOfficeBox + ";");
			vCardStringBuilder.Append(this._extendedAddress + ";");
			vCardStringBuilder.Append(this._street + ";");
			vCardStringBuilder.Append(this._locality + ";");
			vCardStringBuilder.Append(this._region + ";");
			vCardStringBuilder.Append(this._postalCode + ";");
			vCardStringBuilder.Append(this._country + "\r\n");
			

			return vCardStringBuilder.ToString();
		}
		#endregion

		#region Properties
		/// <summary>
		/// The getter has no setter and returns the live list, so callers add or remove flags on it
		/// directly.
		/// </summary>
		public List<AddressTypeAttributes> AddressAttributes
		{
			get { return this._addressAttributes; }
		}

		public string Country
		{
			get { return _country; }
			set { _country = value; }
		}

		public string ExtendedAddress
		{
			get { return _extendedAddress; }
			set { _extendedAddress = value; }
		}

		public string Locality
		{
			get { return _locality; }
			set { _locality = value; }
		}

		public string PostalCode
		{
			get { return _postalCode; }
			set { _postalCode = value; }
		}

		public string PostOfficeBox
		{
			get { return _postOfficeBox; }
			set { _postOfficeBox = value; }
		}

		public string Region
		{
			get { return _region; }
			set { _region = value; }
		}

		public string Street
		{
			get { return _street; }
			set { _street = value; }
		}
		#endregion
	}
}
