/*
 * Holds the LDAP connection, group and user-attribute settings for an LDAPUserManager and
 * round-trips them through "connection", "groups" and "users" child elements, after the base
 * config has read or written its own part. The constructor fixes the advertised SASL and non-SASL
 * auth options, and CreateConcreateUserManagerInstance hands this object to a new LDAPUserManager.
 * The two Build methods package the same connection settings and differ only in the host. The DN
 * helpers add or strip the root DN on group member DNs when appendrootdn is set.
 */
#pragma warning disable 1591 // disable warnings on XML comments

using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.DirectoryServices;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	/// <summary>
	/// Concrete configuration for a <see cref="LDAPUserManager"/>.
	/// </summary>
	public class LDAPUserManagerConfig : UserManagerConfig
	{
		/// <summary>
		/// Passed, together with this class's full type name, to the base constructor.
		/// </summary>
		private const string ASSEMBLY_NAME = "Raldatro.DrareTro.Server.ServerCore.dll";		
		int _port;
		bool _useSSL;
		bool _groupAppendRootDN;
		string _host = string.Empty;
		string _failoverHost = string.Empty;
		string _rootDN = string.Empty;
		/// <summary>
		/// Defaults to true, but SetProperties overwrites it from the "anonymous" attribute on
		/// every load.
		/// </summary>
		bool _anonymousBind = true;
		string _bindUserDn = string.Empty;
		string _bindUserPassword = string.Empty;
		string _groupNameAttribute = string.Empty;
		string _groupMemberAttribute = string.Empty;
		string _groupFilter = string.Empty;
		/// <summary>
		/// Defaults to true, and SetProperties reads "recurse" on every load.
		/// </summary>
		bool _groupRecurse = true;
		string _usernameAttribute = string.Empty;
		string _userFirstNameAttribute = string.Empty;
		string _userLastNameAttribute = string.Empty;
		string _userDisplayMask = string.Empty;
		string _userFilter = string.Empty;
		string _userEmailAttribute = string.Empty;
		string _userTelephoneAttribute = string.Empty;
		/// <summary>
		/// Unlike the other booleans, SetProperties changes this only when the connection element
		/// has a "pooling" attribute, so older XML without it keeps true.
		/// </summary>
		bool _connectionPooling = true;
		/// <summary>
		/// Filled and written through the "groups" element, alongside the group attributes.
		/// </summary>
		DynamicGroupCollection _dynamicGroups = new DynamicGroupCollection();
		/// <summary>
		/// Receives the whole config element in GetProperties and SetProperties, not one of the
		/// child elements.
		/// </summary>
		LDAPUserDirectoryConfig _directoryConfig = new LDAPUserDirectoryConfig();

		public LDAPUserManagerConfig() : base(ASSEMBLY_NAME, typeof(LDAPUserManagerConfig).FullName)
		{
			 // Specify the wacky SASL Mechanisms we support.
			SupportedSASLMechanisms.Add("PLAIN");		
			SupportedSASLMechanisms.Add("SPNEGO");
			SupportedSASLMechanisms.Add("NTLM");

			// If no one tells us, additionally claim to support the old, non-sasl style auth, but without SSL/TLS
			SupportsNonSASLDigestAuth = false;
			// Digest is turned off and plain non-SASL auth is turned on.
			SupportsNonSASLPlainAuth = true;			
			AutoRegister = true;
			
		}

		protected override UserManager CreateConcreateUserManagerInstance()
		{
			return new LDAPUserManager(this);
		}

    /// <summary>
    /// Reads the current property values at call time, so options built before SetProperties will
    /// not reflect the loaded XML.
    /// </summary>
    public DirectoryConnectionOptions BuildPrimaryConnectionOptions()
    {
      return new DirectoryConnectionOptions(RootDN,
                                                                Host,
                                                                Port,
                                                                UseSSL,
                                                                AnonymousBind,
                                                                BindUserDn,
                                                                BindUserPassword);
    }

    /// <summary>
    /// Passes FailoverHost as it is, even when it is empty, unlike FailoverConnectionEndpoint,
    /// which falls back to the primary host. Port, SSL and bind settings are shared with the
    /// primary.
    /// </summary>
    public DirectoryConnectionOptions BuildFailoverConnectionOptions()
    {
      return new DirectoryConnectionOptions(RootDN,
                                                                FailoverHost,
                                                                Port,
                                                                UseSSL,
                                                                AnonymousBind,
                                                                BindUserDn,
                                                                BindUserPassword);
    }
    /// <summary>
    /// Has no null check; FailoverConnectionEndpoint treats null the same as empty.
    /// </summary>
    public string FailoverHost
    {
      get { return _failoverHost; }
      set { _failoverHost = value; }
    }
   

		public bool GroupRecurse
		{
			get { return _groupRecurse; }
			set { _groupRecurse = value; }
		}

    

		public LDAPUserDirectoryConfig UserDirectoryConfig
		{
			get { return _directoryConfig; }
		}

		public string ConnectionEndpoint
		{
			// Formats host and port, for example host "ldap1" with port 389 gives "ldap1:389"; a
			// port that was never set shows as 0.
			get { return string.Format("{0}:{1}", _host, _port); }
		}
        
		public string FailoverConnectionEndpoint
		{
      get 
      { 
        // With failover host null or "", host "ldap1" and port 636, this returns "ldap1:636", the
        // same as ConnectionEndpoint.
        if (_failoverHost == null || _failoverHost.Equals(string.Empty))
        {
          // use the primary host
          return string.Format("{0}:{1}", _host, _port);
        }
        return string.Format("{0}:{1}", _failoverHost, _port);
      }
		}

		public bool ConnectionPooling
		{
			get { return _connectionPooling; }
			set { _connectionPooling = value; }
		}

		/// <summary>
		/// Only a getter, so callers edit the shared collection in place; SetProperties refills
		/// this same instance.
		/// </summary>
		public DynamicGroupCollection DynamicGroups
		{
			get { return _dynamicGroups; }
		}

		public string GroupMemberAttribute
		{
			get { return _groupMemberAttribute; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_groupMemberAttribute = value;
			}
		}

		public bool GroupAppendRootDNToMembers
		{
			get { return _groupAppendRootDN; }
			set { _groupAppendRootDN = value; }
		}

		public string UserEmailAttribute
		{
			get { return _userEmailAttribute; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_userEmailAttribute = value;
			}
		}

		public string UserTelephoneAttribute
		{
			get { return _userTelephoneAttribute; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_userTelephoneAttribute = value;
			}
		}

		public string RootDN
		{
			get { return _rootDN; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_rootDN = value;
			}
		}

		public string UsernameAttribute
		{
			get { return _usernameAttribute; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_usernameAttribute = value;
			}
		}

		public string UserFirstNameAttribute
		{
			get { return _userFirstNameAttribute; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_userFirstNameAttribute = value;
			}
		}

		public string UserDisplayMask
		{
			get { return _userDisplayMask; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_userDisplayMask = value;
			}
		}

		public string UserLastNameAttribute
		{
			get { return _userLastNameAttribute; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_userLastNameAttribute = value;
			}
		}

		public string UserFilter
		{
			get { return _userFilter; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_userFilter = value;
			}
		}

		public string Host
		{
			get { return _host; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_host = value;
			}
		}

		public int Port
		{
			get { return _port; }
			set { _port = value; }
		}

		public bool UseSSL
		{
			get { return _useSSL; }
			set { _useSSL = value; }
		}

		public bool AnonymousBind
		{
			get { return _anonymousBind; }
			set { _anonymousBind = value; }
		}

		public string BindUserDn
		{
			get { return _bindUserDn; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_bindUserDn = value;
			}
		}

		public string BindUserPassword
		{
			get { return _bindUserPassword; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_bindUserPassword = value;
			}
		}

		public string GroupNameAttribute
		{
			get { return _groupNameAttribute; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_groupNameAttribute = value;
			}
		}

		public string GroupFilter
		{
			get { return _groupFilter; }
			set { _groupFilter = value; }
		}

		/// <summary>
		/// With appendrootdn set, "cn=u1,ou=people" and root "dc=corp,dc=local" give
		/// "cn=u1,ou=people,dc=corp,dc=local"; without it, the input comes back unchanged.
		/// </summary>
		public string GetGroupMemberFullDN(string memberDN)
		{
			if (_groupAppendRootDN)
			{
				return memberDN + "," + _rootDN;
			}
			return memberDN;
		}

		/// <summary>
		/// Inverse of GetGroupMemberFullDN: the text is cut at the first case-insensitive
		/// occurrence of "," plus the root DN, and the original casing of the kept part is
		/// preserved.
		/// </summary>
		public string GetGroupMemberRelativeDN(string fullMemberDN)
		{
			if (_groupAppendRootDN)
			{
				string root = "," + _rootDN;
				// Both sides are lowered so the comparison ignores case. For
				// "CN=u1,OU=people,DC=corp,DC=local" with root "dc=corp,dc=local" the match is at
				// index 15, which yields "CN=u1,OU=people".
				int indexOfRoot = fullMemberDN.ToLower().IndexOf(root.ToLower());
				// A match at index 0 or no match at all returns the input unchanged.
				if (indexOfRoot > 0)
				{
					return fullMemberDN.Substring(0, indexOfRoot);
				}
				return fullMemberDN;
			}
			return fullMemberDN;
		}

		public override void GetProperties(XmlElement xml)
		{
			base.GetProperties(xml);			

			// Booleans are written through ToString as "True" or "False", and the port as its
			// decimal text.
			XmlElement connectionEle = XMLNodeUtilities.GetCreateElement(xml, "connection", string.Empty, true);
			connectionEle.SetAttribute("host", _host);
			connectionEle.SetAttribute("failoverhost", _failoverHost);
			connectionEle.SetAttribute("port", _port.ToString());
			connectionEle.SetAttribute("usessl", _useSSL.ToString());
			connectionEle.SetAttribute("anonymous", _anonymousBind.ToString());
			connectionEle.SetAttribute("binduserdn", _bindUserDn);
			connectionEle.SetAttribute("binduserpassword", _bindUserPassword);
			connectionEle.SetAttribute("rootdn", _rootDN);
			connectionEle.SetAttribute("pooling", _connectionPooling.ToString());

			XmlElement groupEle = XMLNodeUtilities.GetCreateElement(xml, "groups", string.Empty, true);
			groupEle.SetAttribute("groupfilter", _groupFilter);
			groupEle.SetAttribute("memberattribute", _groupMemberAttribute);
			groupEle.SetAttribute("nameattribute", _groupNameAttribute);
			groupEle.SetAttribute("recurse", _groupRecurse.ToString());
			groupEle.SetAttribute("appendrootdn", _groupAppendRootDN.ToString());

			// The group entries become "group" children of the same "groups" element, which is
			// where SetProperties looks for them.
			_dynamicGroups.GetProperties(groupEle);

			XmlElement userEle = XMLNodeUtilities.GetCreateElement(xml, "users", string.Empty, true);
			userEle.SetAttribute("firstnameattribute", _userFirstNameAttribute);
			userEle.SetAttribute("lastnameattribute", _userLastNameAttribute);
			userEle.SetAttribute("displaymask", _userDisplayMask);
			userEle.SetAttribute("userfilter", _userFilter);
			userEle.SetAttribute("usernameattribute", _usernameAttribute);
			userEle.SetAttribute("emailattribute", _userEmailAttribute);
			userEle.SetAttribute("telephoneattribute", _userTelephoneAttribute);

			_directoryConfig.GetProperties(xml);
		}

		/// <summary>
		/// Assigns fields directly, skipping the null checks in the setters.
		/// XmlElement.GetAttribute returns an empty string for a missing attribute, so absent
		/// string settings load as "".
		/// </summary>
		public override void SetProperties(XmlElement xml)
		{
			base.SetProperties(xml);
			XmlElement connectionEle = XMLNodeUtilities.GetCreateElement(xml, "connection", string.Empty, false);
			_host = connectionEle.GetAttribute("host");
      _failoverHost = connectionEle.GetAttribute("failoverhost");
			_port = XMLNodeUtilities.GetIntegerAttribute(connectionEle, "port");
			_useSSL = XMLNodeUtilities.GetBooleanAttribute(connectionEle, "usessl");
			_anonymousBind = XMLNodeUtilities.GetBooleanAttribute(connectionEle, "anonymous");
			_bindUserDn = connectionEle.GetAttribute("binduserdn");
			_bindUserPassword = connectionEle.GetAttribute("binduserpassword");
			_rootDN = connectionEle.GetAttribute("rootdn");
			// Without this check, a missing attribute would overwrite the pooling default.
			if (connectionEle.HasAttribute("pooling"))
			{
				_connectionPooling = XMLNodeUtilities.GetBooleanAttribute(connectionEle, "pooling");
			}

			XmlElement groupEle = XMLNodeUtilities.GetCreateElement(xml, "groups", string.Empty, false);			
			_groupFilter = groupEle.GetAttribute("groupfilter");
			_groupMemberAttribute = groupEle.GetAttribute("memberattribute");
			_groupNameAttribute = groupEle.GetAttribute("nameattribute");
			_groupRecurse = XMLNodeUtilities.GetBooleanAttribute(groupEle, "recurse");
			// The dynamic groups are read next from the same "groups" element, replacing the
			// current entries.
			_groupAppendRootDN = XMLNodeUtilities.GetBooleanAttribute(groupEle, "appendrootdn");

			// Get a collection of dynamic group mappings
			_dynamicGroups.SetProperties(groupEle);

			// Read user specific settings
			XmlElement userEle = XMLNodeUtilities.GetCreateElement(xml, "users", string.Empty, false);
			_userFirstNameAttribute = userEle.GetAttribute("firstnameattribute");
			_userLastNameAttribute = userEle.GetAttribute("lastnameattribute");
			_userDisplayMask = userEle.GetAttribute("displaymask");
			_userFilter = userEle.GetAttribute("userfilter");
			_usernameAttribute = userEle.GetAttribute("usernameattribute");
			_userEmailAttribute = userEle.GetAttribute("emailattribute");
			_userTelephoneAttribute = userEle.GetAttribute("telephoneattribute");

			// Runs last and gets the root element, matching the write order in GetProperties.
			_directoryConfig.SetProperties(xml);
		}

		/// <summary>
		/// The manager reports that roles can be enumerated, while role and user management are
		/// reported as unsupported.
		/// </summary>
		public override bool SupportsRoleEnumeration
		{
			get { return true;}
		}

		public override bool SupportsRoleManagement
		{
			get { return false; }
		}

		public override bool SupportsUserManagement
		{
			get { return false; }
		}
    
	}
    
}

#pragma warning restore 1591 // restore CS1591 for rest of document
