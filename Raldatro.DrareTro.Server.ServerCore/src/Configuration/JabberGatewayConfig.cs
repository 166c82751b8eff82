using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
    /// <summary>
    /// Serialized to and from XML through AppendProperties and SetProperties. Each protocol
    /// extension is a child element of "jabbergateway" with an "enabled" attribute, and the in-band
    /// registration element also carries its extra options.
    /// </summary>
    [TraceableAttribute(TraceLevel.Warning)]
    public class JabberGatewayConfig : GatewayConfig
    {
        /// <summary>
        /// These defaults apply to a new instance only. SetProperties uses its own value for each
        /// missing element, which is false for most of them and true only for jep50 and jep54.
        /// </summary>
        private bool _jep08Enabled = true;
        private bool _jep12Enabled = true;
        private bool _jep49Enabled = true;
        private bool _jep50Enabled = true;
        private bool _jep54Enabled = true;
        private bool _jep77RedirectOnRegister;
        private bool _jep77StreamEncryptionRequired;
        /// <summary>
        /// Starts empty rather than null, so that AppendProperties always writes a string value for
        /// the redirect target attribute.
        /// </summary>
        private string _jep77RedirectOnRegisterTarget = string.Empty;
        private bool _jep77Enabled = true;
        private bool _jep77EnablePasswordChange = true;
        private bool _jep77EnableRemove = true;
        private bool _jep78Enabled = true;
        private bool _jep90Enabled = true;
        private bool _jep92Enabled = true;
        /// <summary>
        /// This is the only extension that starts out disabled.
        /// </summary>
        private bool _jep171Enabled;
        private bool _jep199Enabled = true;

		/// <summary>
		/// Passes the gateway key, the assembly file, and the full type names of the gateway and of
		/// this config class to the base class.
		/// </summary>
		public JabberGatewayConfig() : base(
			"jabber",
			"Raldatro.DrareTro.Server.ServerCore.dll",
			typeof(JabberGateway).FullName,
			typeof(JabberGatewayConfig).FullName)
		{}

    	public bool JEP08Enabled
    	{
        	get	{ return _jep08Enabled; }
        	set	{ _jep08Enabled = value; }
    	}
        
        public bool JEP12Enabled
    	{
        	get	{ return _jep12Enabled; }
        	set	{ _jep12Enabled = value; }
    	}
        
        public bool JEP49Enabled
    	{
        	get	{ return _jep49Enabled; }
        	set	{ _jep49Enabled = value; }
    	}
        
        public bool JEP50Enabled
    	{
        	get	{ return _jep50Enabled; }
        	set	{ _jep50Enabled = value; }
    	}
        
        public bool JEP54Enabled
    	{
        	get	{ return _jep54Enabled; }
        	set	{ _jep54Enabled = value; }
    	}
        
        public bool JEP77RedirectOnRegister 
    	{
        	get	{ return _jep77RedirectOnRegister ; }
        	set	{ _jep77RedirectOnRegister  = value; }
    	}
        
        public bool JEP77Enabled
    	{
        	get	{ return _jep77Enabled; }
        	set	{ _jep77Enabled = value; }
    	}
        
        public string JEP77RedirectOnRegisterTarget
    	{
        	get	{ return _jep77RedirectOnRegisterTarget; }
        	set	{ _jep77RedirectOnRegisterTarget = value; }
    	}
        
        public bool JEP78Enabled
    	{
        	get	{ return _jep78Enabled; }
        	set	{ _jep78Enabled = value; }
    	}
        
        public bool JEP90Enabled
    	{
        	get	{ return _jep90Enabled; }
        	set	{ _jep90Enabled = value; }
    	}
        
        public bool JEP92Enabled
    	{
        	get	{ return _jep92Enabled; }
        	set	{ _jep92Enabled = value; }
    	}                                    
        
        public bool JEP171Enabled
    	{
        	get	{ return _jep171Enabled; }
        	set	{ _jep171Enabled = value; }
    	}
        
        public bool JEP199Enabled
    	{
        	get	{ return _jep199Enabled; }
        	set	{ _jep199Enabled = value; }
    	}
        
        public bool JEP77EnablePasswordChange
    	{
        	get	{ return _jep77EnablePasswordChange; }
        	set	{ _jep77EnablePasswordChange = value; }
    	}
        
        public bool JEP77EnableRemove 
    	{
        	get	{ return _jep77EnableRemove; }
        	set	{ _jep77EnableRemove = value; }
    	}
        
        public bool JEP77StreamEncryptionRequired 
    	{
        	get	{ return _jep77StreamEncryptionRequired; }
        	set	{ _jep77StreamEncryptionRequired = value; }
    	}

        /// <summary>
        /// Appends the elements defined in the concrete implementation.
        /// </summary>
        /// <param name="element">The element.</param>
        public override void AppendProperties(XmlElement element)
        {
            // Creates the "jabbergateway" container on first use, so every lookup below can index
            // it without a null check.
            if (element["jabbergateway"] == null)
            {
                element.AppendChild(element.OwnerDocument.CreateElement("jabbergateway"));
            }
            
            // An existing element is reused and updated in place rather than replaced, so a
            // repeated call does not produce duplicate elements.
            XmlElement trepElement = element["jabbergateway"]["jep08"];

            if (trepElement == null)
            {
                trepElement = element["jabbergateway"].OwnerDocument.CreateElement("jep08");

                element["jabbergateway"].AppendChild(
                    trepElement);
            }
            // bool.ToString writes "True" or "False", and these values are read back through
            // GetBooleanAttribute.
            trepElement.SetAttribute("enabled", _jep08Enabled.ToString());
            trepElement.SetAttribute("description", "iq:avatar public storage");
          
            XmlElement trepElement2 = element["jabbergateway"]["jep12"];

            if (trepElement2 == null)
            {
                trepElement2 = element["jabbergateway"].OwnerDocument.CreateElement("jep12");

                element["jabbergateway"].AppendChild(
                    trepElement2);
            }
            trepElement2.SetAttribute("enabled", _jep12Enabled.ToString());
            trepElement2.SetAttribute("description", "iq:last handling");
            
            XmlElement trepElement3 = element["jabbergateway"]["jep49"];

            if (trepElement3 == null)
            {
                trepElement3 = element["jabbergateway"].OwnerDocument.CreateElement("jep49");

                element["jabbergateway"].AppendChild(
                    trepElement3);
            }

            trepElement3.SetAttribute("enabled", _jep49Enabled.ToString());
            trepElement3.SetAttribute("description", "private xml storage");
                  
            XmlElement trepElement4 = element["jabbergateway"]["jep50"];

            if (trepElement4 == null)
            {
                trepElement4 = element["jabbergateway"].OwnerDocument.CreateElement("jep50");

                element["jabbergateway"].AppendChild(
                    trepElement4);
            }

            trepElement4.SetAttribute("enabled", _jep50Enabled.ToString());
            trepElement4.SetAttribute("description", "ad-hoc commands");
                  
            XmlElement trepElement5 = element["jabbergateway"]["jep54"];

            if (trepElement5 == null)
            {
                trepElement5 = element["jabbergateway"].OwnerDocument.CreateElement("jep54");

                element["jabbergateway"].AppendChild(
                    trepElement5);
            }

            trepElement5.SetAttribute("enabled", _jep54Enabled.ToString());
            trepElement5.SetAttribute("description", "vCards");
                    
           XmlElement trepElement6 = element["jabbergateway"]["jep77"];

            if (trepElement6 == null)
            {
                trepElement6 = element["jabbergateway"].OwnerDocument.CreateElement("jep77");

                element["jabbergateway"].AppendChild(
                    trepElement6);
            }

            // RemoveAll drops every attribute and child of this element, so options that are not
            // rewritten below do not survive from an earlier save.
            trepElement6.RemoveAll();
            trepElement6.SetAttribute("enabled", _jep77Enabled.ToString());
            trepElement6.SetAttribute("description", "in-band registration");
            
            // The registration options are written even when the extension is disabled, so they
            // are preserved across a toggle.
            trepElement6.SetAttribute("enablepasswordchange", _jep77EnablePasswordChange.ToString());
            trepElement6.SetAttribute("enableremove", _jep77EnableRemove.ToString());
            trepElement6.SetAttribute("streamencryptionrequired", _jep77StreamEncryptionRequired.ToString());
            trepElement6.SetAttribute("redirectonregister", _jep77RedirectOnRegister.ToString());
            // The target is written as it stands, which is an empty string by default.
            trepElement6.SetAttribute("redirectonregistertarget", _jep77RedirectOnRegisterTarget);
                  
            XmlElement trepElement7 = element["jabbergateway"]["jep78"];

            if (trepElement7 == null)
            {
                trepElement7 = element["jabbergateway"].OwnerDocument.CreateElement("jep78");

                element["jabbergateway"].AppendChild(
                    trepElement7);
            }

             // RemoveAll clears this element's attributes and children before "enabled" and
             // "description" are set again.
             trepElement7.RemoveAll();
            trepElement7.SetAttribute("enabled", _jep78Enabled.ToString());
            trepElement7.SetAttribute("description", "non-sasl authentication");
                    
             XmlElement trepElement8 = element["jabbergateway"]["jep90"];

            if (trepElement8 == null)
            {
                trepElement8 = element["jabbergateway"].OwnerDocument.CreateElement("jep90");

                element["jabbergateway"].AppendChild(
                    trepElement8);
            }

            trepElement8.SetAttribute("enabled", _jep90Enabled.ToString());
            trepElement8.SetAttribute("description", "iq:time handling");

              XmlElement trepElement9 = element["jabbergateway"]["jep92"];

            if (trepElement9 == null)
            {
                trepElement9 = element["jabbergateway"].OwnerDocument.CreateElement("jep92");

                element["jabbergateway"].AppendChild(
                    trepElement9);
            }

            trepElement9.SetAttribute("enabled", _jep92Enabled.ToString());
            trepElement9.SetAttribute("description", "iq:version handling");

            XmlElement trepElement10 = element["jabbergateway"]["jep171"];

            if (trepElement10 == null)
            {
                trepElement10 = element["jabbergateway"].OwnerDocument.CreateElement("jep171");

                element["jabbergateway"].AppendChild(
                    trepElement10);
            }

            trepElement10.SetAttribute("enabled", _jep171Enabled.ToString());

           // The element name and description written here are "jep199" and "iq:ping handling".
           XmlElement trepElement11 = element["jabbergateway"]["jep199"];

            if (trepElement11 == null)
            {
                trepElement11 = element["jabbergateway"].OwnerDocument.CreateElement("jep199");

                element["jabbergateway"].AppendChild(
                    trepElement11);
            }

            trepElement11.SetAttribute("enabled", _jep199Enabled.ToString());
            trepElement11.SetAttribute("description", "iq:ping handling");
        }

        /// <summary>
        /// Sets the properties.
        /// </summary>
        /// <param name="xml">The XML.</param>
        public override void SetProperties(string xml)
        {
            // Parses the whole configuration document. LoadXml throws XmlException on malformed
            // input, and in that case no field has been changed yet.
            var document = new XmlDocument();
            document.LoadXml(xml);

            XmlElement DrareTroConfigurationElement = 
                document.DocumentElement;

            // Indexing "jabbergateway" assumes the element exists. If it is absent, the second
            // indexer runs on null and throws NullReferenceException.
            XmlElement trep = DrareTroConfigurationElement["jabbergateway"]["jep08"];

            if (trep == null)
            {
                // A missing element turns the extension off, whatever the field held before.
                _jep08Enabled = false;
            }
            else
            {
                _jep08Enabled = XMLNodeUtilities.GetBooleanAttribute(trep, "enabled");
            }
            XmlElement trep2 = DrareTroConfigurationElement["jabbergateway"]["jep12"];

            if (trep2 == null)
            {
                _jep12Enabled = false;
            }
            else
            {
               _jep12Enabled = XMLNodeUtilities.GetBooleanAttribute(trep2, "enabled");
            }
            XmlElement trep3 = DrareTroConfigurationElement["jabbergateway"]["jep49"];

            if (trep3 == null)
            {
                _jep49Enabled = false;
            }
            else
            {
                _jep49Enabled =XMLNodeUtilities.GetBooleanAttribute(trep3, "enabled");
            }
            XmlElement trep4 = DrareTroConfigurationElement["jabbergateway"]["jep50"];

            if (trep4 == null)
            {
                // Unlike most extensions, a missing jep50 element leaves the extension on.
                _jep50Enabled = true;
            }
            else
            {
                _jep50Enabled =XMLNodeUtilities.GetBooleanAttribute(trep4, "enabled");
            }
            XmlElement trep5 = DrareTroConfigurationElement["jabbergateway"]["jep54"];

            if (trep5 == null)
            {
                // A missing jep54 element also leaves the extension on.
                _jep54Enabled = true;
            }
            else
            {
                _jep54Enabled =XMLNodeUtilities.GetBooleanAttribute(trep5, "enabled");
            }
            XmlElement trep6 = DrareTroConfigurationElement["jabbergateway"]["jep77"];

            if (trep6 == null)
            {
                // When the jep77 element is absent, only the enabled flag changes; the
                // registration options keep their current values.
                _jep77Enabled = false;
            }
            else
            {
                _jep77Enabled = XMLNodeUtilities.GetBooleanAttribute(trep6, "enabled");
                // Each registration option is read separately from its own attribute on the same
                // element.
                _jep77EnablePasswordChange=XMLNodeUtilities.GetBooleanAttribute(trep6, "enablepasswordchange");
                _jep77EnableRemove= XMLNodeUtilities.GetBooleanAttribute(trep6, "enableremove");
                _jep77StreamEncryptionRequired=XMLNodeUtilities.GetBooleanAttribute(trep6, "streamencryptionrequired");
                _jep77RedirectOnRegister =XMLNodeUtilities.GetBooleanAttribute(trep6, "redirectonregister");
                // GetAttribute returns an empty string when the attribute is absent, never null.
                _jep77RedirectOnRegisterTarget=trep6.GetAttribute("redirectonregistertarget");
            }
            XmlElement trep7 = DrareTroConfigurationElement["jabbergateway"]["jep78"];

            if (trep7 == null)
            {
                _jep78Enabled = false;
            }
            else
            {
                    _jep78Enabled = XMLNodeUtilities.GetBooleanAttribute(trep7, "enabled");
            }
            XmlElement trep8 = DrareTroConfigurationElement["jabbergateway"]["jep90"];

            if (trep8 == null)
            {
                _jep90Enabled = false;
            }
            else
            {
                  _jep90Enabled = XMLNodeUtilities.GetBooleanAttribute(trep8, "enabled");
            }
            XmlElement trep9 = DrareTroConfigurationElement["jabbergateway"]["jep92"];

            if (trep9 == null)
            {
                _jep92Enabled = false;
            }
            else
            {
                  _jep92Enabled = XMLNodeUtilities.GetBooleanAttribute(trep9, "enabled");
            }
            XmlElement trep10 = DrareTroConfigurationElement["jabbergateway"]["jep171"];

            if (trep10 == null)
            {
                // A missing element turns the extension off, which matches this field's initial
                // value.
                _jep171Enabled = false;
            }
            else
            {
                _jep171Enabled = XMLNodeUtilities.GetBooleanAttribute(trep10, "enabled");
            }
            XmlElement trep11 = DrareTroConfigurationElement["jabbergateway"]["jep199"];

            if (trep11 == null)
            {
                _jep199Enabled = false;
            }
            else
            {
                   _jep199Enabled = XMLNodeUtilities.GetBooleanAttribute(trep11, "enabled");
            }
        }
    }
}
