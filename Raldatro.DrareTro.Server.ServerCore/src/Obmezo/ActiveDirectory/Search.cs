#region References

using System;
using System.Text;
using System.Security;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Security.AD;
#endregion

namespace Obmezo.ActiveDirectory
{
    /// <summary>
    /// Handles searching the directory
    /// </summary>
    public class Search
    {

        #region Constants
        /// <summary>
        /// Default page size of the query - 2000 probably reasonable.
        /// </summary>
        private const int DefaultPageSize = 2000;
        #endregion

        #region Static Members
        /// <summary>
        /// a specific domain to work from
        /// </summary>
        static DirectoryEntryObjectPool _connectionPool;

        static List<string> _allUserProperties = null;
        static List<string> _loginUserProperties = null;

        /// <summary>
        /// Pre-load all properties of a user.
        /// </summary>
        /// <returns></returns>
        static List<string> GetAllUserProperties()
        {
            if (_allUserProperties != null)
                return _allUserProperties;

            _allUserProperties = new List<string>();

            List<string> l = _allUserProperties;
            l.Add("userAccountControl");
            l.Add("assistant");
            l.Add("mobile");
            l.Add("whenChanged");
            l.Add("l");
            l.Add("cn");
            l.Add("company");
            l.Add("whenCreated");
            l.Add("department");
            l.Add("description");
            l.Add("distinguishedName");
            l.Add("mail");
            l.Add("employeeId");
            l.Add("facsimileTelephoneNumber");
            l.Add("givenName");
            l.Add("displayName");
            l.Add("homeDirectory");
            l.Add("homeDrive");
            l.Add("homePhone");
            l.Add("sn");
            l.Add("logonCount");
            l.Add("memberOf");
            l.Add("initials");
            l.Add("info");
            l.Add("objectSid");
            l.Add("objectGuid");
            l.Add("physicalDeliveryOfficeName");
            l.Add("pwdLastSet");
            l.Add("postOfficeBox");
            l.Add("profilePath");
            l.Add("sAMAccountName");
            l.Add("scriptPath");
            l.Add("st");
            l.Add("streetAddress");
            l.Add("userPrincipalName");
            l.Add("postalCode");
            

            return l;
        }

        /// <summary>
        /// Pre-load the properties of a user we use when logging him in;
        /// that's all it needs for that purpose;
        /// </summary>
        /// <returns></returns>
        static List<string> GetLoginUserProperties()
        {
            if (_loginUserProperties != null) return _loginUserProperties;
            _loginUserProperties = new List<string>();

            List<string> l = _loginUserProperties;
            l.Add("userAccountControl");
            l.Add("cn");
            l.Add("department");
            l.Add("distinguishedName");
            l.Add("employeeId");
            l.Add("givenName");
            l.Add("displayName");
            l.Add("sn");
            l.Add("logonCount");
            l.Add("memberOf");
            l.Add("objectSid");
            l.Add("objectGuid");
            l.Add("sAMAccountName");
            l.Add("userPrincipalName");
            l.Add("tokenGroups");

            return l;
        }

        static List<string> AllGroupProperties()
        {
            return new List<string>(new string[] {
                // 12/12/2007: We implement servers (at least in name) as 
                // groups; ok to pull ostensibly useless computer names then;
                "whenChanged", "cn", "whenCreated", "distinguishedName",
                "member", "memberOf", "objectGuid", "objectSid", "sAMAccountName"
            });
        }

        /// <summary>
        /// Escapes the characters that have a meaning in an LDAP filter.
        /// </summary>
        static string EscapeFilterValue(string value)
        {
            if (value == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Checks to see if an object exists in Active Directory
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <returns>Returns if True or False if the object exists in Active Directory</returns>
        public static bool Exists(String Key, String Value)
        {
            DirectoryEntry root = _connectionPool.CheckOut();
            SearchResult result;
            try
            {
                using (DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher(root))
                {
                    ds.Filter = String.Format("({0}={1})", Key, EscapeFilterValue(Value));
                    ds.PageSize = DefaultPageSize;
                    result = ds.FindOne();
                }
                return result != null ? true : false;
            }
            catch
            {
                throw;
            }
            finally
            {
                _connectionPool.CheckIn(root);
            }
        }

        /// <summary>
        /// Computes a DirectoryEntry object from Active Directory to deal with directly
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <returns>DirectoryEntry object from Active Directory</returns>
        public static DirectoryEntry ForDirectoryEntry(String Key, String Value)
        {
            DirectoryEntry root = _connectionPool.CheckOut();
            try
            {
            SearchResult result;

            using (DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher(root))
            {
                ds.Filter = String.Format("({0}={1})", Key, EscapeFilterValue(Value));
                ds.PageSize = DefaultPageSize;
                result = ds.FindOne();
            }
            return result != null ? result.GetDirectoryEntry() : null;
            }
            catch {
                throw;
            }
            finally
            {
                _connectionPool.CheckIn(root);
            }

        }

        /// <summary>
        /// Computes a User object from Active Directory - Preloads the properties used at login
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <returns>User object from Active Directory</returns>
        public static User ForUser(String Key, String Value)
        {
            return ForUser(Key, Value, GetLoginUserProperties());
        }

        /// <summary>
        /// Computes a User object from Active Directory - Preloads the given properties
        /// </summary>
        /// <param name="userName">Account name of the user</param>
        /// <param name="propertiesToLoad">Keys of the LDAP attributes to load</param>
        /// <returns>User object from Active Directory</returns>
        public static User ForUser(String userName, List<String> propertiesToLoad)
        {
            DirectoryEntry root = _connectionPool.CheckOut();
            User u = null;

            try
            {
                // allow userPrincipalName (if the name
                // doesn't already include a domain - we're ok if it does)
                string escapedName = EscapeFilterValue(userName);
                string searchFilter = String.Format(
                    "(&(objectCategory=person)(|(sAMAccountName={0})(userPrincipalName={1}@*)))", escapedName, escapedName );
                SearchResult result;
                using (DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher(root, searchFilter, propertiesToLoad.ToArray()))
                {
                    ds.PageSize = DefaultPageSize;
					if (!ds.PropertiesToLoad.Contains ("userAccountControl")) ds.PropertiesToLoad.Add ("userAccountControl");
					if (!ds.PropertiesToLoad.Contains ("cn")) ds.PropertiesToLoad.Add ("cn");
					if (!ds.PropertiesToLoad.Contains ("distinguishedName")) ds.PropertiesToLoad.Add ("distinguishedName");
					if (!ds.PropertiesToLoad.Contains ("objectGuid")) ds.PropertiesToLoad.Add ("objectGuid");
					if (!ds.PropertiesToLoad.Contains ("objectSid")) ds.PropertiesToLoad.Add ("objectSid");
					if (!ds.PropertiesToLoad.Contains ("pwdLastSet")) ds.PropertiesToLoad.Add ("pwdLastSet");
					if (!ds.PropertiesToLoad.Contains ("sAMAccountName")) ds.PropertiesToLoad.Add ("sAMAccountName");
                    result = ds.FindOne();
                }
                if (result != null)
					u = new User(result.Properties);
            }
            catch
            {
                throw;
            }
            finally
            {
                _connectionPool.CheckIn(root);
            }
            return u;
        }

        /// <summary>
        /// Computes a User object from Active Directory
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <param name="PropertiesToLoad">PropertiesToLoad contains the Key of the LDAP attributes you want to load from Active Directory</param>
        public static User ForUser(String Key, String Value, List<String> PropertiesToLoad)
        {
            User u = null;
            DirectoryEntry root = _connectionPool.CheckOut();
            try
            {
                // match the key, or allow userPrincipalName (if the name
                // doesn't already include a domain - we're ok if it does)
                string escapedValue = EscapeFilterValue(Value);
                string searchFilter = String.Format(
                    "(&(objectCategory=person)(|({0}={1})(userPrincipalName={1}@*)))", Key, escapedValue);
                SearchResult result;
                using (DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher(root, searchFilter))
                {
                    ds.PageSize = DefaultPageSize;
                    foreach (String s in PropertiesToLoad)
                    {
                        ds.PropertiesToLoad.Add(s);
                    }
					if (!ds.PropertiesToLoad.Contains ("userAccountControl")) ds.PropertiesToLoad.Add ("userAccountControl");
					if (!ds.PropertiesToLoad.Contains ("cn")) ds.PropertiesToLoad.Add ("cn");
					if (!ds.PropertiesToLoad.Contains ("distinguishedName")) ds.PropertiesToLoad.Add ("distinguishedName");
					if (!ds.PropertiesToLoad.Contains ("objectGuid")) ds.PropertiesToLoad.Add ("objectGuid");
					if (!ds.PropertiesToLoad.Contains ("objectSid")) ds.PropertiesToLoad.Add ("objectSid");
					if (!ds.PropertiesToLoad.Contains ("pwdLastSet")) ds.PropertiesToLoad.Add ("pwdLastSet");
					if (!ds.PropertiesToLoad.Contains ("sAMAccountName")) ds.PropertiesToLoad.Add ("sAMAccountName");
                    result = ds.FindOne();
                }
                if (result != null)
                {
                    DirectoryEntry personObj = result.GetDirectoryEntry();
                    u = new User(result.Properties);
                    u.LoadTokenGroups(personObj);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                _connectionPool.CheckIn(root);
            }

            return u;
        }

        /// <summary>
        /// Sets the authentication domain, and initializes the connection pool.
        /// If authDomain != null -> subset of LDAP query to be performed
        /// </summary>
        /// <param name="authDomain"></param>
        public static void SetAuthDomain(String authDomain)
        {
            _connectionPool = new DirectoryEntryObjectPool(authDomain);
        }

        /// <summary>
        /// Computes a List of User objects from Active Directory - Preloads the properties used at login
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <returns>List of User objects from Active Directory</returns>
        public static List<User> ForUsers(String Key, String Value)
        {
            return ForUsers(Key, Value, GetLoginUserProperties());
        }



        /// <summary>
        /// Computes a List of User objects from Active Directory
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <param name="PropertiesToLoad">PropertiesToLoad contains the Key of the LDAP attributes you want to load from Active Directory</param>
        public static List<User> ForUsers(String Key, String Value, List<String> PropertiesToLoad)
        {
            DirectoryEntry root = _connectionPool.CheckOut();
            List<User> l = new List<User>();
            try
            {
                SearchResultCollection results;

                using (DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher(root))
                {
                    ds.Filter = String.Format("(&(&(objectClass=user)(!(objectClass=computer)))({0}={1}))", Key, EscapeFilterValue(Value));
                    ds.PageSize = DefaultPageSize;
                    foreach (String ss in PropertiesToLoad)
                    {
                        ds.PropertiesToLoad.Add(ss);
                    }
					if (!ds.PropertiesToLoad.Contains ("userAccountControl")) ds.PropertiesToLoad.Add ("userAccountControl");
					if (!ds.PropertiesToLoad.Contains ("cn")) ds.PropertiesToLoad.Add ("cn");
					if (!ds.PropertiesToLoad.Contains ("distinguishedName")) ds.PropertiesToLoad.Add ("distinguishedName");
					if (!ds.PropertiesToLoad.Contains ("objectGuid")) ds.PropertiesToLoad.Add ("objectGuid");
					if (!ds.PropertiesToLoad.Contains ("objectSid")) ds.PropertiesToLoad.Add ("objectSid");
					if (!ds.PropertiesToLoad.Contains ("pwdLastSet")) ds.PropertiesToLoad.Add ("pwdLastSet");
					if (!ds.PropertiesToLoad.Contains ("sAMAccountName")) ds.PropertiesToLoad.Add ("sAMAccountName");
                    results = ds.FindAll();
                }
                using (results)
                foreach (SearchResult result in results)
                {
					l.Add(new User(result.Properties));
				}
            }
            catch
            {
                throw;
            }
            finally
            {
            	_connectionPool.CheckIn(root);
            }
            return l;
        }

        /// <summary>
        /// Computes a List of User objects based on the Filter.
        /// </summary>
        /// <param name="Filter">LDAP Filter</param>
        /// <param name="SearchRoot">DirectoryEntry.</param>
        /// <param name="SizeLimit">Size Limit</param>
        /// <param name="Sort">Sort</param>
        /// <param name="PropertiesToLoad">PropertiesToLoad contains the Key of the LDAP attributes you want to load from Active Directory</param>
        public static List<User> ForUsers(String Filter, DirectoryEntry SearchRoot, int SizeLimit, SortOption Sort, List<String> PropertiesToLoad)
        {
            DirectoryEntry root = _connectionPool.CheckOut();
            List<User> l = new List<User>();
            try
            {
                SearchResultCollection results;

                if (String.IsNullOrEmpty(Filter))
                    Filter = "(&(objectClass=user)(!(objectClass=computer)))";
                if (PropertiesToLoad == null)
                    PropertiesToLoad = GetLoginUserProperties();
                if (Sort == null)
                    Sort = new SortOption("sAMAccountName", SortDirection.Ascending);

                using (DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher(root))
                {
                    ds.Filter = Filter;
                    ds.Sort = Sort;
                    ds.PageSize = DefaultPageSize;

                    if (SearchRoot != null) ds.SearchRoot = SearchRoot;
                    if (SizeLimit > 0) ds.SizeLimit = SizeLimit;
                    

                    foreach (String s in PropertiesToLoad)
                    {
                        ds.PropertiesToLoad.Add(s);
                    }
					if (!ds.PropertiesToLoad.Contains ("userAccountControl")) ds.PropertiesToLoad.Add ("userAccountControl");
					if (!ds.PropertiesToLoad.Contains ("cn")) ds.PropertiesToLoad.Add ("cn");
					if (!ds.PropertiesToLoad.Contains ("distinguishedName")) ds.PropertiesToLoad.Add ("distinguishedName");
					if (!ds.PropertiesToLoad.Contains ("objectGuid")) ds.PropertiesToLoad.Add ("objectGuid");
					if (!ds.PropertiesToLoad.Contains ("objectSid")) ds.PropertiesToLoad.Add ("objectSid");
					if (!ds.PropertiesToLoad.Contains ("pwdLastSet")) ds.PropertiesToLoad.Add ("pwdLastSet");
					if (!ds.PropertiesToLoad.Contains ("sAMAccountName")) ds.PropertiesToLoad.Add ("sAMAccountName");
                    results = ds.FindAll();
                }
                    using (results)
                    foreach (SearchResult result in results)
                    {
						l.Add(new User(result.Properties));
					}
            }
            catch
            {
                throw;
            }
            finally
            {
            	_connectionPool.CheckIn(root);
            }
            return l;
        }

        /// <summary>
        /// Computes a Group object from Active Directory - Preloads all of the properties
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <returns>Group object from Active Directory</returns>
        public static Group ForGroup(String Key, String Value)
        {
            return ForGroup(Key, Value, AllGroupProperties());
        }

        /// <summary>
        /// Computes a Group object from Active Directory
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <param name="PropertiesToLoad">PropertiesToLoad contains the Key of the LDAP attributes you want to load from Active Directory</param>
        public static Group ForGroup(String Key, String Value, List<String> PropertiesToLoad)
        {
            DirectoryEntry root = _connectionPool.CheckOut();
            Group g = null;
            try
            {
                SearchResult result;

                using (DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher(root))
                {
                    ds.Filter = String.Format("(&(objectClass=group)({0}={1}))", Key, EscapeFilterValue(Value));
                    ds.PageSize = DefaultPageSize;
                    foreach (String s in PropertiesToLoad)
                    {
                        ds.PropertiesToLoad.Add(s);
                    }
					if (!ds.PropertiesToLoad.Contains ("cn")) ds.PropertiesToLoad.Add ("cn");
					if (!ds.PropertiesToLoad.Contains ("distinguishedName")) ds.PropertiesToLoad.Add ("distinguishedName");
					if (!ds.PropertiesToLoad.Contains ("objectGuid")) ds.PropertiesToLoad.Add ("objectGuid");
					if (!ds.PropertiesToLoad.Contains ("objectSid")) ds.PropertiesToLoad.Add ("objectSid");
					if (!ds.PropertiesToLoad.Contains ("sAMAccountName")) ds.PropertiesToLoad.Add ("sAMAccountName");
                    result = ds.FindOne();
                }
                if (result != null)
                    g = new Group(result.Properties);
            }
            catch
            {
                throw;
            }
            finally
            {
                _connectionPool.CheckIn(root);
            }
            return g;
        }


        /// <summary>
        /// Computes a list of Group objects from Active Directory - Preloads all of the properties
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <returns>List of Group objects from Active Directory</returns>
        public static List<Group> ForGroups(String Key, String Value)
        {
            return ForGroups(Key, Value, AllGroupProperties());
        }

        /// <summary>
        /// Computes a list of Group objects from Active Directory
        /// </summary>
        /// <param name="Key">LDAP Key</param>
        /// <param name="Value">LDAP Value</param>
        /// <param name="PropertiesToLoad">PropertiesToLoad contains the Key of the LDAP attributes you want to load from Active Directory</param>
        public static List<Group> ForGroups(String Key, String Value, List<String> PropertiesToLoad)
        {
            DirectoryEntry root = _connectionPool.CheckOut();
            List<Group> l = new List<Group>();
            try
            {

                SearchResultCollection results;

                using (DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher(root))
                {
                    ds.Filter = String.Format("(&(objectClass=group)({0}={1}))", Key, EscapeFilterValue(Value));
                    ds.PageSize = DefaultPageSize;
                    foreach (String s in PropertiesToLoad)
                    {
                        ds.PropertiesToLoad.Add(s);
                    }
					if (!ds.PropertiesToLoad.Contains ("cn")) ds.PropertiesToLoad.Add ("cn");
					if (!ds.PropertiesToLoad.Contains ("distinguishedName")) ds.PropertiesToLoad.Add ("distinguishedName");
					if (!ds.PropertiesToLoad.Contains ("objectGuid")) ds.PropertiesToLoad.Add ("objectGuid");
					if (!ds.PropertiesToLoad.Contains ("objectSid")) ds.PropertiesToLoad.Add ("objectSid");
					if (!ds.PropertiesToLoad.Contains ("sAMAccountName")) ds.PropertiesToLoad.Add ("sAMAccountName");
                    results = ds.FindAll();
                }

                using (results)
                foreach (SearchResult result in results)
                {
                    l.Add(new Group(result.Properties));
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                _connectionPool.CheckIn(root);
            }
            return l;
        }



        /// <summary>
        /// Computes a group name from an Active Directory group object sid.
        /// </summary>
        /// <param name="ObjectSIDString">ObjectSIDString</param>
        public static string ForGroupName(string ObjectSIDString)
        {
            DirectoryEntry root = _connectionPool.CheckOut();
            try
            {
            SearchResult result;

                using (DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher(root))
                {
                    ds.Filter = String.Format("(&(objectClass=group)({0}={1}))", "objectSid", ObjectSIDString);
                ds.PageSize = DefaultPageSize;
					if (!ds.PropertiesToLoad.Contains ("cn")) ds.PropertiesToLoad.Add ("cn");
                    result = ds.FindOne();
                }
            if (result != null)
            {
                return System.Convert.ToString(result.Properties["cn"][0]);
            }
            }
            catch
            {
                throw;
            }
            finally
            {
                _connectionPool.CheckIn(root);
            }
            return null;
        }
    }
}
