/*
 * Configures the built-in user manager. The constructor registers this assembly and type name with
 * the base config and declares PLAIN, DIGEST-MD5 and ANONYMOUS SASL mechanisms, plus non-SASL
 * digest and plain authentication. The factory method returns a DrareTroUserManager bound to this
 * config. Role management, role enumeration and user management are all reported as supported.
 */
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	public class DrareTroUserManagerConfig : UserManagerConfig
	{
		private const string ASSEMBLY_NAME = "Raldatro.DrareTro.Server.ServerCore.dll";

		public DrareTroUserManagerConfig()
			: base(ASSEMBLY_NAME, typeof(DrareTroUserManagerConfig).FullName)
		{
			SupportedSASLMechanisms.Add("PLAIN");
			SupportedSASLMechanisms.Add("DIGEST-MD5");
			SupportedSASLMechanisms.Add("ANONYMOUS");
			SupportsNonSASLDigestAuth = true;
			SupportsNonSASLPlainAuth = true;
		}

		#region UserManagerConfig Members

		/// <summary>
		/// Each call builds a new manager and hands it this configuration instance.
		/// </summary>
		protected override UserManager CreateConcreateUserManagerInstance()
		{
			return new DrareTroUserManager(this);
		}

		public override bool SupportsRoleManagement
		{
			get { return true; }
		}
		public override bool SupportsRoleEnumeration
		{
			get { return true; }
		}

		

		public override bool SupportsUserManagement
		{
			get { return true; }
		}

		

		#endregion
	}
}
