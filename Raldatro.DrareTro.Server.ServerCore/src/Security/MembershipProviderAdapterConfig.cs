/*
 * Configures a user manager built on a named membership provider. It stores the provider name and
 * whether user names are e-mail addresses, and writes both as XML attributes. It offers only PLAIN
 * as a SASL mechanism, plus non-SASL plain login, and hands itself to a new
 * MembershipProviderAdapter when the concrete manager is created.
 */
using System;
using Raldatro.DrareTro.Base;
using System.Xml;
using System.Security.Principal;
using System.Web.Security;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    public class MembershipProviderAdapterConfig : UserManagerConfig
    {
        private const string ASSEMBLY_NAME = "Raldatro.DrareTro.Server.ServerCore.dll";
        public MembershipProviderAdapterConfig() : base(ASSEMBLY_NAME, typeof(MembershipProviderAdapterConfig).FullName)
        {
            SupportedSASLMechanisms.Add("PLAIN"); 

            SupportsNonSASLDigestAuth = false;
            SupportsNonSASLPlainAuth = true;

            AutoRegister = true;
        }

        #region Properties
        private string _providerName = String.Empty;
        /// <summary>
        /// The setter stores any value as given, with no null or empty check.
        /// </summary>
        public string MembershipProviderName
        {
            get
            {
                return _providerName;
            }

            set
            {
                _providerName = value;
            }
        }

        private bool _userNameIsEmail = false;
        public bool UserNameIsEmail
        {
            get
            {
                return _userNameIsEmail;
            }

            set
            {
                _userNameIsEmail = value;
            }
        }

        override protected UserManager CreateConcreateUserManagerInstance()
        {
            return new MembershipProviderAdapter(this);
        }

        override public bool SupportsRoleManagement { get { return false; } }
        override public bool SupportsRoleEnumeration { get { return true; } }
        /// <summary>
        /// Unlike the directory-domain config, this one reports user management as supported,
        /// alongside role enumeration.
        /// </summary>
        override public bool SupportsUserManagement { get { return true; } }



        override public void GetProperties(XmlElement xml)
        {
            base.GetProperties(xml);
            xml.SetAttribute("membershipprovidername", _providerName);
            // bool.ToString writes "True" or "False", which SetProperties reads back through
            // GetBooleanAttribute.
            xml.SetAttribute("usernameisemail", _userNameIsEmail.ToString());
        }

        override public void SetProperties(XmlElement xml)
        {
            base.SetProperties(xml);
            // An absent membershipprovidername attribute yields an empty string from GetAttribute,
            // replacing any earlier name.
            _providerName = xml.GetAttribute("membershipprovidername");
            _userNameIsEmail = XMLNodeUtilities.GetBooleanAttribute(xml, "usernameisemail");
        }
        #endregion
    }
}
