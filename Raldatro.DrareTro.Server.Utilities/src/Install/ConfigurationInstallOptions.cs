using System;
using System.Text;
using System.Diagnostics;
using System.Xml;
using Microsoft.Win32;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.Utilities.Install.Configuration;
using Raldatro.DrareTro.Server.Utilities.Install.Database;
using Raldatro.DrareTro.Server.ServerCore.Security;

namespace Raldatro.DrareTro.Server.Utilities.Install
{
	/// <summary>
	/// Run-time options to be passed to the database upgrade code.
	/// </summary>
	[Serializable()]
	public class ConfigurationInstallOptions
	{
		/// <summary>
		/// The ActiveDirectory Domain this machine belongs to. Read from the registry.
		/// </summary>
		public static string GetActiveDirectoryDomain()
		{
			//Reference KB 253471
			try
			{
				// The key is opened read-only. Any failure in this block, including a failed read,
				// falls through to the NTLM domain.
				RegistryKey localKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters", false);

				try
				{
					// A missing key or an empty "Domain" value both mean no usable AD domain, so
					// the NTLM domain is returned instead.
					if (localKey == null)
					{
						// AD Key is not available - so try the NTLM Domain value instead.
						return GetNTLMDomain();
					}
					else
					{
						// A missing value defaults to an empty string, so the check below covers
						// both an absent and a blank domain.
						string ADDomain = Convert.ToString(localKey.GetValue("Domain", string.Empty));
						if (ADDomain.Equals(string.Empty))
						{
							// Did not get a properly set AD Key - so try the NTLM Domain value instead.
							return GetNTLMDomain();
						}
						else
						{
							return ADDomain;
						}
					}

				}
				finally
				{
					localKey.Close();
				}
			}
			catch
			{
				// Encountered a exception - not an AD machine - so try the NTLM Domain value instead.
				return GetNTLMDomain();
			}
		}

		/// <summary>
		/// The NTLM Domain the current user and machine are on. This can return '.'
		/// </summary>
		public static string GetNTLMDomain()
		{
			// The comparison ignores case. A logon domain equal to the machine name means a local
			// account, which is reported as ".".
			if( Environment.UserDomainName.ToLower().Equals(Environment.MachineName.ToLower()) )
			{
				// Local machine
				return ".";
			}
			else
			{
				// Actual Domain
				return Environment.UserDomainName;
			}
		}

		/// <summary>
		/// These two fields start false. They are only set when the matching config element is
		/// read.
		/// </summary>
		private bool _openRegistrationRedirect, _s2sCertificateValidation;
		private UserManagerEnum _userManager = UserManagerEnum.DrareTro;
		/// <summary>
		/// The default is resolved from the registry when each instance is created.
		/// ReadConfiguration later overwrites it with the authdomain attribute for AD and NT, and
		/// clears it for the other user managers.
		/// </summary>
		private string _authDomain = GetActiveDirectoryDomain(),
			_adminUserName = string.Empty,
			_adminPassword = string.Empty,
			_adminRole = string.Empty; 

		private string _xmppDomain = "localhost";
		private bool _openRegistration = true,
			_openRegistrationChangePassword = true;
		private string _openRegistrationRedirectTarget = string.Empty;

		private bool _s2sEnabled = true;

		private System.ServiceProcess.ServiceAccount _serviceAccount = System.ServiceProcess.ServiceAccount.LocalSystem;
		private string _servicePassword = string.Empty;
		private string _serviceUserName = string.Format("{0}\\{1}",Environment.UserDomainName,Environment.UserName);

		private bool _autoConfigureTls = true;

		private TLSConfigCollection _tlsConfigs = new TLSConfigCollection();

		private LDAPConfigurationOptions _ldapOptions = new LDAPConfigurationOptions();

		/// <summary>
		/// Create a new <see cref="ConfigurationInstallOptions"/> instance using defaults.
		/// </summary>
		public ConfigurationInstallOptions(){}

		/// <summary>
		/// Create a new <see cref="ConfigurationInstallOptions"/> instance from an existing 
		/// config document.
		/// </summary>
		/// <param name="config"></param>
		public ConfigurationInstallOptions(XmlDocument config)
		{
			// Fields not found in the config keep the defaults from their initializers.
			ReadConfiguration(config);
		}

		/// <summary>
		/// Optionally auto-configure the required TLS security for the 
		/// default security module specified in the Security namespace.
		/// This will preserve any existing settings.
		/// </summary>
		public bool AutoConfigureTls
		{
			get{ return _autoConfigureTls; }
			set{ _autoConfigureTls = value; }
		}

		/// <summary>
		/// Additional LDAP configuration options.  
		/// </summary>
		public LDAPConfigurationOptions LDAPOptions
		{
			[DebuggerStepThrough()]
			get{ return _ldapOptions ;}
		}

		/// <summary>
		/// The STARTTLS configuration settings that exist on this server.
		/// </summary>
		public TLSConfigCollection TLSConfigs
		{
			[DebuggerStepThrough()]
			get{ return _tlsConfigs; }
		}

		private void ReadConfiguration( XmlDocument config )
		{
			// With no domain element, everything after this returns early. User manager, S2S, JEP
			// 77 and TLS then keep their defaults.
			XmlElement root = ConfigurationUpdateStep.GetConfigRoot(config);

			// Domain and user manager info
			XmlElement domain = (XmlElement)root.SelectSingleNode( "domain" );
			if( domain == null )
			{
				return;
			}
			// GetAttribute returns an empty string when the attribute is absent, so a nameless
			// domain gives an empty XMPP domain rather than "localhost".
			this._xmppDomain = domain.GetAttribute("name");

			XmlElement userMgr = (XmlElement)domain.SelectSingleNode( "UserManager" );
			if( userMgr != null )
			{
				string typeName = userMgr.GetAttribute("configurationtypename");
				// Type names are compared ignoring case. Any name matching none of the known
				// configs maps to Other.
				if( typeName.ToLower() == typeof( DrareTroUserManagerConfig ).FullName.ToLower() )
				{
					this._userManager = UserManagerEnum.DrareTro;
					this._authDomain = string.Empty;
				}
                else if (typeName.ToLower() == typeof(LDAPUserManagerConfig).FullName.ToLower())
                {
	                this._userManager = UserManagerEnum.LDAP;
                    this._authDomain = string.Empty;
                    // Only the LDAP branch reads the sub-elements. The LDAP constructor expects
                    // connection, groups and users children to be present.
                    this._ldapOptions = new LDAPConfigurationOptions(userMgr);
                }
				else if( typeName.ToLower() == typeof( ActiveDirectoryUserManagerConfig ).FullName.ToLower() )
				{
					this._userManager = UserManagerEnum.ActiveDirectory;
					this._authDomain = userMgr.GetAttribute("authdomain");
				}
				else if( typeName.ToLower() == typeof( NTUserManagerConfig ).FullName.ToLower() )
				{
					this._userManager = UserManagerEnum.NT;
					this._authDomain = userMgr.GetAttribute("authdomain");					
				}
				else
				{
					this._userManager = UserManagerEnum.Other;
					this._authDomain = string.Empty;
				}
			}

			// S2S Info			
			XmlElement s2s = (XmlElement)root.SelectSingleNode("gateway[@prefix='s2s']");
			// certificatevalidation is only read when the s2s gateway exists. Otherwise both S2S
			// fields keep their defaults.
			XmlElement certvalidation;
			if( s2s != null )
			{
				this._s2sEnabled = XMLNodeUtilities.GetBooleanAttribute(s2s, "enabled");

				certvalidation = s2s["certificatevalidation"];
				if(null != certvalidation)
				{
					this._s2sCertificateValidation = XMLNodeUtilities.GetBooleanAttribute(certvalidation, "enabled");
				}//if
				else
				{
					// An s2s gateway without a certificatevalidation child turns validation off
					// explicitly.
					this._s2sCertificateValidation = false;
				}//else
			}//if

			// JEP 77 Info
			XmlElement jep = (XmlElement)root.SelectSingleNode("gateway/jabbergateway/jep77");
			// With no jep77 element, open registration and password change stay enabled and
			// redirect stays off.
			if( jep != null )
			{
				this._openRegistration = XMLNodeUtilities.GetBooleanAttribute(jep, "enabled");
				this._openRegistrationChangePassword = XMLNodeUtilities.GetBooleanAttribute(jep, "enablepasswordchange");
				this._openRegistrationRedirect = XMLNodeUtilities.GetBooleanAttribute(jep, "redirectonregister");
				this._openRegistrationRedirectTarget = jep.GetAttribute("redirectonregistertarget");
			}

			// TLS Info
			XmlNodeList tlslist = root.SelectNodes("StartTLS");
			// Entries are added to whatever TLS configs the collection already holds.
			foreach( XmlElement tls in tlslist ) 
			{
				_tlsConfigs.Add( new TLSConfig(tls) );
			}
		}

		/// <summary>
		/// Whether or not S2S is enabled.
		/// </summary>
		public bool S2SEnabled
		{
			get{ return this._s2sEnabled; }
			set{ this._s2sEnabled = value; }
		}

		/// <summary>
		/// Whether or not S2S is using certificate validation.
		/// </summary>
		public bool S2SCertificateValidation
		{
			get{return this._s2sCertificateValidation;}
			set{this._s2sCertificateValidation = value;}
		}

		/// <summary>
		/// Whether or not JEP77 (open registration) is enabled.
		/// </summary>
		public bool OpenRegistration
		{
			get{ return this._openRegistration; }
			set{ this._openRegistration = value; }
		}

		/// <summary>
		/// Whether or not JEP77 password changing is enabled.
		/// </summary>
		public bool OpenRegistrationChangePassword
		{
			get{ return this._openRegistrationChangePassword; }
			set{ this._openRegistrationChangePassword = value; }
		}

		/// <summary>
		/// Whether or not JEP77 (open registration) redirects on register.
		/// </summary>
		public bool OpenRegistrationRedirect
		{
			get{ return this._openRegistrationRedirect; }
			set{ this._openRegistrationRedirect = value; }
		}

		/// <summary>
		/// The redirect target used by JEP77 (open registration) on register.
		/// </summary>
		public string OpenRegistrationRedirectTarget
		{
			get{ return this._openRegistrationRedirectTarget; }
			set{ this._openRegistrationRedirectTarget = value; }
		}

		/// <summary>
		/// Name of the XMPP domain
		/// </summary>
		public string XMPPDomain
		{
			get
			{ 
				return this._xmppDomain; 
			}
			set
			{ 
				this._xmppDomain = value; 
			}
		}

		/// <summary>
		/// The user manager access method to use.
		/// </summary>
		public UserManagerEnum UserManager
		{
			get
			{
				return _userManager;
			}
			set
			{
				this._userManager = value;
			}
		}

		/// <summary>
		/// The AuthDomain to use when UserManager = Active Directory.
		/// </summary>
		public string AuthDomain
		{
			get
			{
				return _authDomain;
			}
			set
			{
				this._authDomain = value;
			}
		}

		/// <summary>
		/// The user name to construct when UserManager = DrareTro User Rights 
		/// </summary>
		public string AdminUserName
		{
			get{ return _adminUserName; }
			set{ _adminUserName = value; }
		}

		/// <summary>
		/// The password to construct when UserManager = DrareTro User Rights 
		/// </summary>
		public string AdminPassword
		{
			get{ return _adminPassword; }
			set{ _adminPassword = value; }
		}

		/// <summary>
		/// The role to construct when UserManager = DrareTro User Rights 
		/// </summary>
		public string AdminRole
		{
			get{ return _adminRole; }
			set{ _adminRole = value; }
		}
	}

    /// <summary>
	/// Additional LDAP configuration options.  Follows the 
	/// <see cref="ConfigurationInstallOptions"/> pattern of only loading/saving
	/// subsets of the full configuration information. 
	/// </summary>
	[Serializable]
	public class LDAPConfigurationOptions
	{
        /// <summary>
        /// Starts false, so explicit values are expected unless a caller opts into the defaults.
        /// </summary>
        private bool _useDefaults = false;

        /// <summary>
        /// If true the server will use defaults for ActiveDirectory or eDirectory or
        /// Combined modes.  If false specific values should be provided.
        /// </summary>
        public bool UseDefaults
        {
        	get { return _useDefaults; }
        	set { _useDefaults = value; }
        }
        
		/// <summary>
		/// LDAP connection host name.
		/// </summary>
		public string Host = string.Empty;

		/// <summary>
		/// Optional LDAP failover host name.
		/// </summary>
		public string FailoverHost = string.Empty;

		/// <summary>
		/// LDAP connection host port.  Typically 389 or 636 for use with SSL.
		/// </summary>
		public int Port = 389;

        /// <summary>
        /// If true connect to the LDAP directory using SSL.
        /// </summary>
        public bool SSL = false;

        /// <summary>
        /// If ture anonymous binding is allowed.
        /// </summary>
        public bool Anonymous = false;

        /// <summary>
        /// LDAP Bind User DN.  This user will be used for bind & user lookup requests.
        /// </summary>
        public string BindUserDN = string.Empty;

        /// <summary>
        /// LDAP Bind User password.  This is used with the Bind User DN for bind and user 
        /// lookup requests.
        /// </summary>
        public string BindUserPassword = string.Empty;

        /// <summary>
        /// LDAP Root DN.
        /// </summary>
        public string RootDN = string.Empty;

        private string _groupFilter;
        private string _groupNameAttribute;
        private string _groupMemberAttribute;
        private string _userFirstNameAttribute;
        private string _userLastNameAttribute;
        private string _userDisplayMask;
        private string _userFilter;
        private string _userNameAttribute;
        private string _userEmailAttribute;
        private string _userTelephoneAttribute;

		/// <summary>
		/// The parameterless constructor sets this to ActiveDirectory through SetDefaults. The XML
		/// constructor sets it to Custom.
		/// </summary>
		private LDAPConfigurationType _configurationType;

		/// <summary>
		/// Create a new <see cref="LDAPConfigurationOptions"/> instance using defaults
		/// for ActiveDirectory mode.
		/// </summary>
		public LDAPConfigurationOptions(){ SetDefaults(LDAPConfigurationType.ActiveDirectory); }

		/// <summary>
		/// Create a new <see cref="LDAPConfigurationOptions"/> instance from an existing 
		/// config.
		/// </summary>
		/// <param name="config"></param>
		public LDAPConfigurationOptions(XmlElement config)
		{
			// Connection
			XmlElement conn = config["connection"];
			this.Host = conn.GetAttribute( "host" );
			this.FailoverHost = conn.GetAttribute( "failoverhost" );
			// int.Parse and bool.Parse throw on a missing or malformed port, usessl or anonymous
			// attribute. An empty attribute counts as missing.
			this.Port = int.Parse(conn.GetAttribute( "port" ));
			this.SSL = bool.Parse(conn.GetAttribute( "usessl" ));
			this.Anonymous = bool.Parse(conn.GetAttribute( "anonymous" ));
			this.BindUserDN = conn.GetAttribute( "binduserdn" );
			this.BindUserPassword = conn.GetAttribute( "binduserpassword" );
			this.RootDN = conn.GetAttribute( "rootdn" );

			// Groups
			XmlElement groups = config["groups"];
			this._groupFilter = groups.GetAttribute( "groupfilter" );
			this._groupNameAttribute = groups.GetAttribute( "nameattribute" );
			this._groupMemberAttribute = groups.GetAttribute( "memberattribute" );

			// Users
			XmlElement users = config["users"];
			this._userFirstNameAttribute = users.GetAttribute( "firstnameattribute" );
			this._userLastNameAttribute = users.GetAttribute( "lastnameattribute" );
			this._userDisplayMask = users.GetAttribute( "displaymask" );
			this._userFilter = users.GetAttribute( "userfilter" );
			this._userNameAttribute = users.GetAttribute( "usernameattribute" );
			this._userEmailAttribute = users.GetAttribute( "emailattribute" );
			this._userTelephoneAttribute = users.GetAttribute( "telephoneattribute" );

			// Values loaded from a file are treated as Custom, even if they match a preset.
			this._configurationType = LDAPConfigurationType.Custom;
		}

		/// <summary>
		/// A simple text description of the additional configuration for 
		/// debugging.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringBuilder retval = new StringBuilder();
			retval.AppendFormat( "Connection Configuration{0}", Environment.NewLine );
			retval.AppendFormat( "------------------------{0}", Environment.NewLine );
			retval.AppendFormat( "Host:                  {0}{1}", this.Host, Environment.NewLine );
			retval.AppendFormat( "Failover Host:         {0}{1}", this.FailoverHost, Environment.NewLine );
			retval.AppendFormat( "Port:                  {0}{1}", this.Port, Environment.NewLine );
			retval.AppendFormat( "Use SSL:               {0}{1}", this.SSL, Environment.NewLine );
			retval.AppendFormat( "Anonymous:             {0}{1}", this.Anonymous, Environment.NewLine );
			retval.AppendFormat( "Bind User DN:          {0}{1}", this.BindUserDN, Environment.NewLine );
			// The password is always masked, so this text can be logged.
			retval.AppendFormat( "Bind User PW:          {0}{1}", "*****", Environment.NewLine );
			retval.AppendFormat( "Root DN:               {0}{1}{1}", this.RootDN, Environment.NewLine );
			retval.AppendFormat( "Group Configuration{0}", Environment.NewLine );
			retval.AppendFormat( "-------------------{0}", Environment.NewLine );
			retval.AppendFormat( "Filter:                {0}{1}", this._groupFilter, Environment.NewLine );
			retval.AppendFormat( "Name Attribute:        {0}{1}", this._groupNameAttribute, Environment.NewLine );
			retval.AppendFormat( "Member Attribute:      {0}{1}{1}", this._groupMemberAttribute, Environment.NewLine );
			retval.AppendFormat( "User Configuration{0}", Environment.NewLine );
			retval.AppendFormat( "------------------{0}", Environment.NewLine );
			retval.AppendFormat( "First Name Attribute:  {0}{1}", this._userFirstNameAttribute, Environment.NewLine );
			retval.AppendFormat( "Last Name Attribute:   {0}{1}", this._userLastNameAttribute, Environment.NewLine );
			retval.AppendFormat( "Display Mask:          {0}{1}", this._userDisplayMask, Environment.NewLine );
			retval.AppendFormat( "Filter:                {0}{1}", this._userFilter, Environment.NewLine );
			retval.AppendFormat( "Username Attribute:    {0}{1}", this._userNameAttribute, Environment.NewLine );
			retval.AppendFormat( "Email Attribute:       {0}{1}", this._userEmailAttribute, Environment.NewLine );
			retval.AppendFormat( "Telephone Attribute:   {0}{1}", this._userTelephoneAttribute, Environment.NewLine );
			return retval.ToString();
		}

		/// <summary>
		/// Applies the LDAP options to the provided <see cref="LDAPUserManagerConfig"/>
		/// configuration options.
		/// </summary>
		/// <param name="config"></param>
		public void ApplyToUserManagerConfig(LDAPUserManagerConfig config)
		{
			config.Host = this.Host;
			config.FailoverHost = this.FailoverHost;
			config.Port = this.Port;
			config.UseSSL = this.SSL;
			config.AnonymousBind = this.Anonymous;
			config.BindUserDn = this.BindUserDN;
			config.BindUserPassword = this.BindUserPassword;
			config.RootDN = this.RootDN;
			// The group and user attributes are copied from the backing fields, whatever
			// ConfigurationType currently says.
			config.GroupFilter = this._groupFilter;
			config.GroupNameAttribute = this._groupNameAttribute;
			config.GroupMemberAttribute = this._groupMemberAttribute;
			config.UserFirstNameAttribute = this._userFirstNameAttribute;
			config.UserLastNameAttribute = this._userLastNameAttribute;
			config.UserDisplayMask = this._userDisplayMask;
			config.UserFilter = this._userFilter;
            config.UsernameAttribute = this._userNameAttribute;
			config.UserEmailAttribute = this._userEmailAttribute;
			config.UserTelephoneAttribute = this._userTelephoneAttribute;
		}

		/// <summary>
		/// This property contains the name or description text indicating the 
		/// current attribute sets.
		/// </summary>
		public LDAPConfigurationType ConfigurationType
		{
			get{ return this._configurationType; }
			set
			{
				// Reassigning the current type is a no-op. This keeps hand-edited attributes from
				// being overwritten by the defaults again.
				if( value.Equals(this._configurationType) )
				{
					// Same as before.
					return;
				}
				// SetDefaults overwrites all ten attribute fields and records the new type.
				this.SetDefaults(value);	
			}
		}

		/// <summary>
		/// The LDAP search filter to use when searching for groups.  The appropriate
		/// search filter will be automatically assigned if <see cref="SetDefaults"/>
		/// is called.  The configuration type will then have a value other than
		/// <see cref="LDAPConfigurationType.Custom"/>.  Changing this value manually
		/// will mark the configuration type to <see cref="LDAPConfigurationType.Custom"/>.
		/// </summary>
		public string GroupFilter
		{
			get{ return this._groupFilter; }
			set
			{
				// Calling Equals on the new value means a null assignment throws
				// NullReferenceException. Assigning the same text does not mark the configuration
				// Custom.
				if( value.Equals(this._groupFilter) )
				{
					return;
				}
				this._groupFilter = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// The attribute name that contains the Name value for the Group object.
		/// </summary>
		public string GroupNameAttribute
		{
			get{ return this._groupNameAttribute; }
			set
			{
				if( value.Equals(this._groupNameAttribute) )
				{
					return;
				}
				this._groupNameAttribute = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// The attribute name that contains the Member address value for the Group 
		/// object.
		/// </summary>
		public string GroupMemberAttribute
		{
			get{ return this._groupMemberAttribute; }
			set
			{
				if( value.Equals(this._groupMemberAttribute) )
				{
					return;
				}
				this._groupMemberAttribute = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// The attribute name that contains the First Name value for the User object.
		/// </summary>
		public string UserFirstNameAttribute
		{
			get{ return this._userFirstNameAttribute; }
			set
			{
				if( value.Equals(this._userFirstNameAttribute) )
				{
					return;
				}
				this._userFirstNameAttribute = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// The attribute name that contains the Last Name value for the User object.
		/// </summary>
		public string UserLastNameAttribute
		{
			get{ return this._userLastNameAttribute; }
			set
			{
				if( value.Equals(this._userLastNameAttribute) )
				{
					return;
				}
				this._userLastNameAttribute = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// The string mask that is used to display the user's full name.  The used to 
		/// combine the values of <see cref="UserFirstNameAttribute"/> and <see 
		/// cref="UserLastNameAttribute"/> into a single display value available to the
		/// Draretro clients through <see cref="IUser.FullName"/>.
		/// </summary>
		public string UserDisplayMask
		{
			get{ return this._userDisplayMask; }
			set
			{
				if( value.Equals(this._userDisplayMask) )
				{
					return;
				}
				this._userDisplayMask = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// The LDAP search filter to use when searching for user objects.  The 
		/// appropriate search filter will be automatically assigned if <see 
		/// cref="SetDefaults"/> is called.  The configuration type will then have a 
		/// value other than <see cref="LDAPConfigurationType.Custom"/>.  Changing this 
		/// value manually will mark the configuration type to <see 
		/// cref="LDAPConfigurationType.Custom"/>.
		/// </summary>
		public string UserFilter
		{
			get{ return this._userFilter; }
			set
			{
				if( value.Equals(this._userFilter) )
				{
					return;
				}
				this._userFilter = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// The attribute name that contains the Username value for the User object.
		/// </summary>
		public string UserNameAttribute
		{
			get{ return this._userNameAttribute; }
			set
			{
				if( value.Equals(this._userNameAttribute) )
				{
					return;
				}
				this._userNameAttribute = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// The attribute name that contains the Email value for the User object.
		/// </summary>
		public string UserEmailAttribute
		{
			get{ return this._userEmailAttribute; }
			set
			{
				if( value.Equals(this._userEmailAttribute) )
				{
					return;
				}
				this._userEmailAttribute = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// The attribute name that contains the Telephone value for the User object.
		/// </summary>
		public string UserTelephoneAttribute
		{
			get{ return this._userTelephoneAttribute; }
			set
			{
				if( value.Equals(this._userTelephoneAttribute) )
				{
					return;
				}
				this._userTelephoneAttribute = value;
				this._configurationType = LDAPConfigurationType.Custom;
			}
		}

		/// <summary>
		/// Prepares this configuration class with the default attribute names for the 
		/// selected LDAP directory architecture.  
		/// </summary>
		/// <param name="configType">
		/// The LDAP architecture to prepare for.
		/// </param>
		public void SetDefaults(LDAPConfigurationType configType)
		{
			switch(configType)
			{
				case(LDAPConfigurationType.ActiveDirectory):
					this._groupFilter = "(objectClass=group)";
					this._groupNameAttribute = "sAMAccountName";
					this._groupMemberAttribute = "member";
					this._userFirstNameAttribute = "givenName";
					this._userLastNameAttribute = "sn";
					this._userDisplayMask = "{0} {1}";
					this._userFilter = "(&(objectClass=user)(objectCategory=person))";
					this._userNameAttribute = "sAMAccountName";
					this._userEmailAttribute = "mail";
					this._userTelephoneAttribute = "telephoneNumber";
					break;
				case(LDAPConfigurationType.eDirectory):
					this._groupFilter = "(objectClass=groupOfNames)";
					this._groupNameAttribute = "cn";
					this._groupMemberAttribute = "member";
					this._userFirstNameAttribute = "givenName";
					this._userLastNameAttribute = "sn";
					this._userDisplayMask = "{0} {1}";
					this._userFilter = "(objectClass=Person)";
					this._userNameAttribute = "uid";
					this._userEmailAttribute = "mail";
					this._userTelephoneAttribute = "telephoneNumber";
					// Same as the ActiveDirectory defaults except for the group object class, the
					// group name (cn) and the user object, which is looked up by uid.
					break;
				case(LDAPConfigurationType.SunONE):
					this._groupFilter = "(objectClass=groupOfUniqueNames)";
					this._groupNameAttribute = "cn";
					this._groupMemberAttribute = "uniqueMember";
					this._userFirstNameAttribute = "givenName";
					this._userLastNameAttribute = "sn";
					this._userDisplayMask = "{0} {1}";
					this._userFilter = "(objectClass=person)";
					this._userNameAttribute = "uid";
					this._userEmailAttribute = "mail";
					this._userTelephoneAttribute = "telephoneNumber";
					// SunONE differs from eDirectory in using groupOfUniqueNames with uniqueMember
					// for groups, and lowercase person for users.
					break;
				// Fall through to default
				case(LDAPConfigurationType.Custom):
				// Combined, Custom and any unlisted value all receive these generic defaults. The
				// passed type is still recorded as given below.
				default:
					this._groupFilter = "(objectClass=groupOfNames)";
					this._groupNameAttribute = "cn";
					this._groupMemberAttribute = "member";
					this._userFirstNameAttribute = "givenName";
					this._userLastNameAttribute = "sn";
					this._userDisplayMask = "{0} {1}";
					this._userFilter = "(objectClass=person)";
					this._userNameAttribute = "uid";
					this._userEmailAttribute = "mail";
					this._userTelephoneAttribute = "telephoneNumber";
					break;
			}
			// Set last, so even Custom stays Custom after its attributes are reset to the generic
			// defaults.
			this._configurationType = configType;
		}

	}
}
