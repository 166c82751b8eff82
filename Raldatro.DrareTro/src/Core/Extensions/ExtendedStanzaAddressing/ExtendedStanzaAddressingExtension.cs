using System.Collections.Generic;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	public class ExtendedStanzaAddressingExtension : PacketExtension
	{
		public static System.Type CachedType = typeof(ExtendedStanzaAddressingExtension);

        #region Properties

        private Addresses _addresses;

	    public Addresses Addresses
	    {
	        get
	        {
	            if(this._addresses == null)
	            {
	                this._addresses = new Addresses();
	            }
	            return this._addresses;
	        }
            set
            {
                this._addresses = value;
            }
	    }

	    #endregion

		public ExtendedStanzaAddressingExtension() : base()
		{}

        public ExtendedStanzaAddressingExtension(IEnumerable<Address> addresses) : base()
        {
            this.Addresses.AddRange(addresses);
        }

        public override object Clone()
        {
            var extension =
                new ExtendedStanzaAddressingExtension();
            // If Clone does not return an Addresses, the cast yields null and the getter later
            // supplies an empty collection.
            extension.Addresses =
                this.Addresses.Clone() as Addresses;
            return extension;
        }

        /// <summary>
        /// Searches the whole document, so an addresses element at any depth counts.
        /// </summary>
        public override bool ContainedInXML( XmlDocument packetXML)
        {
            var nodes = packetXML.GetElementsByTagName( this.Addresses.ElementName,
                                                        "http://jabber.org/protocol/address");
            if ( nodes == null)
            {
                return false;
            }
            return nodes.Count > 0;
        }

		public override PacketExtension CreateInstance()
		{
			return new ExtendedStanzaAddressingExtension();
		}

		public override void PostGetProperties( XmlNode properties)
		{
		    // Treats the first child of properties as the stanza root; a first child that is not
		    // an element makes the cast throw.
		    var root = (XmlElement)properties.FirstChild;		    
            var element = XMLNodeUtilities.GetCreateElement(root, this.Addresses.ElementName, "http://jabber.org/protocol/address", true);
		    if ( element != null)
		    {
		        this.Addresses.GetProperties( element);
		    }
		}

		public override void PostSetProperties( XmlNode properties) 
		{
		    var root = (XmlElement)properties.FirstChild;
            // When the element is absent, Addresses is left as it was.
            var element = XMLNodeUtilities.GetElement(root, this.Addresses.ElementName, "http://jabber.org/protocol/address");
		    if ( element != null)
		    {
		        this.Addresses.SetProperties( element);
		    }
		}

	}
}
