using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;

using Raldatro.DrareTro.Base;


namespace Raldatro.DrareTro.Core.IQ.vCard
{
	/// <summary>
	/// Summary description for EmailAddress.
	/// </summary>
	public class EMailAddress
	{
        private List<EMailAddressType> _emailTypeAttributes;
        private String _userID;

		/// <summary>
		/// Initializes a new instance of <see cref="EMailAddress" /> class.
		/// </summary>
		public EMailAddress()
		{
            _emailTypeAttributes = new List<EMailAddressType>();
		}


		/// <summary>
		/// Initializes a new instance of <see cref="EMailAddress" /> class with a specified email address
		/// </summary>
		public EMailAddress(String addr)
		{
            _emailTypeAttributes = new List<EMailAddressType>();
			_userID = addr;
            // An address given without types gets the INTERNET type by default; the params
            // constructor adds only the types passed in, so passing none leaves the list empty.
            _emailTypeAttributes.Add(EMailAddressType.INTERNET);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="EMailAddress" /> class with a specified email address and email attributes
		/// </summary>
		public EMailAddress(String addr, params EMailAddressType[] emailAttributes)
		{
            _emailTypeAttributes = new List<EMailAddressType>();
			_userID = addr;
            foreach (EMailAddressType et in emailAttributes)
            {
                _emailTypeAttributes.Add(et);
            }
		}

		/// <summary>
        /// Serializes this <see cref="EMailAddress" /> to XML
		/// </summary>
		/// <param name="emailElement"></param>
		public void GetProperties(XmlElement emailElement)
		{
            //Add the range of email attributes
            String strEmailAttr;
            XmlElement elemEmailAttr;
            // Each type becomes an empty element named after the enum value, written before
            // USERID.
            foreach (EMailAddressType ead in _emailTypeAttributes)
            {
                strEmailAttr = ead.ToString();
                elemEmailAttr = emailElement.OwnerDocument.CreateElement(strEmailAttr, "vcard-temp");
                emailElement.AppendChild(elemEmailAttr);
            }

            //Add the email data
            {
                XmlElement elemUID = emailElement.OwnerDocument.CreateElement("USERID", "vcard-temp");
                emailElement.AppendChild(elemUID);
                // USERID is always written, left empty when there is no address, so the element
                // exists even for a blank address.
                if (!String.IsNullOrEmpty(_userID))
                    elemUID.InnerText = _userID;
            }
             
		}
        		/// <summary>
		/// Reconstitutes <see cref="EMailAddress" /> from an XML element that represents it
		/// </summary>
		/// <param name="emailElement"></param>
		public void SetProperties(XmlElement emailElement)
		{
            
            //First get the email address
            XmlElement elemUID = emailElement["USERID", "vcard-temp"];
            // Without a USERID child the previous address is kept, although the type list below is
            // still replaced.
            if (elemUID != null)
                _userID = elemUID.InnerText;

            //Now get the attributes
            _emailTypeAttributes.Clear(); //just to make sure we are empty first
            foreach (XmlNode node in emailElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    XmlElement elem = node as XmlElement;
                    try
                    {
                        // Matching is by the element's Name, so any other element name that parses
                        // case-insensitively as an EMailAddressType is taken as a type whatever
                        // its namespace.
                        if (elem.Name != "USERID")
                        {
                            // Names that are not enum values make Enum.Parse throw; that exception
                            // is swallowed, so unknown types are dropped.
                            EMailAddressType et = (EMailAddressType)Enum.Parse(typeof(EMailAddressType), elem.Name, true);
                            _emailTypeAttributes.Add(et);
                        }
                    }
                    catch (Exception)
                    {
                        //it wasn't a valid attribute...just ignore
                    }
                }
            }
		}


        /// <summary>
        /// Returns a string representing this EMail address for the vCard
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("EMAIL");

            foreach (EMailAddressType ead in _emailTypeAttributes)
            {
                sb.Append(";" + ead.ToString());
            }

            sb.Append(":" + _userID + "\r\n");
            return sb.ToString();
        }

		/// <summary>
		/// Gets the email address type attributes
		/// </summary>
        public List<EMailAddressType> EMailAddressAttributes
		{
            // The live list is returned, so callers change this address's types directly.
            get { return _emailTypeAttributes; }
		}
        		/// <summary>
		/// Gets or sets working address
		/// </summary>
		public String UserID
		{
			get{return _userID;}
            set { _userID = value; }
		}
	}
}
