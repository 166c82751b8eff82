/*
 * Configures authentication for an NT user manager: the constructor allows PLAIN through SASL and
 * non-SASL plain login, turns off non-SASL digest login and turns on auto-registration. The
 * factory method builds an NTUserManager from this instance. AuthDomain is saved to and loaded
 * from the "authdomain" XML attribute.
 */
namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	using System.Xml;


	public class NTUserManagerConfig : UserManagerConfig
	{
		public NTUserManagerConfig() 
			: base (ASSEMBLY_NAME, typeof(NTUserManagerConfig).FullName)
		{
			SupportedSASLMechanisms.Add ("PLAIN");
			SupportsNonSASLDigestAuth = false;
			SupportsNonSASLPlainAuth = true;
			AutoRegister = true;
		}

		protected override UserManager CreateConcreateUserManagerInstance ()
		{
			return new NTUserManager (this);
		}

        public string AuthDomain
        {
            get { return _authDomain; }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Value");
                }
                this._authDomain = value;
            }
        }
	
        public override void GetProperties(System.Xml.XmlElement xml)
        {
            base.GetProperties(xml);
            xml.SetAttribute("authdomain", _authDomain);
        }

        public override void SetProperties(System.Xml.XmlElement xml)
        {
            base.SetProperties(xml);

            // XmlElement.GetAttribute returns an empty string when the attribute is absent, so
            // loading never makes _authDomain null, matching the setter's null check.
            _authDomain = xml.GetAttribute("authdomain");
        }

		/// <summary>
		/// Fixed roles, AD groups are not supported at this point
		/// </summary>
		public override bool SupportsRoleManagement
		{
			get { return false; }
		}

		/// <summary>
		/// Roles can be listed here, but SupportsRoleManagement reports that they cannot be
		/// changed.
		/// </summary>
		public override bool SupportsRoleEnumeration
		{
			get { return true; }
		}

		public override bool SupportsUserManagement
		{
			get { return false; }
		}

		#region Constants

		private const string	ASSEMBLY_NAME	= "Raldatro.DrareTro.Server.ServerCore.dll";

		#endregion

		#region Private Data

		private string _authDomain = string.Empty;

		#endregion

	}
}
