using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration.Roles
{
	/// <summary>
	/// The Role class is a purely read-only representation of roles.  This class does not
	/// provide an ability to change a role's data either in memory or in the database.
	/// </summary>
	public class Role
    {

		/// <summary>
		/// Role type identifiers. They are plain string constants, so any comparison against them
		/// matches only the exact text, including case and the hyphen.
		/// </summary>
		public const string DistributionRole = "distribution-role";
        public const string SecurityRole = "security-role";

		/// <summary>
		/// Internal role name.
		/// </summary>
		string _name;

		/// <summary>
		/// The JabberID of the role made up of the roleNode@domain.
		/// </summary>
		JabberID _jid;
		
		/// <summary>
		/// Create a role from the specified prefix, role name and domain.
		/// </summary>
		/// <param name="prefixName">The prefix.</param>
		/// <param name="roleName">The role name.</param>
		/// <param name="domainName">The domain.</param>
		public static readonly Role BuiltInAdminRole = new Role(null, "Administrators", null);

		public Role(System.Data.DataRow row) : this(null, System.Convert.ToString(row[CommonDataColumns.MetaFieldRoleName]), null)
		{
		}

		public Role(string prefixName, string roleName, string domainName)
		{
			_name = roleName;
			if (domainName != null)
				_jid = new JabberID(roleName, prefixName == null ? domainName : prefixName + "." + domainName, string.Empty);
		}

		/// <summary>
		/// Role name.
		/// </summary>
		public string Name 
		{ 
			get 
			{ 
				return _name; 
			} 
		}

		/// <summary>
		/// JabberID of the role made up of the roleNode@domain.
		/// </summary>
		public JabberID JID 
		{ 
			get 
			{ 
				return _jid;  
			} 
		}
		
		/// <summary>
		/// Returns the description of this object.
		/// </summary>
		/// <returns>A string value representatiion of this object.</returns>
		public override string ToString()
		{
			return _name;
		}

	}
}
