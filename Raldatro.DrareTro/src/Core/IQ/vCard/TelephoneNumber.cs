using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace Raldatro.DrareTro.Core.IQ.vCard
{
	/// <summary>
	/// A telephone number entry of a vCard.
	/// </summary>
	public class TelephoneNumber
	{
		/// <summary>
		/// Holds the number text; stays null when built by the default constructor until set or
		/// loaded from XML.
		/// </summary>
		private string _phoneNumber;
        /// <summary>
        /// Every constructor creates this list, so it is never null; it may be empty.
        /// </summary>
        private List<TelephoneNumberType> _phoneTypeAttributes;

		/// <summary>
		/// default constructor
		/// </summary>
		public TelephoneNumber()
		{
            _phoneTypeAttributes = new List<TelephoneNumberType>();
		}

		/// <summary>
		/// overload constructor
		/// </summary>
		/// <param name="phone"></param>
		public TelephoneNumber(string phone)
		{
            _phoneTypeAttributes = new List<TelephoneNumberType>();
			_phoneNumber=phone;
		}

		/// <summary>
		/// overload constructor
		/// </summary>
		/// <param name="phone"></param>
		/// <param name="phoneNumberType"></param>
        public TelephoneNumber(string phone, params TelephoneNumberType[] phoneNumberType)
		{
            _phoneTypeAttributes = new List<TelephoneNumberType>();
			_phoneNumber=phone;
            // Duplicates are kept as given, so passing the same type twice writes two identical
            // child elements.
            foreach (TelephoneNumberType phoneNumType in phoneNumberType)
            {
                _phoneTypeAttributes.Add(phoneNumType);
            }
		}

		/// <summary>
		/// properties
		/// </summary>
		public string PhoneNumber
		{
			get    {return _phoneNumber;}
			set	   {_phoneNumber=value;}
		}
        /// <summary>
        /// The live list is returned, so callers can add or remove types and the change shows in
        /// the next GetProperties or ToString.
        /// </summary>
        public List<TelephoneNumberType> PhoneTypeAttributes
        {
            get { return _phoneTypeAttributes; }
        }
	
        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <param name="telephoneElement">The telephone element.</param>
		public void GetProperties(XmlElement telephoneElement)
		{
			// Type elements are appended before NUMBER, so the number always comes last among the
			// new children.
			foreach(TelephoneNumberType telephonetype in _phoneTypeAttributes)
			{
                // The enum member name becomes the element name as written, so renaming a member
                // changes the XML produced.
                string elementName = telephonetype.ToString();
                XmlElement item = telephoneElement.OwnerDocument.CreateElement(elementName, "vcard-temp");
                telephoneElement.AppendChild(item);
			}

			// NUMBER is always written, even when the number is null or empty, so an empty element
			// results in that case.
			XmlElement phoneNumberItem=telephoneElement.OwnerDocument.CreateElement("NUMBER", "vcard-temp");
			telephoneElement.AppendChild(phoneNumberItem);
            if (!string.IsNullOrEmpty(_phoneNumber)) phoneNumberItem.InnerText=_phoneNumber;
		}

        /// <summary>
        /// Sets the properties.
        /// </summary>
        /// <param name="vCardElement">The V card element.</param>
        public void SetProperties(XmlElement vCardElement)
        {
            // Lookup needs the vcard-temp namespace; a NUMBER in another namespace is not found
            // and leaves the current number unchanged.
            XmlElement phoneNumberElement = vCardElement["NUMBER", "vcard-temp"];
            if (phoneNumberElement != null)
                _phoneNumber = phoneNumberElement.InnerText;
            
            // Earlier types are dropped, so the list reflects only this element's children.
            _phoneTypeAttributes.Clear();
            // only non number types applies here
            foreach (XmlNode childItem in vCardElement.ChildNodes)
            {
                if (childItem is XmlElement)
                {
                    XmlElement childElement = childItem as XmlElement;
                    try
                    {
                        // This compares the qualified name, so a prefixed NUMBER element is not
                        // skipped and is passed to Enum.Parse instead.
                        if (childElement.Name != "NUMBER")
                        {
                            // Matching ignores case, so "home" and "HOME" both map to the same
                            // member; names that match no member are skipped by the catch below.
                            TelephoneNumberType childType = (TelephoneNumberType)Enum.Parse(typeof(TelephoneNumberType), childElement.Name, true);
                            _phoneTypeAttributes.Add(childType);
                        }
                    }
                    catch (Exception) {/* ignore malformed attribtes */}
                }
            }
        }
		
		/// <summary>
		/// overrided ToString()
        /// </summary>
        /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
		public override string ToString()
		{
			// The output has the form "TEL;HOME;VOICE:555" with a CRLF at the end; with no types
			// it becomes "TEL:555".
			StringBuilder telString=new StringBuilder();
			telString.Append("TEL");
            foreach (TelephoneNumberType iteratorType in _phoneTypeAttributes)
			{
                telString.Append(";" + iteratorType.ToString());
			}
			// A null number adds nothing here, which leaves the colon followed only by the line
			// break.
			telString.Append(":" + _phoneNumber + "\r\n");
			
			return telString.ToString();
		}
	}
}
