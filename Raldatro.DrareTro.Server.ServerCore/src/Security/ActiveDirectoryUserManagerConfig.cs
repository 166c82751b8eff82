/*
 * Configures the user manager that authenticates against a directory domain. It declares the SASL
 * mechanisms and non-SASL options offered and the capability flags. It holds one setting of its
 * own, the authentication domain, which it writes to and reads from an XML attribute.
 * CreateConcreateUserManagerInstance hands this object to a new ActiveDirectoryUserManager.
 */
using System;
using System.Net.Security;
using System.DirectoryServices;
using System.Security.Principal;

using Raldatro.DrareTro.Administration.Data;
using Raldatro.DrareTro.Core.Extensions.Data;

using Raldatro.DrareTro.Base;

using System.Xml;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    public class ActiveDirectoryUserManagerConfig : UserManagerConfig
    {
        private const string ASSEMBLY_NAME = "Raldatro.DrareTro.Server.ServerCore.dll";

        public ActiveDirectoryUserManagerConfig() : base(ASSEMBLY_NAME, typeof(ActiveDirectoryUserManagerConfig).FullName)
        {
            // PLAIN, SPNEGO and NTLM are offered as SASL mechanisms; non-SASL plain login is
            // allowed, but non-SASL digest is not.
            SupportedSASLMechanisms.Add("PLAIN");
            SupportedSASLMechanisms.Add("SPNEGO");
            SupportedSASLMechanisms.Add("NTLM");

            SupportsNonSASLDigestAuth = false;
            SupportsNonSASLPlainAuth = true;

            AutoRegister = true;
        }

        override protected UserManager CreateConcreateUserManagerInstance()
        {
            return new ActiveDirectoryUserManager(this);
        }

        #region Properties
        private string _authDomain = string.Empty;
        public string AuthDomain
        {
            get
            {
                return _authDomain;
            }
            set
            {
                // Null is rejected, so this setter never stores null; an empty string is still
                // accepted.
                if (value == null)
                    throw new ArgumentNullException("Value");

                _authDomain = value;
            }
        }
        #endregion

        override public void GetProperties(XmlElement xml)
        {
            base.GetProperties(xml);
            xml.SetAttribute("authdomain", _authDomain);

        }

        override public void SetProperties(XmlElement xml)
        {
            base.SetProperties(xml);
            // XmlElement.GetAttribute returns an empty string when the attribute is missing, so an
            // absent authdomain clears the domain rather than keeping the old value.
            _authDomain = xml.GetAttribute("authdomain");
        }

        /// <summary>
        /// Role enumeration is the only capability reported as supported; role management and user
        /// management are not.
        /// </summary>
        override public bool SupportsRoleManagement { get { return false; } }
        override public bool SupportsRoleEnumeration { get { return true; } }
        override public bool SupportsUserManagement { get { return false; } }

    }
}
