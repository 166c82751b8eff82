using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.DirectoryServices;
using Microsoft.Win32;
using Raldatro.Win32.LanManager;
using Raldatro.DrareTro.Base;
using System.Data;
using System.Collections.Specialized;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    public class NTUserManager : UserManager
    {
        #region Data

        private const string DEFAULT_FRIENDLY_NAME = "Windows User Manager";
        /// <summary>
        /// GetAllRoles lists a non-local domain group only when its groupType equals this value or
        /// GROUP_TYPE_UNIVERSAL_GROUP.
        /// </summary>
        private const int GROUP_TYPE_ACCOUNT_GROUP = 2;
        private const int GROUP_TYPE_UNIVERSAL_GROUP = 8;
        private const string GROUP_TYPE_PROPERTY = "groupType";

        /// <summary>
        /// GetUsersDataset uses this cap when the caller passes a maxRecords below 1.
        /// </summary>
        private const int MAX_SEARCH_RECORDS = 500;

        #endregion Data

        #region Win32
        /// <summary>
        /// Returns zero on failure; SetLastError lets the Win32Exception thrown by
        /// GetWindowsPrincipal pick up the error code.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int LogonUser(
                string lpszUsername,
                string lpszDomain,
                string lpszPassword,
                int dwLogonType,
                int dwLogonProvider,
                ref IntPtr phToken);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int DuplicateToken(IntPtr ExistingTokenHandle,
            int ImpersonationLevel,
            ref IntPtr DuplicateTokenHandle);

        /// <summary>
        /// Releases the logon token once the WindowsIdentity has been built.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);
        #endregion

        #region Constructor / Destructor
        public NTUserManager(NTUserManagerConfig config)
            : base(DEFAULT_FRIENDLY_NAME, config)
        {
        }
        #endregion

        #region Role CRUD
        protected override void CreateUserRole(string userKey, string roleKey, string domain)
        {
            throw new NotImplementedException();
        }

        protected override void DeleteUserRole(string userKey, string roleKey, string domain)
        {
            throw new NotImplementedException();
        }

        protected override void SaveUserRole(string userKey, string roleKey)
        {
            throw new NotImplementedException();
        }

        protected override void DeleteRole(string roleKey, string domain)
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
        #endregion

        #region User CRUD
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

        protected override User LoadUser(JabberID jid)
        {
            throw new NotImplementedException();
        }

        protected override User LoadUser(string userKey)
        {
            throw new NotImplementedException();
        }

        protected override Role LoadRole(string roleKey)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region AuthUser

        public override IPrincipal AuthUserPlain(JabberID userID, string password)
        {
            // Only the user-name part of the JID is sent, with the domain taken from
            // configuration, so the JID's server plays no part in the logon; a wrong password
            // surfaces as an exception, not a null principal.
            return GetWindowsPrincipal(userID.UserName, Configuration.AuthDomain, password, WindowsLogonProviderEnum.LOGON32_PROVIDER_WINNT40);
        }

        public static WindowsPrincipal GetWindowsPrincipal(string userName, string domain, string password, WindowsLogonProviderEnum logonProvider)
        {
            IntPtr tokenHandle = IntPtr.Zero;
            // Call LogonUser to attempt to authenticate the password with Windows Security.
            // If it fails, the user is declared un-authentic
        
            if (LogonUser(userName, domain, password, (int)WindowsLogonTypeEnum.LOGON32_LOGON_NETWORK, (int)logonProvider, ref tokenHandle) == 0)
            {
                // The parameterless Win32Exception reads the last Win32 error, so it must be
                // thrown straight after the failed call with nothing in between.
                throw new System.ComponentModel.Win32Exception();
            }

            WindowsIdentity id;
            try
            {
                // The identity is built from a network logon token, takes "xmpp" as its
                // authentication type and is marked as authenticated.
                id = new WindowsIdentity(tokenHandle, "xmpp", WindowsAccountType.Normal, true);
            }
            finally
            {
                // The handle is closed in finally whether or not the WindowsIdentity constructor
                // succeeds, so a failing constructor does not leave it open.
                CloseHandle(tokenHandle);
            }
            return new WindowsPrincipal(id);

        }
        #endregion

        #region Major Base Methods

        private string[] GetAllRoles(bool prependDomain)
        {
            ArrayList rolesList = new ArrayList();
            string adPath = "WinNT://" + Configuration.AuthDomain;
            DirectoryEntry de = new DirectoryEntry(adPath);
            // The schema filter limits the enumerated children to group objects.
            de.Children.SchemaFilter.Clear();
            de.Children.SchemaFilter.Add("group");

            bool localHostGroups = Configuration.AuthDomain.Equals(".");
            int groupType = 0;
            foreach (DirectoryEntry child in de.Children)
            {
                if (localHostGroups)
                {
                    if (prependDomain)
                    {
                        rolesList.Add(String.Format(@"BUILTIN\{0}", child.Name));
                    }
                    else
                    {
                        rolesList.Add(child.Name);
                    }
                }
                else
                {
                    // A domain group with no groupType property is skipped.
                    if (child.Properties.Contains(GROUP_TYPE_PROPERTY))
                    {
                        groupType = Convert.ToInt32(child.Properties[GROUP_TYPE_PROPERTY].Value);
                        if ((groupType == GROUP_TYPE_ACCOUNT_GROUP) ||
                            (groupType == GROUP_TYPE_UNIVERSAL_GROUP))
                        {
                            if (prependDomain)
                            {
                                rolesList.Add(String.Format(@"{0}\{1}", Configuration.AuthDomain, child.Name));
                            }
                            else
                            {
                                rolesList.Add(child.Name);
                            }
                        }
                    }
                }
            }

            // With no matching groups the result is an empty string array, not null.
            return (string[])rolesList.ToArray(typeof(string));
        }

        protected override string[] ReadAllRoles()
        {
            // Roles read through the base class always carry the domain or BUILTIN prefix.
            return GetAllRoles(true);
        }
        #endregion

        #region More Major Base Extension methods

        public override int ManagedGroupItemRoleTypeId
        {
            get { return Constants.ManagedGroupMemberType_ActiveDirectoryRole; }
        }

        public override int ManagedGroupOwnerRoleTypeId
        {
            get { return Constants.ManagedGroupOwnerType_ActiveDirectoryRole; }
        }

        /// <summary>
        /// The jid and DisplayName names match the two columns GetUsersDataset fills, and GetUsers
        /// passes both to DataResultHelper.Parse together.
        /// </summary>
        public override Raldatro.DrareTro.Core.Extensions.Data.DataFields GetUserFieldDefinitions()
        {
            return new Raldatro.DrareTro.Core.Extensions.Data.DataFields() 
            { 
                {Raldatro.DrareTro.Core.Extensions.Data.DataFieldTypeEnum.FieldType_JNI, "jid", false, "User ID"},
                {Raldatro.DrareTro.Core.Extensions.Data.DataFieldTypeEnum.FieldType_Text_Single, "DisplayName", false, "Full Name"}
            };
        }

        public override Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult GetUsers(SessionManager sm, Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit submitForm, long requestingSocketID, string searchDomain, int maxRecords, int pageSize, int pageNumber)
        {
            // The DataSet is disposed in finally once parsed, whether or not Parse throws.
            DataSet data = GetUsersDataset(sm, submitForm, requestingSocketID, searchDomain, maxRecords, pageSize, pageNumber);
            try
            {
                return Raldatro.DrareTro.Administration.Data.DataResultHelper.Parse(data, GetUserFieldDefinitions());
            }
            finally
            {
                data.Dispose();
            }
        }

        private StringCollection GetAllUsersWithADSI()
        {
            StringCollection allUsers = new StringCollection();
            string adPath = "WinNT://" + Configuration.AuthDomain;
            DirectoryEntry de = new DirectoryEntry(adPath);
            try
            {
                de.Children.SchemaFilter.Clear();
                de.Children.SchemaFilter.Add("user");

                foreach (DirectoryEntry child in de.Children)
                {
                    allUsers.Add(child.Name);
                }
            }
            finally
            {
                de.Dispose();
            }

            return allUsers;
        }

        public override DataSet GetUsersDataset(SessionManager sm, Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit submitForm, long requestingSocketID, string searchDomain, int maxRecords, int pageSize, int pageNumber)
        {
            StringCollection allUsers = null;
            // A non-empty role limits the candidates to that group's members; an absent role field
            // or the empty "All" option lists every user through ADSI.
            if (submitForm.Fields.Contains("role"))
            {
                // lets check some of these queries, dont just return everything (since i dont have the FTW Dll's to count the users, grr)
                string roleFilter = Convert.ToString(submitForm.Fields["role"].Value);
                if (roleFilter != null && !roleFilter.Equals(string.Empty))
                {
                    // "." selects local-group membership; any other domain selects domain-group
                    // membership.
                    if (Configuration.AuthDomain.Equals("."))
                    {
                        allUsers = LanManagerWrapper.GetMembersOfLocalGroup(null, roleFilter);
                    }
                    else
                    {
                        allUsers = LanManagerWrapper.GetMembersOfGroup(null, roleFilter);
                    }
                }
                else
                {
                    allUsers = GetAllUsersWithADSI();
                }
            }
            else
            {
                allUsers = GetAllUsersWithADSI();
            }

            #region Setup our records to returm
            // A maxRecords of 0 or below falls back to 500.
            if (maxRecords < 1)
            {
                maxRecords = MAX_SEARCH_RECORDS;
            }
            DataSet newDataSet = new DataSet();
            newDataSet.Tables.Add(new DataTable("Users"));
            newDataSet.Tables[0].Columns.Add("jid");
            newDataSet.Tables[0].Columns.Add("DisplayName");

            string userNameFilter = String.Empty;
            bool returnAll = false;
            // If the userName field is absent, the filter stays empty and returnAll stays false,
            // but an empty regex matches every name, so all users pass; blank or whitespace input
            // sets returnAll and skips the regex.
            if (submitForm.Fields.Contains("userName"))
            {
                userNameFilter = Convert.ToString(submitForm.Fields["userName"].Value);
                if (userNameFilter.Trim().Equals(String.Empty))
                {
                    returnAll = true;
                }
            }

            Regex filterRegex = null;
            if (!returnAll)
            {
                // The search text is a case-insensitive regular expression matched anywhere in the
                // name, so "ad" matches both "Admin" and "Gadget", and characters such as . or *
                // keep their regex meaning.
                filterRegex = new Regex(userNameFilter, RegexOptions.IgnoreCase);
            }
            #endregion

            int userCount = 0;
            foreach (string userName in allUsers)
            {
                // Counts only the rows added, so the cap stops the loop once maxRecords rows exist.
                try
                {
                    // The JID is built before the filter check, so a name that cannot form a
                    // JabberID throws StringPrepException and is dropped by the catch below,
                    // whatever the filter.
                    JabberID fullUserJID = new JabberID(userName, searchDomain, string.Empty);

                    if (returnAll || filterRegex.IsMatch(userName))
                    {
                        string friendlyName = String.Empty;
                        User user;
                        // The friendly name comes from TryGetUser; when that reports no user, the
                        // DisplayName column holds an empty string.
                        if (TryGetUser(User.MakeKey(fullUserJID), out user))
                        {
                            friendlyName = user.FriendlyName;
                        }
                        newDataSet.Tables[0].Rows.Add(new object[] { fullUserJID.ToString(), friendlyName });
                        ++userCount;
                        // With maxRecords 2 and three matching names, the loop stops after adding
                        // the second row.
                        if (maxRecords > 0 && userCount >= maxRecords)
                        {
                            break;
                        }
                    }
                }
                catch (Raldatro.CoreLib.StringPrep.StringPrepException)
                {
                    // Username is not valid for JabberID
                }
            }

            return newDataSet;
        }

        public override Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm GetUserSearchForm(SessionManager sm, Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm dataForm, long requestingSocketID, string searchDomain)
        {
            // Generate list with local roles
            Raldatro.DrareTro.Core.Extensions.Data.ListOptions roleListOptions = new Raldatro.DrareTro.Core.Extensions.Data.ListOptions();
            // A null role array leaves only the All option, whose empty value makes
            // GetUsersDataset list every user.
            string[] roles = GetAllRoles();

            roleListOptions.Add("All", String.Empty);
            if (roles != null)
            {
                // Groups are shown in sorted order, and each option uses the group name as both
                // label and value; that value is the role GetUsersDataset passes to the
                // LanManagerWrapper membership lookup.
                Array.Sort(roles);
                int c = roles.Length;
                for (int i = 0; i < c; i++)
                {
                    string roleName = roles[i];
                    roleListOptions.Add(roleName, roleName);
                }
            }

            Raldatro.DrareTro.Core.Extensions.Data.Fields.ListSingleField roleListField = new Raldatro.DrareTro.Core.Extensions.Data.Fields.ListSingleField("NT Group", "role", false, String.Empty, roleListOptions, "Search for Users in a NT Group");
            Raldatro.DrareTro.Core.Extensions.Data.Fields.TextSingleField userNameField = new Raldatro.DrareTro.Core.Extensions.Data.Fields.TextSingleField("User Name", "userName", false, String.Empty, "User Name to Search for. You may enter all or part of the person's user name.");

            // Both fields are added to the object returned by Clone, not to dataForm itself.
            Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm df = (Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm)dataForm.Clone();
            df.Fields.Add(roleListField);
            df.Fields.Add(userNameField);
            return df;

        }

        public override DataSet GetUserDataset(JabberID userID)
        {
            DataSet newDataSet = new DataSet("User Search");
            newDataSet.Tables.Add(new DataTable("Users"));
            newDataSet.Tables[0].Columns.Add("jid");
            newDataSet.Tables[0].Columns.Add("DisplayName");

            // Perform search against the local server system
            string retrievedDisplayName = String.Empty;

            // The local and domain paths differ only in which LanManagerWrapper call fetches the
            // display name.
            if (Configuration.AuthDomain == ".")
            {
                retrievedDisplayName = LanManagerWrapper.GetLocalUserDisplayName(null, userID.UserName);
            }
            else
            {
                retrievedDisplayName = LanManagerWrapper.GetUserDisplayName(null, userID.UserName);
            }

            // A null display name leaves the table with no rows, so the caller sees an empty
            // result rather than a row with a blank name.
            if (retrievedDisplayName != null)
            {
                newDataSet.Tables[0].Rows.Add(new object[] { userID.ToString(), retrievedDisplayName });
            }

            return newDataSet;
        }
        #endregion

        #region More Major Methods

        protected override User BuildUserData(JabberID userID)
        {
            string friendlyName = String.Empty;

            if (Configuration.AuthDomain == ".")
            {
                friendlyName = LanManagerWrapper.GetLocalUserDisplayName(null, userID.UserName);
            }
            else
            {
                friendlyName = LanManagerWrapper.GetUserDisplayName(null, userID.UserName);
            }

            User user = new User(userID);

            // A null or empty display name leaves FriendlyName as the User constructor set it.
            if (!string.IsNullOrEmpty(friendlyName))
            {
                user.FriendlyName = friendlyName;
            }

            return user;
        }

        /// <summary>
        /// Each group member becomes a JabberID on the given domain with no resource, then a User
        /// from BuildUserData, stored under its Key; this costs one display-name lookup per member.
        /// </summary>
        protected override RoleUsers LoadRoleUsers(string roleKey, string domain)
        {
            RoleUsers roleUsers = new RoleUsers(roleKey);

            StringCollection users = null;
            if (Configuration.AuthDomain == ".")
            {
                users = LanManagerWrapper.GetMembersOfLocalGroup(null, roleKey);
            }
            else
            {
                users = LanManagerWrapper.GetMembersOfGroup(null, roleKey);
            }

            foreach (string userName in users)
            {
                JabberID userID = new JabberID(userName, domain, String.Empty);
                User user = BuildUserData(userID);
                if (user != null)
                {
                    roleUsers.Users.Add(user.Key, user);
                }
            }

            return roleUsers;
        }

        /// <summary>
        /// Loads all the Roles that this user has.
        /// </summary>
        protected override UserRoles LoadUserRoles(string userKey, string domain)
        {
            // The userKey is parsed into a JabberID, and its user name drives the group lookup.
            return LoadUserRoles(new JabberID(userKey));
        }

        protected UserRoles LoadUserRoles(JabberID userID)
        {
            UserRoles userRoles = new UserRoles();
            StringCollection groups = null;

            if (Configuration.AuthDomain == ".")
            {
                groups = LanManagerWrapper.GetUserLocalGroups(null, userID.UserName);
            }
            else
            {
                groups = LanManagerWrapper.GetUserGroups(null, userID.UserName);
            }

            foreach (string groupName in groups)
            {
                // Each group becomes a Role on the user's server, stored under Role.Key.
                Role role = new Role(groupName, userID.Server);
                userRoles.Roles.Add(role.Key, role);
            }

            return userRoles;
        }
        #endregion

        /// <summary>
        /// Hides the base Configuration behind the concrete type so AuthDomain is reachable; the
        /// constructor takes an NTUserManagerConfig, so the as-cast yields that object.
        /// </summary>
        protected new NTUserManagerConfig Configuration
        {
            get
            {
                return base.Configuration as NTUserManagerConfig;
            }
        }

    }
}
