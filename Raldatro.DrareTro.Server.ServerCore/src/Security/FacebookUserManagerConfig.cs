/*
 * Supplies a fixed user-manager configuration. It names its own assembly and type as the defaults,
 * adds two SASL mechanisms, turns off both non-SASL logins, turns on auto-registration, and builds
 * a FacebookUserManager when the base class asks for one.
 */
namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    public class FacebookUserManagerConfig : UserManagerConfig
    {
        private const string ASSEMBLY_NAME = "Raldatro.DrareTro.Server.ServerCore.dll";
        
        public FacebookUserManagerConfig()
            : base(ASSEMBLY_NAME,  typeof(FacebookUserManagerConfig).FullName)
        {
            this.SupportedSASLMechanisms.Add("X-FACEBOOK-SESSION");
            this.SupportedSASLMechanisms.Add("DIGEST-MD5");

            this.SupportsNonSASLDigestAuth = false;
            this.SupportsNonSASLPlainAuth = false;

            this.AutoRegister = true;
        }

        /// <summary>
        /// Called by UserManagerInstance only while no manager is cached, so later reads reuse the
        /// first result.
        /// </summary>
        protected override UserManager CreateConcreateUserManagerInstance()
        {
            return new FacebookUserManager(this);
        }

        #region UserManagerConfig Members

        /// <summary>
        /// Role enumeration is reported as supported, while role and user management are not.
        /// </summary>
        public override bool SupportsRoleManagement
        {
            get { return false; }
        }

        public override bool SupportsRoleEnumeration
        {
            get { return true; }
        }

        public override bool SupportsUserManagement
        {
            get { return false; }
        }

        #endregion
    }
}
