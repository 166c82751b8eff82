/*
 * Serves the server's user and role lookups from Active Directory. Passwords are checked by a
 * Windows logon, and directory groups stand in for roles. Group listings, user searches and
 * single-user finds run LDAP queries against a root DirectoryEntry taken from a small pool and
 * handed back afterwards. Single users, their group memberships and group member lists come from
 * the Obmezo.ActiveDirectory search helpers instead. OnStart must run before any pooled search,
 * because it creates the pool and sets the auth domain those helpers use. The create, save and
 * delete overrides throw NotImplementedException.
 */
using System;
using System.Data;
using System.Configuration;
using System.DirectoryServices;
using System.Security.Principal;

using Raldatro.Trace;
using Raldatro.Win32;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Server.ServerCore.Security.Caching;
using Raldatro.DrareTro.Server.ServerCore.Security.Principal;

using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;

using ObjectPool = Raldatro.DrareTro.Base.ObjectPoolBase;

using DataResult = Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult;
using DataResultHelper = Raldatro.DrareTro.Administration.Data.DataResultHelper;

using System.Collections.Generic;
using System.Collections;
using System.Text;

using RoleInformation = Raldatro.DrareTro.Server.ServerCore.Security.Caching.RoleInformation;
using RoleInformationDictionary = Raldatro.DrareTro.Server.ServerCore.Security.Caching.RoleInformationDictionary;
using UserInformation = Raldatro.DrareTro.Server.ServerCore.Security.Caching.UserInformation;
using UserInformationDictionary = Raldatro.DrareTro.Server.ServerCore.Security.Caching.UserInformationDictionary;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
  /// <summary>
  /// Adapts Active Directory to the UserManager base. The base calls the Load and Read overrides,
  /// and the public search and form methods build the admin user-search screens from directory
  /// queries.
  /// </summary>
  [Traceable(TraceLevel.Verbose)]
  public class ActiveDirectoryUserManager : UserManager
  {
    const string DEFAULT_FRIENDLY_NAME = "Active Directory User Manager";
    
    /// <summary>
    /// Active Directory groupType bit values. 0x2 marks a global group, 0x4 a domain-local group,
    /// 0x8 a universal group, and 0x80000000 marks a security-enabled group.
    /// </summary>
    const int GROUP_TYPE_ACCOUNT_GROUP = 0x00000002;
    const int GROUP_TYPE_UNIVERSAL_GROUP = 0x00000008;
    /// <summary>
    /// The unchecked cast keeps the bit pattern as a negative Int32, so 0x80000002 becomes
    /// -2147483646. That matches how AD stores groupType as a signed 32-bit value, and the decimal
    /// text in the LDAP filter must match it exactly.
    /// </summary>
    const int GROUP_TYPE_GLOBAL_SECURITY_GROUP = unchecked((int)0x80000002);
    const int GROUP_TYPE_UNIVERSAL_SECURITY_GROUP = unchecked((int)0x80000008);
    const int GROUP_TYPE_DOMAIN_LOCAL_SECURITY_GROUP = unchecked((int)0x80000004);

    const string GROUP_TYPE_PROPERTY = "groupType";

    /// <summary>
    /// Attribute lists passed to the Obmezo user searches. They are static but refilled by every
    /// constructor call, so the last instance built decides their contents for all instances.
    /// </summary>
    static List<string> _userProperties = null;
    /// <summary>
    /// Despite its name, this list requests memberOf rather than tokenGroups. The lookup that
    /// filters roles against MemberOf depends on that attribute being loaded.
    /// </summary>
    static List<string> _userPropertiesPlusTokenGroups = null;

    /// <summary>
    /// Pools bound root DirectoryEntry objects for one domain. Each checkout is refreshed, and
    /// rebound if needed, so callers get a live connection.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    class ADConnectionPool : ObjectPool
    {
      string _domainName = null;
      static Type _myType = typeof(ADConnectionPool);
      
      public ADConnectionPool(string domainName) : base()
      {
        _domainName = domainName;
        // The pool sizing and behaviour settings are passed straight to ObjectPoolBase.Initialize.
        Initialize(0, 1, false);
      }

      /// <summary>
      /// Called by the base pool when it needs a new object. The pool only ever creates bound root
      /// entries.
      /// </summary>
      protected override object GetObjectInstance()
      {
        return BindRootEntry();
      }

      public DirectoryEntry CheckOut()
      {
        DirectoryEntry domain = (DirectoryEntry)CheckOutObject();
        // A pooled entry may have gone stale while idle, so every checkout goes through
        // ValidateEntry before use.
        return ValidateEntry(domain);
      }

      public void CheckIn(DirectoryEntry entry)
      {
        CheckInObject(entry);
      }

      /// <summary>
      /// Refreshes the domain connection.  If there
      /// is an error, we try to rebind.
      /// </summary>
      /// <param name="entry"></param>
      /// <returns></returns>
      private DirectoryEntry ValidateEntry(DirectoryEntry entry)
      {
        try
        {
          // A null checkout is bound fresh. A non-null one is refreshed, which forces a server
          // round trip and surfaces a dead connection here rather than in the caller's search.
          if (entry == null)
          {
            entry = BindRootEntry();
          }
          else
          {
            entry.RefreshCache();
          }
        }
        catch (Exception ex)
        {
          if (WTrace.TraceEnabled)
          {
            WTrace.TraceWarning("LDAP Binding", _myType, "Error retrieving root entry information.  Attempting to rebind.  {0}", ex);
          }

          try
          {
            // The broken entry is disposed, with errors ignored, before rebinding so its handle is
            // not left open. The new entry replaces it in the return value.
            try
            {
              entry.Dispose();
            }
            catch { }

            entry = BindRootEntry();
          }
          catch (Exception ex2)
          {
            if (WTrace.TraceEnabled)
            {
              WTrace.TraceError("LDAP Binding", _myType, "Fatal error binding to root entry. {0}", ex2);
            }
            // This rethrows the rebind failure, not the first refresh error, so callers see why
            // the connection could not be restored.
            throw;
          }
        }

        return entry;
      }

      private DirectoryEntry BindRootEntry()
      {
        DirectoryEntry rootEntry = null;

        string root = "LDAP://" + _domainName;

        rootEntry = new DirectoryEntry(root);
        string path = rootEntry.Path;
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceVerbose("LDAP Binding", _myType, "Root entry bound at {0}", path);
        }
        // The DirectoryEntry constructor does not contact the server. RefreshCache forces the bind
        // now, so a bad domain or credentials fail while the pool is creating the object.
        rootEntry.RefreshCache();

        return rootEntry;
      }
    }

    /// <summary>
    /// Stays null until InitializeConnectionPool runs from OnStart. Every pooled search
    /// dereferences it.
    /// </summary>
    private ADConnectionPool _connectionPool;

    protected ActiveDirectoryUserManagerConfig Configuration
    {
      // Uses an 'as' cast, so the result is null if the base was given some other config type.
      get { return base.Configuration as ActiveDirectoryUserManagerConfig; }
    }

    public ActiveDirectoryUserManager(ActiveDirectoryUserManagerConfig config)
      : base(DEFAULT_FRIENDLY_NAME, config)
    {
      _userProperties = new List<string>();
      _userProperties.Add("mobile");
      _userProperties.Add("sAMAccountName");
      _userProperties.Add("mail");
      _userProperties.Add("displayName");

      _userPropertiesPlusTokenGroups = new List<string>();
      _userPropertiesPlusTokenGroups.Add("mobile");
      _userPropertiesPlusTokenGroups.Add("mail");
      _userPropertiesPlusTokenGroups.Add("displayName");
      _userPropertiesPlusTokenGroups.Add("memberOf");
      _userPropertiesPlusTokenGroups.Add("sAMAccountName");
    }

    #region CRUD Methods

    protected override void CreateUserRole(string userKey,
                                           string roleKey,
                                           string domain)
    {
      throw new NotImplementedException();
    }

    protected override void DeleteUserRole(string userKey,
                                           string roleKey,
                                           string domain)
    {
      throw new NotImplementedException();
    }

    protected override void SaveUserRole(string userKey,
                                         string roleKey)
    {
      throw new NotImplementedException();
    }

    protected override void DeleteRole(string roleKey, 
                                       string domain)
    {
      throw new NotImplementedException();
    }

    protected override void CreateRole(Role role)
    {
      throw new NotImplementedException();
    }

    protected override void SaveRole(Role role)
    {
      throw new NotImplementedException(); 
    }

    protected override void DeleteUser(string userKey)
    {
      throw new NotImplementedException();
    }

    protected override void CreateUser(User user)
    {
      throw new NotImplementedException();
    }

    protected override void SaveUser(User user)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Builds the Role from the key alone, without a directory lookup.
    /// </summary>
    protected override Role LoadRole(string roleKey)
    {
      return new Role(roleKey);
    }

    #endregion

    #region Authorization

    /// <summary>
    /// Checks the password with a Windows logon as node@AuthDomain. On success it returns a
    /// DrareTroPrincipal that carries the friendly names of the user's roles. On failure it passes
    /// back the unauthenticated Windows principal unchanged.
    /// </summary>
    public override IPrincipal AuthUserPlain(JabberID userID, string password)
    {
      // Forms a UPN-style logon name. The JID node is unescaped back to the raw account name, and
      // the configured AuthDomain is appended after '@'.
      String ntUserName = String.Format("{0}@{1}",
                                         JabberID.UnescapeNode(userID.UserName),
                                         Configuration.AuthDomain);

      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose("PLAIN Auth", MyType, "Trying to auth '{0}'", ntUserName);
      }

      // The NT5 logon provider is what accepts the user@domain name form. No separate domain
      // argument is passed.
      IPrincipal userPrincipal = NTUserManager.GetWindowsPrincipal(ntUserName,
                                                                      null,
                                                                      password,
                                                                      WindowsLogonProviderEnum.LOGON32_PROVIDER_WINNT50);

      if (userPrincipal.Identity.IsAuthenticated)
      {
        var identity = new DrareTroIdentity(userID);
        identity.SetAuthenticated();

        // Roles come through the base's GetUserRoles and GetRoles, which reach this class's
        // LoadUserRoles overrides when the roles are not already cached. Only their friendly names
        // go into the principal.
        var userRoles = GetUserRoles(userID);

        var roles = GetRoles(userRoles.Roles.Keys);

        List<string> roleNames = new List<string>();

        foreach (var role in roles.Values)
        {
          roleNames.Add(role.FriendlyName);
        }

        return new DrareTroPrincipal(identity, roleNames.ToArray());
      }
      else
      {
        return userPrincipal;
      }
    }

    #endregion

    public void GetAllRoles(out string[] roleNames, bool securityRoles)
    {
      List<string> roleNameList;

      // Delegates to the list overload and only converts the result to an array.
      GetAllRoles(out roleNameList, securityRoles);

      roleNames = roleNameList.ToArray();
    }

    public void GetAllRoles(out List<string> roleNameList, bool securityRoles)
    {
      DirectoryEntry rootEntry = _connectionPool.CheckOut();

      try
      {
        string filter = null;

        // With securityRoles true, the filter ORs exact groupType matches. These are the plain
        // global and universal types plus their security-enabled forms (global, universal and
        // domain-local), written as signed decimals such as -2147483646.
        if(securityRoles)
        {
          filter = string.Format(
            "(|({0}={1})({0}={2})({0}={3})({0}={4})({0}={5}))",
            GROUP_TYPE_PROPERTY,
            GROUP_TYPE_ACCOUNT_GROUP,
            GROUP_TYPE_DOMAIN_LOCAL_SECURITY_GROUP,
            GROUP_TYPE_GLOBAL_SECURITY_GROUP,
            GROUP_TYPE_UNIVERSAL_GROUP,
            GROUP_TYPE_UNIVERSAL_SECURITY_GROUP);
        }
        else
        {
          // Uses the LDAP bitwise-AND matching rule to keep groups whose groupType lacks the
          // security-enabled bit 0x80000000 (2147483648), which are distribution groups.
          filter = "(!groupType:1.2.840.113556.1.4.803:=2147483648)";
        }

        string format, ldapFilter;

        // The sAMAccountName=* term drops groups without an account name. The type filter is ANDed
        // in after it.
        format = "(&(objectCategory=group)(sAMAccountName=*){0})";

        ldapFilter = string.Format(format, filter);

        // Only sAMAccountName is requested, which keeps the result set small.
        DirectorySearcher searcher = new DirectorySearcher(rootEntry, ldapFilter, new string[] { "sAMAccountName" });

        try
        {
          SearchResultCollection search = searcher.FindAll();

          roleNameList = new List<string>(search.Count);

          try
          {
            string roleName;
            foreach (SearchResult res in search)
            {
              roleName = (string)res.Properties["sAMAccountName"][0];
              // If the cast value is null or empty, the raw first value's ToString is used
              // instead.
              if (string.IsNullOrEmpty(roleName))
              {
                roleName = res.Properties["sAMAccountName"][0].ToString();
              }
              roleNameList.Add(roleName);
            }
          }
          finally
          {
            search.Dispose();
          }
        }
        finally
        {
          searcher.Dispose();
        }
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {
        rootEntry.Dispose();
      }
    }

    /// <summary>
    /// Gets all security roles from Active directory, and a list of the objectSIDs of each.
    /// </summary>
    /// <param name="roleNames">out</param>
    /// <param name="roleSIDs">out</param>
    private void GetAllRolesWithSIDs(ref string[] roleNames, ref string[] roleSIDs, bool securityRoles)
    {
      // Does the same group search as GetAllRoles, but also asks for objectSID. It returns
      // parallel arrays in which index i of the names and of the SIDs describe the same group.
      if (WTrace.TraceEnabled) {
        WTrace.TraceInfo(GetType(), "Starting GetAllRolesWithSIDs where securityRoles is {0}.", securityRoles);
      }

      ArrayList rolesReceived = new ArrayList();
      ArrayList sidsReceived = new ArrayList();

      DirectoryEntry rootEntry = _connectionPool.CheckOut();

      try
      {
        string filter = null;

        if (securityRoles)
        {
          filter = string.Format(
            "(|({0}={1})({0}={2})({0}={3})({0}={4})({0}={5}))",
            GROUP_TYPE_PROPERTY,
            GROUP_TYPE_ACCOUNT_GROUP,
            GROUP_TYPE_DOMAIN_LOCAL_SECURITY_GROUP,
            GROUP_TYPE_GLOBAL_SECURITY_GROUP,
            GROUP_TYPE_UNIVERSAL_GROUP,
            GROUP_TYPE_UNIVERSAL_SECURITY_GROUP);
        }
        else
        {
          filter = "(!groupType:1.2.840.113556.1.4.803:=2147483648)";
        }

        string format, ldapFilter;

        format = "(&(objectCategory=group)(sAMAccountName=*){0})";

          ldapFilter = string.Format(format, filter);

          // objectSID arrives as a byte array. It is hex-encoded below so it can travel as a
          // string.
          DirectorySearcher searcher = new DirectorySearcher(rootEntry, ldapFilter, new string[] { "sAMAccountName", "objectSID" });

        try
        {
          if (WTrace.TraceEnabled)
          {
            WTrace.TraceVerbose("Beginning search for roles in GetAllRolesWithSIDs.", GetType());
          }

          SearchResultCollection search = searcher.FindAll();

          try
          {
            if (WTrace.TraceEnabled)
            {
              WTrace.TraceInfo(GetType(), "searcher.FindAll() returned {0} results.", search.Count);
            }

            foreach (SearchResult res in search)
            {
              if (WTrace.TraceEnabled)
              {
                WTrace.TraceVerbose(GetType(), "Adding to the rolename list. res.Properties['sAMAccountName'][0].ToString() is {0}.", res.Properties["sAMAccountName"][0].ToString());
              }
              if (securityRoles)
              {
                rolesReceived.Add(res.Properties["sAMAccountName"][0].ToString());
              }
              else
              {
                rolesReceived.Add(res.Properties["sAMAccountName"][0].ToString());
              }

              if (WTrace.TraceEnabled)
              {
                WTrace.TraceVerbose(GetType(), "CovertingSIDToHexString {0}.", ConvertSIDToHexString((byte[])res.Properties["objectSID"][0]));
              }
              // Names and SIDs are appended in the same iteration, which keeps the two lists
              // aligned index by index.
              sidsReceived.Add(ConvertSIDToHexString((byte[])res.Properties["objectSID"][0]));
            }
          }
          finally
          {
            search.Dispose();
          }
        }
        finally
        {
          searcher.Dispose();
        }
      }
      catch (Exception ex)
      {
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError(GetType(), "Exception while in GetAllRolesWithSIDs. Exception is {0}", ex.ToString());
        }
        throw;
      }
      finally
      {
        // The entry goes back to the pool whether the search succeeded or threw.
        _connectionPool.CheckIn(rootEntry);
      }

      // The ref arguments are only assigned after a successful search. If an exception is thrown,
      // the caller's arrays are left as they were.
      roleNames = (string[])rolesReceived.ToArray(typeof(string));
      roleSIDs = (string[])sidsReceived.ToArray(typeof(string));
    
    }

    /// <summary>
    /// Encodes the raw SID bytes with the shared SASL utility's hex conversion.
    /// </summary>
    private static string ConvertSIDToHexString(byte[] sid)
    {
      return Raldatro.DrareTro.Core.SASL.Utility.CreateHexStringFromBytes(sid);
    }
    /// <summary>
    /// The base role list holds only security-type groups (securityRoles true).
    /// </summary>
    protected override string[] ReadAllRoles()
    {
      string[] roles = null;
      GetAllRoles(out roles, true);
      return roles;
    }
    public override int ManagedGroupItemRoleTypeId
    {
      get { return Constants.ManagedGroupMemberType_ActiveDirectoryRole; }
    }
    public override int ManagedGroupOwnerRoleTypeId
    {
      get { return Constants.ManagedGroupOwnerType_ActiveDirectoryRole; }
    }

    /// <summary>
    /// Column names here match the ones GetUsersDataset creates, so DataResultHelper.Parse can map
    /// rows to fields.
    /// </summary>
    public override DataFields GetUserFieldDefinitions()
    {
      DataFields fields = new DataFields();
      fields.Add(DataFieldTypeEnum.Jid, "jid", false, "User ID");
      fields.Add(DataFieldTypeEnum.Text, "DisplayName", false, "Full Name");
      fields.Add(DataFieldTypeEnum.Text, "Phone", false, "Phone Number");
      fields.Add(DataFieldTypeEnum.Text, "Email", false, "Email");

      return fields;
    }

    public override DataResult GetUsers(SessionManager sm, DataSubmit submitForm, long socket, string domain, int maxRecords, int pageSize, int pageNumber)
    {
      using (DataSet users = GetUsersDataset(sm, submitForm, socket, domain, maxRecords, pageSize, pageNumber))
      {
        return DataResultHelper.Parse(users, GetUserFieldDefinitions());
      }
    }

    /// <summary>
    /// Builds a one-table DataSet of users, either from a chosen role's members or from a filtered
    /// directory search. When the role field is filled, the name fields are ignored.
    /// </summary>
    public override DataSet GetUsersDataset(SessionManager sm, DataSubmit submitForm, long socket, string domain, int maxRecords, int pageSize, int pageNumber)
    {
      // Negative limits are clamped to 0, which means no limit here. The role branch only stops
      // when maxRecords > 0, and SizeLimit 0 leaves the cap to the server default.
      if (maxRecords < 0)
      {
        maxRecords = 0;
      }

      DataSet userSet = new DataSet();

      userSet.Tables.Add(new DataTable("Users"));

      userSet.Tables[0].Columns.Add("jid");
      userSet.Tables[0].Columns.Add("DisplayName");
      userSet.Tables[0].Columns.Add("Phone");
      userSet.Tables[0].Columns.Add("Email");

      // The role value comes from the search form's list. The "All" option has an empty value, so
      // choosing it falls through to the normal search.
      if (submitForm.Fields.Contains("role") && !Convert.ToString(submitForm.Fields["role"].Value).Equals(string.Empty))
      {
        /* get users from the role */

        int count = 0;

        RoleUsers users = GetRoleUsers(Convert.ToString(submitForm.Fields["role"].Value), domain);

        //limit results to max
        foreach (User user in users.Users.Values)
        {
          // The count is raised before the check. With maxRecords 2, the third user triggers the
          // break, so exactly two rows are added.
          count++;
          if (maxRecords > 0 && count > maxRecords)
          {
            break;
          }

          userSet.Tables[0].Rows.Add(new object[] { user.JID.ToString(), user.FriendlyName, user.Phone, user.Email });
        }
      }
      else
      {
        /* Normal User Search */

        string displayNameQuery = string.Empty;

        if (submitForm.Fields.Contains("fullName") && !Convert.ToString(submitForm.Fields["fullName"].Value).Equals(string.Empty))
        {
          // User-typed '*' stays a wildcard while the rest is escaped. The term is also wrapped in
          // '*', so "ann" becomes (displayName=*ann*).
          displayNameQuery = "(displayName=*" + EscapeLDAPFilterWildcardValue(Convert.ToString(submitForm.Fields["fullName"].Value)) + "*)";
        }

        string userNameQuery = string.Empty;

        if (submitForm.Fields.Contains("userName") && !Convert.ToString(submitForm.Fields["userName"].Value).Equals(string.Empty))
        {
          // Matches either a UPN whose part before '@' contains the term, or a sAMAccountName
          // equal to the term cut to 20 characters. For "jsmith" the filter is
          // (|(userPrincipalName=*jsmith*@*)(sAMAccountName=jsmith)).
          userNameQuery = String.Format(
            "(|(userPrincipalName=*{0}*@*)(sAMAccountName={1}))",
            EscapeLDAPFilterWildcardValue(Convert.ToString(submitForm.Fields["userName"].Value)),
            EscapeLDAPFilterWildcardValue(GetNTUserName(Convert.ToString(submitForm.Fields["userName"].Value))));
        }

        string filter = null;

        // objectClass=user together with objectCategory=person keeps only user accounts, since
        // computer objects also have class user. The bitwise rule on userAccountControl bit 2
        // (ACCOUNTDISABLE) drops disabled accounts. Empty name terms add nothing to the AND.
        filter = "(&" +
          "(objectClass=user)" +
          "(objectCategory=person)" +
          "(!userAccountControl:1.2.840.113556.1.4.803:=2)" +
          displayNameQuery +
          userNameQuery + ")";

        DirectoryEntry rootEntry = _connectionPool.CheckOut();

        try
        {
          DirectorySearcher ds = new DirectorySearcher(rootEntry, filter, new string[] { "displayName", "userPrincipalName", "sAMAccountName", "telephoneNumber", "mail" });

          try
          {
            SearchResultCollection users = null;
            ds.SizeLimit = maxRecords;
            users = ds.FindAll();

            try
            {
              foreach (SearchResult user in users)
              {
                // The JID node is the UPN prefix when there is one, otherwise the sAMAccountName,
                // escaped for use in a JID. The display name falls back to that same node text.
                string name = JabberID.EscapeNode(GetPrincipalOrAccountName(user));
                JabberID jid = new JabberID(name, domain, string.Empty);

                userSet.Tables[0].Rows.Add(new object[] { jid.ToString(), GetUserDisplayName(user, name), GetPhone(user), GetEmailAddresses(user) });
              }
            }
            finally
            {
              users.Dispose();
            }
          }
          finally
          {
            ds.Dispose();
          }
        }
        finally
        {
          _connectionPool.CheckIn(rootEntry);
        }
      }

      return userSet;
    }

    /// <summary>
    /// Returns the first telephoneNumber value, or an empty string when the attribute is absent or
    /// empty. The next method is the SearchResult twin.
    /// </summary>
    private string GetPhone(DirectoryEntry user)
    {
      if (user.Properties.Contains("telephoneNumber"))
      {
        PropertyValueCollection propVal = user.Properties["telephoneNumber"];

        if (propVal.Count > 0)
        {
          return propVal[0].ToString();
        }
      }

      return string.Empty;
    }

    private string GetPhone(SearchResult user)
    {
      if (user.Properties.Contains("telephoneNumber"))
      {
        ResultPropertyValueCollection propVal = user.Properties["telephoneNumber"];

        if (propVal.Count > 0)
        {
          return propVal[0].ToString();
        }
      }

      return string.Empty;
    }
    /// <summary>
    /// Joins all mail values with "; " and skips null entries. Two values a and b give "a; b".
    /// </summary>
    private string GetEmailAddresses(SearchResult user)
    {
      if (user.Properties.Contains("mail"))
      {
        ResultPropertyValueCollection propVal = user.Properties["mail"];

        if (propVal.Count > 0)
        {
          StringBuilder builder = new StringBuilder();

          for (int i = 0, j = propVal.Count; i < j; i++)
          {
            if (propVal[i] != null)
            {
              if (i == propVal.Count - 1)
              {
                builder.Append(propVal[i].ToString());
              }
              else
              {
                builder.AppendFormat("{0}; ", propVal[i].ToString());
              }
            }
          }
          return builder.ToString();
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// DirectoryEntry twin of the mail joiner. Unlike the SearchResult version, it does not check
    /// values for null.
    /// </summary>
    private string GetEmailAddresses(DirectoryEntry user)
    {
      if (user.Properties.Contains("mail"))
      {
        PropertyValueCollection propVal = user.Properties["mail"];

        if (propVal.Count > 0)
        {
          StringBuilder builder = new StringBuilder();

          for (int i = 0, j = propVal.Count; i < j; i++)
          {
            if (i == propVal.Count - 1)
            {
              builder.Append(propVal[i].ToString());
            }
            else
            {
              builder.AppendFormat("{0}; ", propVal[i].ToString());
            }
          }
          return builder.ToString();
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Prefers the UPN prefix and falls back to sAMAccountName when that prefix is null or empty.
    /// </summary>
    private string GetPrincipalOrAccountName(SearchResult user)
    {
      string name = GetPrincipalName(user);

      if (name == null || name.Equals(string.Empty))
      {
        name = GetAccountName(user);
      }

      return name;
    }

    private string GetPrincipalOrAccountName(DirectoryEntry user)
    {
      string name = GetPrincipalName(user);

      if (name == null || name.Equals(string.Empty))
      {
        name = GetAccountName(user);
      }

      return name;
    }

    /// <summary>
    /// Returns the UPN text before the first '@'. The idx &gt; 0 test means a UPN with no '@', or
    /// one starting with '@', yields an empty string and so triggers the account-name fallback. If
    /// '@' is at index 4, the first four characters are returned.
    /// </summary>
    private string GetPrincipalName(DirectoryEntry user)
    {
      if (user.Properties.Contains("userPrincipalName"))
      {
        PropertyValueCollection propVal = user.Properties["userPrincipalName"];

        if (propVal.Count > 0)
        {
          string upn = propVal[0].ToString();

          if (upn != null && !upn.Equals(string.Empty))
          {
            int idx = upn.IndexOf("@");
            if (idx > 0)
            {
              return upn.Substring(0, idx);
            }
          }

        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns the first sAMAccountName value, or an empty string when it is missing.
    /// </summary>
    private string GetAccountName(DirectoryEntry user)
    {
      if (user.Properties.Contains("sAMAccountName"))
      {
        PropertyValueCollection propVal = user.Properties["sAMAccountName"];

        if (propVal.Count > 0)
        {
          return propVal[0].ToString();
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// SearchResult twin of the UPN-prefix reader, with the same '@' rule.
    /// </summary>
    private string GetPrincipalName(SearchResult user)
    {
      if (user.Properties.Contains("userPrincipalName"))
      {
        ResultPropertyValueCollection propVal = user.Properties["userPrincipalName"];

        if (propVal.Count > 0)
        {
          string upn = propVal[0].ToString();

          if (upn != null && !upn.Equals(string.Empty))
          {
            int idx = upn.IndexOf("@");
            if (idx > 0)
            {
              return upn.Substring(0, idx);
            }
          }

        }
      }

      return string.Empty;
    }

    private string GetAccountName(SearchResult user)
    {
      if (user.Properties.Contains("sAMAccountName"))
      {
        ResultPropertyValueCollection propVal = user.Properties["sAMAccountName"];

        if (propVal.Count > 0)
        {
          return propVal[0].ToString();
        }
      }

      return string.Empty;
    }
    /// <summary>
    /// Returns a copy of the given form with group and name search fields appended. The original
    /// dataForm is left unchanged because the fields are added to its Clone.
    /// </summary>
    public override DataForm GetUserSearchForm(SessionManager sm, DataForm dataForm, long socket, string domain)
    {
      ListOptions options = new ListOptions();

      string[] roleNames = null;
      string[] roleSIDs = null;

      // Only the names are used. The SIDs are fetched by the shared helper but not shown in the
      // list.
      GetAllRolesWithSIDs(ref roleNames, ref roleSIDs, true);

      // "All" carries an empty value, which GetUsersDataset treats as no role selected.
      options.Add("All", string.Empty);

      if (roleNames != null)
      {
        // The names are sorted alphabetically before being listed. Each option uses the group name
        // as both its label and its value, so the submitted value is the sAMAccountName that
        // LoadRoleUsers searches for.
        Array.Sort(roleNames);

        for (int i = 0, j = roleNames.Length; i < j; i++)
        {
          options.Add(roleNames[i], roleNames[i]);
        }
      }

      ListSingleField groups = new ListSingleField("Group", "role", false, string.Empty, options, "Search for Users in a group");
      TextSingleField userName = new TextSingleField("User Name", "userName", false, string.Empty, "User Name to Search for. Use the '*' for a wildcard.");
      TextSingleField fullName = new TextSingleField("Full Name", "fullName", false, string.Empty, "Full Name to Search for. Use the '*' for a wildcard.");

      DataForm newSearchForm = (DataForm)dataForm.Clone();
      newSearchForm.Fields.Add(new FixedField("Group Search", "groupSearch", false, "Group Search", "Search for users by their group membership. If a group is chosen the other search fields are ignored."));
      newSearchForm.Fields.Add(groups);
      newSearchForm.Fields.Add(new FixedField("User Information Search", "userInfoSearch", false, "User Information Search", "Search for users by their information. If a group is chosen above these fields are ignored."));
      newSearchForm.Fields.Add(userName);
      newSearchForm.Fields.Add(fullName);

      return newSearchForm;
    }

    /// <summary>
    /// Returns a table with at most one row. The row is added only when the base's TryGetUser finds
    /// the user and the user has a non-empty friendly name; otherwise the table is empty.
    /// </summary>
    public override DataSet GetUserDataset(JabberID userID)
    {
      DataSet userData = new DataSet("User Search");

      userData.Tables.Add(new DataTable("Users"));

      userData.Tables[0].Columns.Add("jid");
      userData.Tables[0].Columns.Add("DisplayName");

      string displayName = string.Empty;

      User user;

      if (TryGetUser(User.MakeKey(userID), out user))
      {
        displayName = user.FriendlyName;
      }

      if (!string.IsNullOrEmpty(displayName))
      {
        userData.Tables[0].Rows.Add(new object[] { userID.ToString(), displayName });
      }

      return userData;
    }

    /// <summary>
    /// Escapes a value for an LDAP filter while keeping '*' as a wildcard. The value is split on
    /// '*', each piece is escaped with LDAPUserManager.EscapeLDAPFilterValue, and the pieces are
    /// rejoined with '*'. "a*b" becomes escaped "a", then '*', then escaped "b".
    /// </summary>
    private static string EscapeLDAPFilterWildcardValue(string value)
    {
      string[] parts = value.Split('*');
      for (int i = 0; i < parts.Length; i++)
      {
        parts[i] = LDAPUserManager.EscapeLDAPFilterValue(parts[i]);
      }
      return string.Join("*", parts);
    }

    /// <summary>
    /// sAMAccountName holds at most 20 characters, so longer names are cut to their first 20 before
    /// they are compared with it. A 25-character name keeps characters 0 to 19.
    /// </summary>
    string GetNTUserName(string adUserName)
    {
      if (adUserName.Length > 20)
      {
        return adUserName.Substring(0, 20);
      }
      return adUserName;
    }

    /// <summary>
    /// Matches on the UPN prefix (unescaped node) or on the truncated account name. It returns the
    /// first match with the caller-chosen properties, or null when nothing matches.
    /// </summary>
    private SearchResult FindUser(JabberID userID, String[] properties)
    {
      DirectoryEntry rootEntry = _connectionPool.CheckOut();
      try
      {
        string filter = string.Format(
          "(|(userPrincipalName={0}@*)(sAMAccountName={1}))",
          LDAPUserManager.EscapeLDAPFilterValue(JabberID.UnescapeNode(userID.UserName)),
          LDAPUserManager.EscapeLDAPFilterValue(JabberID.UnescapeNode(GetNTUserName(userID.UserName))));

        DirectorySearcher ds = new DirectorySearcher(rootEntry, filter, properties);

        try
        {
          SearchResultCollection users = ds.FindAll();

          try
          {
            if (users.Count > 0)
            {
              return users[0];
            }
            else
            {
              return null;
            }
          }
          finally
          {
            users.Dispose();
          }
        }
        finally
        {
          ds.Dispose();
        }
      }
      finally
      {
        _connectionPool.CheckIn(rootEntry);
      }
    }

    /// <summary>
    /// Returns the first displayName value, or defaultName when the attribute is missing or empty.
    /// The next method is the DirectoryEntry twin.
    /// </summary>
    private string GetUserDisplayName(SearchResult user, string defaultName)
    {
      if (user.Properties.Contains("displayName"))
      {
        ResultPropertyValueCollection propVal = user.Properties["displayName"];

        if (propVal.Count > 0)
        {
          return propVal[0].ToString();
        }
      }

      return defaultName;
    }

    private string GetUserDisplayName(DirectoryEntry user, string defaultName)
    {
      if (user.Properties.Contains("displayName"))
      {
        PropertyValueCollection propVal = user.Properties["displayName"];

        if (propVal.Count > 0)
        {
          return propVal[0].ToString();
        }
      }

      return defaultName;
    }

    /// <summary>
    /// Rebuilds a User from the key parsed as a JID. The roles' domain is then taken from that
    /// JID's server part inside LoadUserRolesEx.
    /// </summary>
    protected override UserRoles LoadUserRoles(string userKey, string domain)
    {

      User myUser = new User(new JabberID(userKey));
      return LoadUserRolesEx(myUser);
    }

    /// <summary>
    /// Every group name Obmezo reports for the user becomes a Role in the JID's domain, with
    /// duplicate names kept once. It returns null when no account matches the unescaped node as
    /// sAMAccountName. Failures are traced and rethrown.
    /// </summary>
    private UserRoles LoadUserRolesEx(User user)
    {
      UserRoles userRoles = null;

      try
      {
        string unescapedNodeName = JabberID.UnescapeNode(user.JID.UserName);

        if (WTrace.TraceEnabled)
        {
          WTrace.TraceVerbose(MyType, "Looking up userID.UserName {0} with unescapedNodeName {1}",
            user.JID.UserName, unescapedNodeName);
        }


        if (WTrace.TraceEnabled)
        {
          WTrace.TraceVerbose(MyType, "GetNTUserName(unescapedNodeName) = {0} with LDAPUserManager.EscapeLDAPFilterValue(GetNTUserName(unescapedNodeName)) {1}",
            GetNTUserName(unescapedNodeName), LDAPUserManager.EscapeLDAPFilterValue(unescapedNodeName));
        }

        // The lookup here uses the full unescaped node, escaped for LDAP. Unlike LoadUser, it is
        // not truncated to 20 characters.
        Obmezo.ActiveDirectory.User aduser = Obmezo.ActiveDirectory.Search.ForUser("sAMAccountName", LDAPUserManager.EscapeLDAPFilterValue(unescapedNodeName), _userPropertiesPlusTokenGroups);

        if (aduser != null)
        {
          if (WTrace.TraceEnabled)
          {
            WTrace.TraceVerbose("Found user", MyType);
          }

          string domainName = user.JID.Server;

          if (WTrace.TraceEnabled)
          {
            WTrace.TraceVerbose(MyType, "Looking up all user policy roles and all user roster roles with domain {0}.", domainName);
          }

          if (WTrace.TraceEnabled)
          {
            WTrace.TraceVerbose(MyType, "Expanding user group tokens.");
          }

          List<string> allRoles = aduser.GetGroupNames();

          if (allRoles != null)
          {
            userRoles = new UserRoles(user.Key);
          }

          foreach (string s in allRoles)
          {
            if (!userRoles.Roles.ContainsKey(s))
              userRoles.Roles.Add(s, new Role(s, domainName));
          }
        }
      }
      catch (Exception ex)
      {
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError(MyType, "Error occured in LookupUserRoles. Exception {0}", ex.ToString());
        }

        throw;
      }

      return userRoles;
    }

    /// <summary>
    /// tokenGroups is a constructed attribute, so it is only filled when explicitly requested
    /// through RefreshCache. Each value is a binary SID, read from offset 0 into a
    /// SecurityIdentifier.
    /// </summary>
    static IdentityReferenceCollection ExpandTokenGroups(DirectoryEntry user)
    {
      user.RefreshCache(new string[] { "tokenGroups" });

      IdentityReferenceCollection roles = new IdentityReferenceCollection();

      foreach (byte[] sid in user.Properties["tokenGroups"])
      {
        roles.Add(new SecurityIdentifier(sid, 0));
      }

      return roles;
    }

    /// <summary>
    /// Limits a user's roles to groups the server uses. Policy roles and managed-roster roles for
    /// the JID's domain are pooled and kept where aduser.MemberOf contains them. Any kept role the
    /// base does not yet know is added through AddRole.
    /// </summary>
    protected UserRoles LoadUserRoles(User user)
    {
      UserRoles userRoles = null;

      try
      {
        string unescapedNodeName = JabberID.UnescapeNode(user.JID.UserName);

        if (WTrace.TraceEnabled)
        {
          WTrace.TraceVerbose(MyType, "Looking up userID.UserName {0} with unescapedNodeName {1}",
            user.JID.UserName, unescapedNodeName);
        }


        if (WTrace.TraceEnabled)
        {
          WTrace.TraceVerbose(MyType, "GetNTUserName(unescapedNodeName) = {0} with LDAPUserManager.EscapeLDAPFilterValue(GetNTUserName(unescapedNodeName)) {1}",
            GetNTUserName(unescapedNodeName), LDAPUserManager.EscapeLDAPFilterValue(unescapedNodeName));
        }

        Obmezo.ActiveDirectory.User aduser = Obmezo.ActiveDirectory.Search.ForUser("sAMAccountName", LDAPUserManager.EscapeLDAPFilterValue(unescapedNodeName), _userPropertiesPlusTokenGroups);

        if (aduser != null)
        {
          if (WTrace.TraceEnabled)
          {
            WTrace.TraceVerbose("Found user", MyType);
          }


          string domainName = user.JID.Server;


          if (WTrace.TraceEnabled)
          {
            WTrace.TraceVerbose(MyType, "Expanding user group tokens.");
          }

          // Token groups are loaded on the Obmezo user before the role lists are gathered.
          aduser.LoadTokenGroups();

          if (WTrace.TraceEnabled)
          {
            WTrace.TraceVerbose(MyType, "Looking up all user policy roles and all user roster roles with domain {0}.", domainName);
          }

          List<string> policyRoles = GetPolicyRoles(SessionManager.Instance, domainName);
          List<string> domainRosterRoles = ManagedRosterCache.GetDomainRosterRoles(domainName);

          List<string> allServerRoles = new List<string>();

          policyRoles.ForEach(delegate(string r)
          {
            allServerRoles.Add(r);
          });

          domainRosterRoles.ForEach(delegate(string r)
          {
            allServerRoles.Add(r);
          });

          // For example, policy roles [A, B] and roster roles [B, C] give [A, B, B, C]. If
          // MemberOf holds B and C, the filter yields [B, B, C], and the ContainsKey check below
          // keeps B and C once each.
          List<string> allRoles = allServerRoles.FindAll(delegate(string s)
          {
            return aduser.MemberOf.Contains(s);
          });

          if (allRoles != null)
          {
            userRoles = new UserRoles(user.Key);
          }

          foreach (string s in allRoles)
          {
            Role r = new Role(s, domainName);

            // Registers the role with the base before adding it to the user, so the role cache and
            // the user's role set stay in step.
            if (!RoleExists(s))
            {
              AddRole(r);
            }

            if (!userRoles.Roles.ContainsKey(s))
            {
              userRoles.Roles.Add(s, r);
            }
          }
        }
      }
      catch (Exception ex)
      {
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError(MyType, "Error occured in LookupUserRoles. Exception {0}", ex.ToString());
        }

        throw;
      }

      return userRoles;
    }

    /// <summary>
    /// Returns a list of all roles found across all of the domain's policies.
    /// </summary>
    /// <param name="domain"></param>
    /// <returns></returns>
    private List<string> GetPolicyRoles(SessionManager sm, string domain)
    {

      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose("Beginning GetPolicyRoles.", GetType());
      }

      // Collects every role from the domain's policies, keeping each name once in first-seen
      // order. Duplicates are found with List.Contains, a linear scan per role.
      List<string> roleList = new List<string>();

      Policies.Policies policies = sm.PoliciySet(domain);

      if (WTrace.TraceEnabled)
      {
        WTrace.TraceVerbose(GetType(), "Found {0} policies within the SessionManager.", policies.Count);
      }

      foreach (Policy policy in policies.ActualPolicies().Values)
      {
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceVerbose(GetType(), "Finding roles within Policy {0}.", policy.Name);
        }

        foreach (string role in policy.GetRoles())
        {

          if (WTrace.TraceEnabled)
          {
            WTrace.TraceVerbose(GetType(), "Found role {0} within Policy {1}.", role, policy.Name);
          }

          if (!roleList.Contains(role))
          {
            if (WTrace.TraceEnabled)
            {
              WTrace.TraceVerbose(GetType(), "Adding role {0} to unique set of all policies for domain {1}.", role, domain);
            }

            roleList.Add(role);
          }
        }
      }

      return roleList;

    }

    /// <summary>
    /// Walks a group's member list, recording the group as a RoleInformation under its
    /// sAMAccountName. groupsTraversed holds visited group paths so a group reached twice is
    /// skipped.
    /// </summary>
    private void GetUserGroups(DirectoryEntry rootEntry, DirectoryEntry groupEntry, RoleInformationDictionary groupsFound, string domain, Hashtable groupsTraversed)
    {

      if (groupsTraversed.Contains(groupEntry.Path))
      {
        return;
      }

      groupsTraversed.Add(groupEntry.Path, null);

      // member and sAMAccountName are fetched explicitly so that the property reads below reflect
      // the server.
      groupEntry.RefreshCache(new string[] { "member", "sAMAccountName" });

      string roleName = GetPropertyValue("sAMAccountName", groupEntry, false);

      if (!groupsFound.Contains(roleName))
      {
        groupsFound.Add(new RoleInformation(roleName, domain));
      }

      for (int i = 0, j = groupEntry.Properties["member"].Count; i < j; i++)
      {
        string member = groupEntry.Properties["member"][i].ToString();

        DirectoryEntry entry = new DirectoryEntry(rootEntry.Path + "/" + member);
        try
        {
          entry.RefreshCache(new string[] { "sAMAccountName", "userPrincipalName" });
          string entryType = entry.SchemaClassName.ToLower();
        }
        catch (Exception)
        {
          // A member that cannot be read is traced and skipped, so one bad entry does not stop the
          // walk.
          if (WTrace.TraceEnabled)
          { WTrace.TraceVerbose("Error examining member " + member, this.GetType()); }
        }
        finally
        {
          entry.Close();
        }
      }

    }

    /// <summary>
    /// Finds the group by sAMAccountName, then the users whose memberOf holds its distinguished
    /// name. Each is keyed by a JID built from the escaped sAMAccountName in the given domain. Any
    /// exception, including a missing group, ends the lookup and returns the users gathered so far.
    /// </summary>
    protected override RoleUsers LoadRoleUsers(string roleKey, string domain)
    {
      RoleUsers users = new RoleUsers(roleKey);

      try
      {
        Obmezo.ActiveDirectory.Group roleGroup = Obmezo.ActiveDirectory.Search.ForGroup("sAMAccountName", LDAPUserManager.EscapeLDAPFilterValue(roleKey));

        List<Obmezo.ActiveDirectory.User> adusers = Obmezo.ActiveDirectory.Search.ForUsers("memberOf", roleGroup.DistinguishedName);

        if (adusers != null)
        {
          foreach (Obmezo.ActiveDirectory.User aduser in adusers)
          {
            JabberID jid = new JabberID(JabberID.EscapeNode(aduser.SAMAccountName), domain, string.Empty);

            // Users are keyed by User.MakeKey, so an account returned twice is added only once.
            if (!users.Users.ContainsKey(User.MakeKey(jid)))
            {
              User user = new User(jid, aduser.FullDisplayName, aduser.CellPhone, aduser.EmailAddress);
              users.Users.Add(user.Key, user);
            }
          }
        }
      }
      catch (Exception)
      {
      }

      return users;
    }

    /// <summary>
    /// Reads one property as text. With allowMultiples, non-null values are joined by "; ".
    /// Otherwise the first value's ToString is returned. A missing property or null first value
    /// gives an empty string.
    /// </summary>
    public static string GetPropertyValue(string propertyName, SearchResult result, bool allowMultiples)
    {
      if (result.Properties.Contains(propertyName))
      {
        ResultPropertyValueCollection propVal = result.Properties[propertyName];

        if (result.Properties.Count > 0)
        {
          if (allowMultiples)
          {
            StringBuilder builder = new StringBuilder();

            for (int i = 0, j = propVal.Count; i < j; i++)
            {
              if (propVal[i] != null)
              {
                if (i == propVal.Count - 1)
                {
                  builder.Append(propVal[i].ToString());
                }
                else
                {
                  builder.AppendFormat("{0}; ", propVal[i].ToString());
                }
              }
            }

            return builder.ToString();
          }
          else
          {
            object firstValue = propVal[0];

            if (firstValue != null)
            {
              return firstValue.ToString();
            }
          }
        }
      }

      return string.Empty;
    }

    public static string GetPropertyValue(string propertyName, DirectoryEntry entry, bool allowMultiples)
    {
      if (entry.Properties.Contains(propertyName))
      {
        PropertyValueCollection propVal = entry.Properties[propertyName];

        if (entry.Properties.Count > 0)
        {
          if (allowMultiples)
          {
            StringBuilder builder = new StringBuilder();

            for (int i = 0, j = propVal.Count; i < j; i++)
            {
              if (propVal[i] != null)
              {
                if (i == propVal.Count - 1)
                {
                  builder.Append(propVal[i].ToString());
                }
                else
                {
                  builder.AppendFormat("{0}; ", propVal[i].ToString());
                }
              }
            }

            return builder.ToString();
          }
          else
          {
            object firstValue = propVal[0];

            if (firstValue != null)
            {
              return firstValue.ToString();
            }
          }
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Reads the value at one index. Any exception, including an index out of range, gives an empty
    /// string instead of propagating.
    /// </summary>
    public static string GetPropertyValue(string propertyName, DirectoryEntry entry, int index)
    {
      try
      {
        if (entry.Properties.Contains(propertyName))
        {
          PropertyValueCollection propVal = entry.Properties[propertyName];

          object value = propVal[index];

          if (value != null)
          {
            return value.ToString();
          }
        }
      }
      catch (Exception)
      {
        return string.Empty;
      }

      return string.Empty;
    }

    /// <summary>
    /// Collects a group's users into members, recursing into nested groups. groupsTraversed keeps
    /// cyclic or repeated nesting from looping. Users are added once per JID.
    /// </summary>
    private void GetGroupUsers(DirectoryEntry rootEntry, DirectoryEntry groupEntry, UserInformationDictionary members, string domain, Hashtable groupsTraversed)
    {
      if (groupsTraversed.Contains(groupEntry.Path))
      {
        return;
      }

      groupsTraversed.Add(groupEntry.Path, null);

      // primaryGroupToken is a constructed attribute, so it has to be requested explicitly to be
      // readable afterward.
      groupEntry.RefreshCache(new string[] { "primaryGroupToken", "member" });

      for (int i = 0, j = groupEntry.Properties["member"].Count; i < j; i++)
      {
        string member = groupEntry.Properties["member"][i].ToString();

        DirectoryEntry entry = new DirectoryEntry(rootEntry.Path + "/" + member);
        try
        {

          entry.RefreshCache(new string[] { "sAMAccountName", "userPrincipalName", "objectClass" });
          string entryType = entry.SchemaClassName.ToLower();

          // Users become UserInformation rows built the same way as the search results. Nested
          // groups are walked recursively with the same traversed set.
          if (entryType.Equals("user"))
          {
            string name = JabberID.EscapeNode(GetPrincipalOrAccountName(entry));
            string displayName = GetUserDisplayName(entry, name);
            JabberID jid = new JabberID(name, domain, string.Empty);
            string phone = GetPhone(entry);
            string email = GetEmailAddresses(entry);

            if (!members.Contains(jid))
            {
              members.Add(new UserInformation(jid, displayName, phone, email));
            }
          }
          else if (entryType.Equals("group"))
          {
            GetGroupUsers(rootEntry, entry, members, domain, groupsTraversed);
          }
        }
        catch (Exception)
        {
          if (WTrace.TraceEnabled)
          { WTrace.TraceVerbose("Error examining member " + member, this.GetType()); }
        }
        finally
        {
          entry.Close();
        }
      }

      // Users whose primary group is this group are not listed in its member attribute. They are
      // found instead by matching primaryGroupID to the group's primaryGroupToken, again excluding
      // disabled accounts.
      if (groupEntry.Properties.Contains("primaryGroupToken") && groupEntry.Properties["primaryGroupToken"].Count > 0)
      {
        string token = groupEntry.Properties["primaryGroupToken"][0].ToString();

        string filter = string.Format(
          "(&(objectClass=user)(objectCategory=person)(!userAccountControl:1.2.840.113556.1.4.803:=2)(primaryGroupID={0}))",
          token);

        DirectorySearcher ds = new DirectorySearcher(rootEntry, filter, new string[] { "sAMAccountName", "userPrincipalName", "telephoneNumber", "mail" });

        SearchResultCollection users = ds.FindAll();

        foreach (SearchResult user in users)
        {
          string name = JabberID.EscapeNode(GetPrincipalOrAccountName(user));
          string displayName = GetUserDisplayName(user, name);
          JabberID jid = new JabberID(name, domain, string.Empty);
          string phone = GetPhone(user);
          string email = GetEmailAddresses(user);

          if (!members.Contains(jid))
          {
            members.Add(new UserInformation(jid, displayName, phone, email));
          }
        }
      }
    }

    protected override User LoadUser(string jidString)
    {
      return LoadUser(new JabberID(jidString));
    }

    /// <summary>
    /// Looks the account up by sAMAccountName, using the unescaped node cut to 20 characters. It
    /// returns null when no account matches or when the lookup throws, and the failure is traced.
    /// </summary>
    protected override User LoadUser(JabberID jid)
    {
      User user = null;

      try
      {
        string name = JabberID.UnescapeNode(jid.UserName);

        Obmezo.ActiveDirectory.User aduser = Obmezo.ActiveDirectory.Search.ForUser("sAMAccountName", LDAPUserManager.EscapeLDAPFilterValue(GetNTUserName(name)), _userProperties);

        if (aduser != null)
          user = new User(jid, aduser.FullDisplayName, aduser.CellPhone, aduser.EmailAddress);
      }
      catch (Exception)
      {
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError("Load user from AD failed.", MyType, "for JID '{0}'", jid.ToString());
        }
      }

      return user;
    }

    /// <summary>
    /// The order matters. The pool must exist before any pooled search, and the Obmezo auth domain
    /// must be set before base startup can trigger user or role loads.
    /// </summary>
    protected override void OnStart()
    {
      InitializeConnectionPool();

      Obmezo.ActiveDirectory.Search.SetAuthDomain(Configuration.AuthDomain);

      base.OnStart();
    }

    /// <summary>
    /// Replaces any existing pool with a new one bound to the configured AuthDomain.
    /// </summary>
    public void InitializeConnectionPool()
    {
      _connectionPool = new ADConnectionPool(Configuration.AuthDomain);
    }
  }
}
