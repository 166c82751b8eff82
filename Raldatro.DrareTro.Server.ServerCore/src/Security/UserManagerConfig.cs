/*
 * Holds the settings a user manager is built from: the assembly and type of the configuration, the
 * allowed SASL mechanisms, whether non-SASL plain and digest logins are allowed, and whether
 * unknown users are registered automatically. CreateConfig loads the named assembly, instantiates
 * the named subclass, then fills it from the same XML element through SetProperties. GetProperties
 * writes those settings back into an element. Subclasses report their capabilities and supply the
 * concrete UserManager, which UserManagerInstance creates on first read and then reuses.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    [Traceable(TraceLevel.Minimum)]
    public abstract class UserManagerConfig
    {
        /// <summary>
        /// SupportedSASLMechanisms returns this list itself, so callers that add to it change this
        /// configuration directly.
        /// </summary>
        private List<string> _mechanisms = new List<string>();
        private bool _supportsNonSASLPlain;
        private bool _supportsNonSASLDigest;
        private string _xmppDomain = string.Empty;
        private bool _autoRegister;
        private string _assemblyPath = string.Empty;
        private string _configurationTypeName = string.Empty;
        private string _xml = string.Empty;
        private UserManager _instance;

        public abstract bool SupportsRoleManagement { get; }
        public abstract bool SupportsRoleEnumeration { get; }
        public abstract bool SupportsUserManagement { get; }
        /// <summary>
        /// Factory hook that lets each subclass decide which UserManager type to build.
        /// </summary>
        protected abstract UserManager CreateConcreateUserManagerInstance();
        
        public UserManagerConfig()
        {}

        public UserManagerConfig(string defaultAssemblyPath, string defaultConfigurationTypeName)
        {
            this.AssemblyPath = defaultAssemblyPath;
            this.ConfigurationTypeName = defaultConfigurationTypeName;
        }

        public UserManager UserManagerInstance
        {
            get
            {
                // The first read creates the manager, and every later read returns the same
                // object.
                if (_instance == null)
                {
                    _instance = CreateConcreateUserManagerInstance();
                }

                return _instance;
            }
        }

        public virtual bool SupportsLoggingManagement
        {
            get
            {
                return true;
            }
        }


        public List<string> SupportedSASLMechanisms
        {
            get
            {
                return _mechanisms;
            }
        }

        /// <summary>
        /// Add this account if the user doesn't already exist.
        /// </summary>
        public bool AutoRegister
        {
            get { return _autoRegister; }
            set { _autoRegister = value; }
        }

        public bool SupportsNonSASLPlainAuth
        {
            get { return _supportsNonSASLPlain; }
            set { _supportsNonSASLPlain = value; }
        }

        public bool SupportsNonSASLDigestAuth
        {
            get { return _supportsNonSASLDigest; }
            set { _supportsNonSASLDigest = value; }
        }

        public string XMPPDomain
        {
            get { return _xmppDomain; }
            set { _xmppDomain = value; }
        }

        public string AssemblyPath
        {
            get { return _assemblyPath; }
            set {
                // Null is rejected, but an empty string is accepted.
                if(value == null)
                    throw new ArgumentNullException("Value");

                _assemblyPath = value; 
            }
        }

        public string ConfigurationTypeName
        {
            get { return _configurationTypeName; }
            set
            {
                if(value == null)
                    throw new ArgumentNullException("Value");
                    
                _configurationTypeName = value;
            }
        }

        public virtual void SetProperties(XmlElement xml)
        {
            // Writes the fields directly rather than through the properties.
            // XmlElement.GetAttribute returns an empty string for a missing attribute, so neither
            // field ends up null.
            _assemblyPath = xml.GetAttribute("assemblypath");
            _configurationTypeName = xml.GetAttribute("configurationtypename");



            // Clearing first makes the list reflect only this element. In CreateConfig this
            // discards any mechanisms the subclass constructor added, and the flags and
            // AutoRegister below likewise overwrite constructor defaults.
            if (_mechanisms.Count > 0)
                _mechanisms.Clear();

            //
            // Account Management Node
            //
            XmlElement acctAuthNode = xml["auth"];
            if (acctAuthNode == null)
            {
                // Without an auth element, both non-SASL logins are off and no mechanisms remain.
                _supportsNonSASLDigest = false;
                _supportsNonSASLPlain = false;
            }
            else
            {

                _supportsNonSASLDigest = XMLNodeUtilities.GetBooleanAttribute(acctAuthNode, "nonsasldigest");
                _supportsNonSASLPlain = XMLNodeUtilities.GetBooleanAttribute(acctAuthNode, "nonsaslplain");

                XmlNodeList childNodeList = acctAuthNode.SelectNodes("mechanism");
                // Each mechanism child's text becomes one entry, in document order, and duplicates
                // are kept.
                foreach (XmlElement mechanism in childNodeList)
                {
                    _mechanisms.Add(mechanism.InnerText);
                }
            }

            XmlElement acctRegisterNode = xml["register"];
            // A missing register element means auto-registration is off.
            _autoRegister = (acctRegisterNode == null) ? false : XMLNodeUtilities.GetBooleanAttribute(acctRegisterNode, "autoregister");

        }

        public virtual void GetProperties(XmlElement xml)
        {
            xml.SetAttribute("assemblypath", _assemblyPath);
            xml.SetAttribute("configurationtypename", _configurationTypeName);

            //
            // Account Management Node
            // 
            XmlElement acctAuthNode = xml["auth"];
            // The auth and register elements are reused when present and created otherwise.
            if (acctAuthNode == null)
            {
                acctAuthNode = xml.OwnerDocument.CreateElement("auth");
                xml.AppendChild(acctAuthNode);
            }

            // bool.ToString writes True or False.
            acctAuthNode.SetAttribute("nonsasldigest", _supportsNonSASLDigest.ToString());
            acctAuthNode.SetAttribute("nonsaslplain", _supportsNonSASLPlain.ToString());

            XmlElement saslMechNode;
            // Mechanism elements are appended after whatever children the auth element already
            // has, and existing ones are not removed.
            foreach (string sasl in _mechanisms)
            {
                saslMechNode = acctAuthNode.OwnerDocument.CreateElement("mechanism");
                saslMechNode.InnerText = sasl;
                acctAuthNode.AppendChild(saslMechNode);
            }

            XmlElement acctRegisterNode = xml["register"];
            if (acctRegisterNode == null)
            {
                acctRegisterNode = xml.OwnerDocument.CreateElement("register");
                xml.AppendChild(acctRegisterNode);
            }

            acctRegisterNode.SetAttribute("autoregister", _autoRegister.ToString());

        }

        public static UserManagerConfig CreateConfig(XmlElement xml)
        {
            UserManagerConfig rval = null;
            // Sets the process-wide working directory to this assembly's folder, so a relative
            // assemblypath resolves against that folder.
            Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            Assembly o = Assembly.LoadFrom(xml.GetAttribute("assemblypath"));
            Type objectType = o.GetType(xml.GetAttribute("configurationtypename"));
            // The named type needs a public parameterless constructor. If GetType finds no such
            // type it returns null, and CreateInstance then throws. A type that is not a
            // UserManagerConfig fails the cast.
            rval = (UserManagerConfig)Activator.CreateInstance(objectType);
            rval.SetProperties(xml);

            if (WTrace.TraceEnabled)
            {
                WTrace.TraceInfo("Domain Config", typeof(UserManagerConfig), "Created a user manager configuration of type {0}", rval.ConfigurationTypeName);
            }

            return rval;
        }
        
    }
}
