/*
 * Holds the on/off switches for the Jabber gateway's protocol features, plus the in-band
 * registration options, and converts them to and from XML. AppendProperties writes each feature as
 * a child of a jabbergateway element. It reuses children it finds, appends ones it does not, and
 * stores enabled as the bool's text. SetProperties parses an XML string and reads the same
 * children back into the private fields, which the public properties also read and write directly.
 * The field initializers give a new instance its values, but SetProperties uses its own fallback
 * for a missing element, and for most features that fallback is off.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
    /// <summary>
    /// Instances are also built and written by JabberGatewayConfigHandler in this namespace, which
    /// goes through the public properties rather than these fields.
    /// </summary>
    [TraceableAttribute(TraceLevel.Warning)]
    public class JabberGatewayConfig : GatewayConfig
    {
        /// <summary>
        /// Defaults for a new instance: every feature flag starts true except _jep171Enabled. Of
        /// the jep77 options, only password change and remove start true.
        /// </summary>
        private bool _jep08Enabled = true;
        private bool _jep12Enabled = true;
        private bool _jep49Enabled = true;
        private bool _jep50Enabled = true;
        private bool _jep54Enabled = true;
        private bool _jep77RedirectOnRegister;
        private bool _jep77StreamEncryptionRequired;
        /// <summary>
        /// Starts as an empty string, which AppendProperties writes unchanged as
        /// redirectonregistertarget="".
        /// </summary>
        private string _jep77RedirectOnRegisterTarget = string.Empty;
        private bool _jep77Enabled = true;
        private bool _jep77EnablePasswordChange = true;
        private bool _jep77EnableRemove = true;
        private bool _jep78Enabled = true;
        private bool _jep90Enabled = true;
        private bool _jep92Enabled = true;
        private bool _jep171Enabled;
        private bool _jep199Enabled = true;

		/// <summary>
		/// Passes GatewayConfig the gateway name, the assembly file name, and the full type names
		/// of JabberGateway and of this class, all as strings.
		/// </summary>
		public JabberGatewayConfig() : base(
			"jabber",
			"Raldatro.DrareTro.Server.ServerCore.dll",
			typeof(JabberGateway).FullName,
			typeof(JabberGatewayConfig).FullName)
		{}

    	/// <summary>
    	/// This property and the ones below are plain pass-throughs to their fields with no checks.
    	/// A value set here is written the next time AppendProperties runs and may be replaced by
    	/// SetProperties.
    	/// </summary>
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
        
        /// <summary>
        /// Stored independently of JEP77RedirectOnRegister. AppendProperties writes it verbatim,
        /// and SetProperties replaces it only when a jep77 element is present.
        /// </summary>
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
            // Creates the jabbergateway container only if none exists, so calling this twice on
            // the same element updates one container instead of adding a second. The indexer
            // returns the first child element with that name.
            if (element["jabbergateway"] == null)
            {
                element.AppendChild(element.OwnerDocument.CreateElement("jabbergateway"));
            }
            
            // Every feature uses the same find-or-create step: look up the named child, append a
            // new one at the end when absent, then overwrite its attributes. A found element keeps
            // its place and any attributes not set here, except jep77 and jep78, which are cleared
            // first.
            XmlElement jep08Element = element["jabbergateway"]["jep08"];

            if (jep08Element == null)
            {
                jep08Element = element["jabbergateway"].OwnerDocument.CreateElement("jep08");

                element["jabbergateway"].AppendChild(
                    jep08Element);
            }
            // bool.ToString gives "True" or "False", so a fresh instance writes enabled="True"
            // here.
            jep08Element.SetAttribute("enabled", _jep08Enabled.ToString());
            jep08Element.SetAttribute("description", "iq:avatar public storage");
          
            XmlElement jep12Element = element["jabbergateway"]["jep12"];

            if (jep12Element == null)
            {
                jep12Element = element["jabbergateway"].OwnerDocument.CreateElement("jep12");

                element["jabbergateway"].AppendChild(
                    jep12Element);
            }
            jep12Element.SetAttribute("enabled", _jep12Enabled.ToString());
            jep12Element.SetAttribute("description", "iq:last handling");
            
            XmlElement jep49Element = element["jabbergateway"]["jep49"];

            if (jep49Element == null)
            {
                jep49Element = element["jabbergateway"].OwnerDocument.CreateElement("jep49");

                element["jabbergateway"].AppendChild(
                    jep49Element);
            }

            jep49Element.SetAttribute("enabled", _jep49Enabled.ToString());
            jep49Element.SetAttribute("description", "private xml storage");
                  
            XmlElement jep50Element = element["jabbergateway"]["jep50"];

            if (jep50Element == null)
            {
                jep50Element = element["jabbergateway"].OwnerDocument.CreateElement("jep50");

                element["jabbergateway"].AppendChild(
                    jep50Element);
            }

            jep50Element.SetAttribute("enabled", _jep50Enabled.ToString());
            jep50Element.SetAttribute("description", "ad-hoc commands");
                  
            XmlElement jep54Element = element["jabbergateway"]["jep54"];

            if (jep54Element == null)
            {
                jep54Element = element["jabbergateway"].OwnerDocument.CreateElement("jep54");

                element["jabbergateway"].AppendChild(
                    jep54Element);
            }

            jep54Element.SetAttribute("enabled", _jep54Enabled.ToString());
            jep54Element.SetAttribute("description", "vCards");
                    
           XmlElement jep77Element = element["jabbergateway"]["jep77"];

            if (jep77Element == null)
            {
                jep77Element = element["jabbergateway"].OwnerDocument.CreateElement("jep77");

                element["jabbergateway"].AppendChild(
                    jep77Element);
            }

            // RemoveAll strips every attribute and child of jep77, so nothing from a previous
            // write survives. The seven attributes below are then rebuilt from the fields.
            jep77Element.RemoveAll();
            jep77Element.SetAttribute("enabled", _jep77Enabled.ToString());
            jep77Element.SetAttribute("description", "in-band registration");
            
            jep77Element.SetAttribute("enablepasswordchange", _jep77EnablePasswordChange.ToString());
            jep77Element.SetAttribute("enableremove", _jep77EnableRemove.ToString());
            jep77Element.SetAttribute("streamencryptionrequired", _jep77StreamEncryptionRequired.ToString());
            jep77Element.SetAttribute("redirectonregister", _jep77RedirectOnRegister.ToString());
            // With the default empty target this writes redirectonregistertarget="" even while
            // redirectonregister is "False".
            jep77Element.SetAttribute("redirectonregistertarget", _jep77RedirectOnRegisterTarget);
                  
            XmlElement jep78Element = element["jabbergateway"]["jep78"];

            if (jep78Element == null)
            {
                jep78Element = element["jabbergateway"].OwnerDocument.CreateElement("jep78");

                element["jabbergateway"].AppendChild(
                    jep78Element);
            }

             // jep78 is cleared the same way, leaving only enabled and description.
             jep78Element.RemoveAll();
            jep78Element.SetAttribute("enabled", _jep78Enabled.ToString());
            jep78Element.SetAttribute("description", "non-sasl authentication");
                    
             XmlElement jep90Element = element["jabbergateway"]["jep90"];

            if (jep90Element == null)
            {
                jep90Element = element["jabbergateway"].OwnerDocument.CreateElement("jep90");

                element["jabbergateway"].AppendChild(
                    jep90Element);
            }

            jep90Element.SetAttribute("enabled", _jep90Enabled.ToString());
            jep90Element.SetAttribute("description", "iq:time handling");

              XmlElement jep92Element = element["jabbergateway"]["jep92"];

            if (jep92Element == null)
            {
                jep92Element = element["jabbergateway"].OwnerDocument.CreateElement("jep92");

                element["jabbergateway"].AppendChild(
                    jep92Element);
            }

            jep92Element.SetAttribute("enabled", _jep92Enabled.ToString());
            jep92Element.SetAttribute("description", "iq:version handling");

            XmlElement jep171Element = element["jabbergateway"]["jep171"];

            if (jep171Element == null)
            {
                jep171Element = element["jabbergateway"].OwnerDocument.CreateElement("jep171");

                element["jabbergateway"].AppendChild(
                    jep171Element);
            }

            // jep171 is the one feature written without a description; a fresh instance writes
            // enabled="False" here.
            jep171Element.SetAttribute("enabled", _jep171Enabled.ToString());

           XmlElement jep199Element = element["jabbergateway"]["jep199"];

            if (jep199Element == null)
            {
                jep199Element = element["jabbergateway"].OwnerDocument.CreateElement("jep199");

                element["jabbergateway"].AppendChild(
                    jep199Element);
            }

            // Traced for a fresh instance on an element with no children: the result is one
            // jabbergateway holding jep08, jep12, jep49, jep50, jep54, jep77, jep78, jep90, jep92,
            // jep171 and jep199 in that order. All are enabled="True" except jep171.
            jep199Element.SetAttribute("enabled", _jep199Enabled.ToString());
            jep199Element.SetAttribute("description", "iq:ping handling");
        }

        /// <summary>
        /// Sets the properties.
        /// </summary>
        /// <param name="xml">The XML.</param>
        public override void SetProperties(string xml)
        {
            // LoadXml throws XmlException on malformed text before any field is touched, so a bad
            // string leaves the instance unchanged.
            var document = new XmlDocument();
            document.LoadXml(xml);

            XmlElement DrareTroConfigurationElement = 
                document.DocumentElement;

            // The root must have a jabbergateway child, because the feature lookup is chained
            // straight onto it. Without one, this line throws NullReferenceException and no field
            // changes. The root's own name is not checked.
            XmlElement jep08Element = DrareTroConfigurationElement["jabbergateway"]["jep08"];

            // A missing feature element switches the feature off, even where the field default is
            // on; jep50 and jep54 are the exceptions below.
            if (jep08Element == null)
            {
                _jep08Enabled = false;
            }
            else
            {
                // Reading the attribute is left to XMLNodeUtilities.GetBooleanAttribute;
                // AppendProperties writes it as "True" or "False".
                _jep08Enabled = XMLNodeUtilities.GetBooleanAttribute(jep08Element, "enabled");
            }
            XmlElement jep12Element = DrareTroConfigurationElement["jabbergateway"]["jep12"];

            if (jep12Element == null)
            {
                _jep12Enabled = false;
            }
            else
            {
               _jep12Enabled = XMLNodeUtilities.GetBooleanAttribute(jep12Element, "enabled");
            }
            XmlElement jep49Element = DrareTroConfigurationElement["jabbergateway"]["jep49"];

            if (jep49Element == null)
            {
                _jep49Enabled = false;
            }
            else
            {
                _jep49Enabled =XMLNodeUtilities.GetBooleanAttribute(jep49Element, "enabled");
            }
            XmlElement jep50Element = DrareTroConfigurationElement["jabbergateway"]["jep50"];

            if (jep50Element == null)
            {
                // Unlike the others, a missing jep50 element leaves the feature on, and jep54
                // below does the same.
                _jep50Enabled = true;
            }
            else
            {
                _jep50Enabled =XMLNodeUtilities.GetBooleanAttribute(jep50Element, "enabled");
            }
            XmlElement jep54Element = DrareTroConfigurationElement["jabbergateway"]["jep54"];

            if (jep54Element == null)
            {
                _jep54Enabled = true;
            }
            else
            {
                _jep54Enabled =XMLNodeUtilities.GetBooleanAttribute(jep54Element, "enabled");
            }
            XmlElement jep77Element = DrareTroConfigurationElement["jabbergateway"]["jep77"];

            // Only the enabled flag is cleared when jep77 is missing. The password-change, remove,
            // encryption and redirect options keep whatever this instance already held.
            if (jep77Element == null)
            {
                _jep77Enabled = false;
            }
            else
            {
                _jep77Enabled = XMLNodeUtilities.GetBooleanAttribute(jep77Element, "enabled");
                _jep77EnablePasswordChange=XMLNodeUtilities.GetBooleanAttribute(jep77Element, "enablepasswordchange");
                _jep77EnableRemove= XMLNodeUtilities.GetBooleanAttribute(jep77Element, "enableremove");
                _jep77StreamEncryptionRequired=XMLNodeUtilities.GetBooleanAttribute(jep77Element, "streamencryptionrequired");
                _jep77RedirectOnRegister =XMLNodeUtilities.GetBooleanAttribute(jep77Element, "redirectonregister");
                // XmlElement.GetAttribute returns an empty string, not null, for an absent
                // attribute, so the target is never null after this line.
                _jep77RedirectOnRegisterTarget=jep77Element.GetAttribute("redirectonregistertarget");
            }
            XmlElement jep78Element = DrareTroConfigurationElement["jabbergateway"]["jep78"];

            if (jep78Element == null)
            {
                _jep78Enabled = false;
            }
            else
            {
                    _jep78Enabled = XMLNodeUtilities.GetBooleanAttribute(jep78Element, "enabled");
            }
            XmlElement jep90Element = DrareTroConfigurationElement["jabbergateway"]["jep90"];

            if (jep90Element == null)
            {
                _jep90Enabled = false;
            }
            else
            {
                  _jep90Enabled = XMLNodeUtilities.GetBooleanAttribute(jep90Element, "enabled");
            }
            XmlElement jep92Element = DrareTroConfigurationElement["jabbergateway"]["jep92"];

            if (jep92Element == null)
            {
                _jep92Enabled = false;
            }
            else
            {
                  _jep92Enabled = XMLNodeUtilities.GetBooleanAttribute(jep92Element, "enabled");
            }
            XmlElement jep171Element = DrareTroConfigurationElement["jabbergateway"]["jep171"];

            if (jep171Element == null)
            {
                // jep171 falls back to off, which matches its field default.
                _jep171Enabled = false;
            }
            else
            {
                _jep171Enabled = XMLNodeUtilities.GetBooleanAttribute(jep171Element, "enabled");
            }
            XmlElement jep199Element = DrareTroConfigurationElement["jabbergateway"]["jep199"];

            if (jep199Element == null)
            {
                _jep199Enabled = false;
            }
            else
            {
                   _jep199Enabled = XMLNodeUtilities.GetBooleanAttribute(jep199Element, "enabled");
            }
        }
    }
}
