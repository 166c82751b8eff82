/*
 * Adapts ASP.NET membership and role providers to the server's user manager. Both providers are
 * looked up by the configured provider name on each access; a missing one is traced and raised as
 * SystemException. Plain authentication and principal construction validate or trust the user,
 * load the provider's roles, pass them through AppendAllUsersRole and mark the identity
 * authenticated. User creation, role membership changes and role listings go to the providers,
 * which convert between JIDs and provider user names by escaping and unescaping the node. Direct
 * load, save and delete of users and roles throw NotSupportedException.
 */
using System;
using System.Web.Security;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Security.Principal;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    [Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Warning)]
    public class MembershipProviderAdapter : UserManager
    {
        private const string DEFAULT_FRIENDLY_NAME = "Asp.Net Membership Provider Adapter";

        public MembershipProviderAdapter(MembershipProviderAdapterConfig config)
            : base(DEFAULT_FRIENDLY_NAME, config)
        {
        }

        /// <summary>
        /// Resolved afresh on each read from the static Membership.Providers collection, whose
        /// indexer gives null for an unknown name; that null is turned into an exception here.
        /// </summary>
        private MembershipProvider MembershipProviderForDomain
        {
            get
            {
                MembershipProvider provider =
                    System.Web.Security.Membership.Providers[Configuration.MembershipProviderName];

                if (provider == null)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceError(GetType(),
                                          "Membership Provider '{0}' not found",
                                          Configuration.MembershipProviderName);
                    }

                    throw new SystemException(string.Format(
                                                  "Membership Provider '{0}' Not Found",
                                                  Configuration.MembershipProviderName));
                }

                return provider;
            }
        }

        /// <summary>
        /// Looked up in Roles.Providers under the same MembershipProviderName as the membership
        /// provider, so both must be registered under that one name.
        /// </summary>
        private RoleProvider RoleProviderForDomain
        {
            get
            {
                RoleProvider provider =
                    System.Web.Security.Roles.Providers[Configuration.MembershipProviderName];

                if (provider == null)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceError(GetType(),
                                          "Role Provider '{0}' not found",
                                          Configuration.MembershipProviderName);
                    }

                    throw new SystemException(string.Format(
                                                  "Role Provider '{0}' Not Found",
                                                  Configuration.MembershipProviderName));
                }

                return provider;
            }
        }

        /// <summary>
        /// Each persistence override from here through LoadRole throws NotSupportedException.
        /// </summary>
        protected override void DeleteUserRole(string userKey, string roleKey, string domain)
        {
            throw new NotSupportedException();
        }

        protected override void SaveUserRole(string userKey, string roleKey)
        {
            throw new NotSupportedException();
        }

        protected override void DeleteRole(string roleKey, string domain)
        {
            throw new NotSupportedException();
        }

        protected override void CreateRole(Role role)
        {
            throw new NotSupportedException();
        }

        protected override void SaveRole(Role role)
        {
            throw new NotSupportedException();
        }

        protected override void DeleteUser(string userKey)
        {
            throw new NotSupportedException();
        }

        protected override void SaveUser(User user)
        {
            throw new NotSupportedException();
        }

        protected override User LoadUser(JabberID jid)
        {
            throw new NotSupportedException();
        }

        protected override User LoadUser(string userKey)
        {
            throw new NotSupportedException();
        }

        protected override Role LoadRole(string roleKey)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// The provider gets only the unescaped JID node as user name, not the domain or resource.
        /// The principal is returned even when validation fails, but then it has no roles and its
        /// identity is not marked authenticated.
        /// </summary>
        public override System.Security.Principal.IPrincipal AuthUserPlain(JabberID userID,
                                                                          string password)
        {
            DrareTroIdentity identity = new DrareTroIdentity(userID);
            DrareTroPrincipal principal = new DrareTroPrincipal(identity);

            string userName = JabberID.UnescapeNode(userID.UserName);

            if (MembershipProviderForDomain.ValidateUser(userName, password))
            {
                string[] roles = RoleProviderForDomain.GetRolesForUser(userName);

                AppendAllUsersRole(ref roles);

                principal.AddRoles(roles);

                identity.SetAuthenticated();
            }

            return principal;
        }

        /// <summary>
        /// Takes the caller's flag as given. When it is true, roles are loaded and the identity is
        /// marked authenticated with no password check; when it is false, the principal carries
        /// only the JID.
        /// </summary>
        public override System.Security.Principal.IPrincipal GetPrincipal(JabberID userID, bool authenticated)
        {
            DrareTroIdentity identity = new DrareTroIdentity(userID);
            DrareTroPrincipal principal = new DrareTroPrincipal(identity);

            if (authenticated)
            {
                string[] roles = RoleProviderForDomain.GetRolesForUser(JabberID.UnescapeNode(userID.UserName));

                AppendAllUsersRole(ref roles);

                principal.AddRoles(roles);

                identity.SetAuthenticated();
            }

            return principal;
        }

        protected override string[] ReadAllRoles()
        {
            return RoleProviderForDomain.GetAllRoles();
        }

        /// <summary>
        /// The key is parsed as a JID, and only its unescaped node reaches the role provider.
        /// </summary>
        protected override void CreateUserRole(string userKey, string roleKey, string domain)
        {
            JabberID jid = new JabberID(userKey);

            CreateUserRole(jid, roleKey);
        }

        /// <summary>
        /// Adds one user to one role through the provider's bulk call, using single-element arrays.
        /// </summary>
        public void CreateUserRole(JabberID userID, string roleKey)
        {
            RoleProvider provider = RoleProviderForDomain;

            string[] usernames = new string[] { JabberID.UnescapeNode(userID.UserName) };
            string[] roles = new string[] { roleKey };

            provider.AddUsersToRoles(usernames, roles);

        }

        public override void RemoveRoleFromUser(JabberID userID, string roleName)
        {
            RoleProvider provider = RoleProviderForDomain;

            string[] usernames = new string[] { JabberID.UnescapeNode(userID.UserName) };
            string[] roles = new string[] { roleName };

            provider.RemoveUsersFromRoles(usernames, roles);
        }

        protected override UserRoles LoadUserRoles(string userKey, string domain)
        {
            JabberID userID = new JabberID(userKey);

            return LoadUserRoles(userID);
        }

        /// <summary>
        /// Each provider role name becomes a Role scoped to the JID's server and is added under
        /// that Role's Key.
        /// </summary>
        protected UserRoles LoadUserRoles(JabberID userID)
        {
            UserRoles userRoles = new UserRoles(User.MakeKey(userID));

            string[] roles = RoleProviderForDomain.GetRolesForUser(JabberID.UnescapeNode(userID.UserName));

            Role role;

            foreach (string roleName in roles)
            {
                role = new Role(roleName, userID.Server);
                userRoles.Roles.Add(role.Key, role);
            }

            return userRoles;
        }

        /// <summary>
        /// The role key goes straight to the provider as the role name. Each returned user name is
        /// escaped into a JID node on the given domain with an empty resource: user 'ann' in domain
        /// 'example.org' gives node 'ann' and server 'example.org'.
        /// </summary>
        protected override RoleUsers LoadRoleUsers(string roleKey, string domain)
        {
            RoleUsers roleUsers = new RoleUsers(roleKey);

            string[] users = RoleProviderForDomain.GetUsersInRole(roleKey);

            JabberID jid;
            User user;

            foreach (string username in users)
            {
                jid = new JabberID(JabberID.EscapeNode(username), domain, string.Empty);
                user = new User(jid);

                roleUsers.Users.Add(user.Key, user);

            }

            return roleUsers;
        }

        protected override void CreateUser(User user)
        {
            CreateUser(user.JID, user.Password);
        }

        /// <summary>
        /// With UserNameIsEmail set, the unescaped node is also passed as the email address;
        /// otherwise the bare JID string is. Accounts are created approved, with no password
        /// question or answer, and with a fresh Guid as provider key.
        /// </summary>
        public void CreateUser(JabberID userID, string password)
        {
            MembershipProvider provider = MembershipProviderForDomain;

            MembershipCreateStatus status;

            if (Configuration.UserNameIsEmail)
            {
                provider.CreateUser(JabberID.UnescapeNode(userID.UserName),
                                          password,
                                          JabberID.UnescapeNode(userID.UserName),
                                          null,
                                          null,
                                          true,
                                          Guid.NewGuid(),
                                          out status);
            }
            else
            {
                provider.CreateUser(JabberID.UnescapeNode(userID.UserName),
                                          password,
                                          userID.ToBareString(),
                                          null,
                                          null,
                                          true,
                                          Guid.NewGuid(),
                                          out status);                
            }

            // Two statuses get their own messages; any status other than Success throws
            // MaintainUserException carrying the status name.
            switch (status)
            {
                case MembershipCreateStatus.DuplicateUserName:
                    throw new MaintainUserException("The specified user name is already in use");

                case MembershipCreateStatus.InvalidPassword:
                    throw new MaintainUserException("Password is not acceptable");

                case MembershipCreateStatus.Success:
                    break;

                default:
                    throw new MaintainUserException(status.ToString());
            }
        }

        /// <summary>
        /// Casts the base configuration with 'as', so a configuration of any other type yields
        /// null.
        /// </summary>
        protected MembershipProviderAdapterConfig Configuration
        {
            get { return base.Configuration as MembershipProviderAdapterConfig; }
        }
    }
}
