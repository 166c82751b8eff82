/*
 * Authenticates XMPP users through a Facebook session and answers user, role and directory queries
 * from the server's data tables. AuthUserCustom builds a desktop FacebookService from the session
 * state passed in and asks it for the user's info. It grants an authenticated principal only when
 * that id maps to the requested JID. GetPrincipal and LoadUserRoles take role names from
 * XMPPUserRole rows through GetUserRolesAsArray, and user searches turn submitted form fields into
 * one of several paged Users queries.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data;

using System.Drawing;
using System.Security.Principal;

using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Core.IQ.vCard;

using Raldatro.DrareTro.Administration.Data;

using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

using Raldatro.DrareTro.Server.ServerCore.Security.Principal;
using Raldatro.DrareTro.Server.ServerCore.SASL;

using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Facebook.Components;

#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    public class FacebookUserManager : UserManager
    {
        #region constants

        const string
            DEFAULT_FRIENDLY_NAME = "Facebook User Manager";

        /// <summary>
        /// Application key given to each FacebookService that AuthUserCustom builds.
        /// </summary>
        public const string 
            FacebookApplicationKey = "YOUR_FACEBOOK_APPLICATION_KEY",
            FacebookApplicationSecret = "YOUR_FACEBOOK_APPLICATION_SECRET";

        #endregion constants

        #region constructor

        public FacebookUserManager(FacebookUserManagerConfig config)
            :
            base(DEFAULT_FRIENDLY_NAME, config)
        {
        }

        #endregion constructor

        #region function overrides relevant to this class
        /// <summary>
        /// Reports false to the base UserManager, so it treats vCard updates as not allowed for
        /// these users.
        /// </summary>
        public override Boolean AllowVCardUpdates
        {
            get { return false; }
        }
        #endregion function overrides relevant to this class
        #region UserManager overrides

        /// <summary>
        /// Builds the bare JID user@realm (empty resource) and reads its gateway user record. It
        /// returns the stored HashPassword column of the first row, or String.Empty when no row
        /// matches.
        /// </summary>
        public override string GetDigestMD5AuthHashAsHexString(string user, string realm)
        {
            JabberID jidFromUser = new JabberID(user, realm, string.Empty);
            using (DataSet ds = Raldatro.DrareTro.Server.ServerCore.Data.GatewayXMPPUsers.ReadGatewayXMPPUserByID(jidFromUser.ToString()))
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return Convert.ToString(ds.Tables[0].Rows[0]["HashPassword"]);
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public override IPrincipal GetPrincipal(JabberID userID, bool authenticated)
        {
            DrareTroIdentity id = new DrareTroIdentity(userID);
            DrareTroPrincipal principal = new DrareTroPrincipal(id);            
            // Roles are read only for authenticated principals, and the identity is marked
            // authenticated only after they are added; an unauthenticated principal carries no
            // roles.
            if (authenticated)
            {
                using (DataSet roleDS = GetUserRolesDataset(userID))
                {
                    string[] roles = GetUserRolesAsArray(roleDS);
                    principal.AddRoles(roles);
                }
                id.SetAuthenticated();
            }
            return principal;
        }

        public override IPrincipal AuthUserCustom(JabberID userID, AuthNegotiator negotiator, object state)
        {
            // The state object must be a FacebookUserState holding the session's secret, session
            // key and user id.
            FacebookUserState fbState = state as FacebookUserState;

            FacebookService api = new FacebookService
            {
                ApplicationKey = FacebookApplicationKey,
                IsDesktopApplication = true,

                Secret = fbState.Secret,
                SessionKey = fbState.SessionKey,
                UserId = fbState.UserId
            };

            // Asks Facebook for the session's user info; the returned id is what decides the JID
            // check below.
            var info = api.GetUserInfo();
            // Only the session's own user is authenticated, under the JID its id maps to.
            if (!new JabberID(info.UserId, userID.Server, string.Empty).Equals(userID))
            {
                return null;
            }

            // Unlike GetPrincipal, no roles are loaded onto this principal.
            DrareTroIdentity id = new DrareTroIdentity(userID);
            DrareTroPrincipal principal = new DrareTroPrincipal(id);
            id.SetAuthenticated();
            return principal;
        }
        #endregion UserManager overrides 
        #region implementation of virtual functions

        private Raldatro.DrareTro.Core.IQ.vCard.VCard
            CreateVCard(JabberID jid, User user)
        {
            VCard vCard = new VCard();
            vCard.JabberID = jid;

            return vCard;
        }

        /// <summary>
        /// Scales an image to fit the target size while keeping its aspect ratio; an image already
        /// at the target size is returned unchanged. Example: a 400x200 image with a 100x100 target
        /// has ratio 2, so width stays 100 and height becomes 100/2 = 50. A 200x400 image has ratio
        /// 0.5, giving width 50 and height 100. A square image takes the else branch and gets the
        /// full target size.
        /// </summary>
        public static Image GetThumb(Size targetSize, Image img)
        {
            if (targetSize == img.Size)
            {
                return img;
            }

            decimal 
                ratio = (decimal)img.Width / (decimal)img.Height;

            int 
                ourWidth = targetSize.Width, 
                ourHeight = targetSize.Height;

            bool 
                adjustHeight = ratio > 1;

            if (adjustHeight)
            {
                ourWidth = targetSize.Width;
                ourHeight = Convert.ToInt32((decimal)targetSize.Height / ratio);
            }
            else
            {
                ourWidth = Convert.ToInt32(ratio * (decimal)targetSize.Width);
                ourHeight = targetSize.Height;
            }

            return img.GetThumbnailImage(ourWidth, ourHeight, DummyAbortHandler, IntPtr.Zero);
        }

        /// <summary>
        /// Supplies the abort callback that GetThumbnailImage takes; returning false never asks it
        /// to stop.
        /// </summary>
        static bool DummyAbortHandler()
        {
            return false;
        }
        #endregion implementation of virtual functions
        #region private function overrides

        /// <summary>
        /// Collects every role type name defined for the configured XMPP domain, one per row of the
        /// first table.
        /// </summary>
        protected override string[] ReadAllRoles()
        {
            List<string> resultList = new List<string>();
            
            using(DataSet roleDS = Raldatro.DrareTro.Server.ServerCore.Data.Types.ReadRoleTypesByDomain(Configuration.XMPPDomain))
            {
                foreach (DataRow dr in roleDS.Tables[0].Rows)
                {
                    resultList.Add(Convert.ToString(dr["RoleTypeName"]));
                }
                return resultList.ToArray();
            }
        }


        /// <summary>
        /// Builds the User from the key parsed as a JID, with no data lookup.
        /// </summary>
        protected override User LoadUser(string userKey)
        {
            return new User(new JabberID(userKey));
        }

        protected override User LoadUser(JabberID jid)
        {
            return new User(jid);
        }

        protected override void SaveUser(User user)
        {
            throw new NotImplementedException();
        }

        protected override void CreateUser(User user)
        {
            throw new NotImplementedException();
        }

        protected override void DeleteUser(string userKey)
        {
            throw new NotImplementedException();
        }

        protected override void SaveRole(Role role)
        {
            throw new NotImplementedException();
        }

        protected override void CreateRole(Role role)
        {
            throw new NotImplementedException();
        }

        protected override void DeleteRole(string roleKey, string domain)
        {
            throw new NotImplementedException();
        }

        protected override void SaveUserRole(string userKey, string roleKey)
        {
            throw new NotImplementedException();
        }

        protected override void CreateUserRole(string userKey, string roleKey, string domain)
        {
            throw new NotImplementedException();
        }

        protected override void DeleteUserRole(string userKey, string roleKey, string domain)
        {
            throw new NotImplementedException();
        }
        #endregion private function overrides
      
        #region public access to internal functions

        /// <summary>
        /// Get users
        /// </summary>
        public override DataResult GetUsers(SessionManager sm, DataSubmit submitForm, long requestingSocketID, string searchDomain, int maxRecords, int pageSize, int pageNumber)
        {
            using (DataSet ds = GetUsersDataset(sm, submitForm, requestingSocketID, searchDomain, maxRecords, pageSize, pageNumber))
            {
                return DataResultHelper.Parse(ds, GetUserFieldDefinitions());
            }
        }

        /// <summary>
        ///  Get users dataset
        /// </summary>
        public override DataSet GetUsersDataset(SessionManager sm, DataSubmit submitForm, long requestingSocketID, 
            string searchDomain, int maxRecords, int pageSize,int pageNumber)
        {
            string roleStr = string.Empty;
            int role = 0;
            string userName = string.Empty;
            // Only the "role" and "userName" fields are read; if a field appears twice, the last
            // value wins.
            foreach (DataField field in submitForm.Fields)
            {
                if (field.Var.Equals("role"))
                {
                    roleStr = Convert.ToString(field.Value);
                }
                if (field.Var.Equals("userName"))
                {
                    userName = Convert.ToString(field.Value);
                }
            }
            // A role that does not parse leaves role at 0, which selects the queries without a
            // role filter.
            if (Int32.TryParse(roleStr, out role))
            {
                role = Convert.ToInt32(roleStr);
            }
            // Turns the user's * wildcards into SQL-style % and wraps the name for a contains
            // match. Example: "jo*n" becomes "%jo%n%".
            userName = userName.Replace("*", "%");
            userName = "%" + userName + "%";
            DataSet dataSet = null;

            if (role > 0 && userName != string.Empty)
            {
                dataSet = Data.Users.ReadUsersByDomainNodeRoleType(searchDomain, userName, role, maxRecords, pageSize, pageNumber);
            }
            else if (role > 0)
            {
                dataSet = Data.Users.ReadUsersByDomainNodeRoleType(searchDomain, "%", role, maxRecords, pageSize, pageNumber); 
            }
            else if (userName != string.Empty)
            {
                dataSet = Data.Users.ReadUsersByDomainNode(searchDomain, userName, maxRecords, pageSize, pageNumber);
            }
            else
            {
                dataSet = Data.Users.ReadUsersByDomain(searchDomain, maxRecords, pageSize, pageNumber);
            }
            // Callers see the user's JID under the column name "jid" rather than "UserJID".
            dataSet.Tables[0].Columns["UserJID"].ColumnName = "jid";
            
            return dataSet;
        }

        /// <summary>
        ///  Get user dataset
        /// </summary>
        public override DataSet GetUserDataset(JabberID userID)
        {
            return Data.Users.ReadUserByID(userID.ToString());
        }

        #endregion public access to internal functions

        #region helper functions that change state

        /// <summary>
        /// Loads the roles held by one user and stamps each Role with the given domain before
        /// storing it under its key.
        /// </summary>
        protected override UserRoles LoadUserRoles(string userKey, string domain)
        {
            UserRoles userRolesToReturn = new UserRoles(userKey);
            using (DataSet roleDS = Raldatro.DrareTro.Server.ServerCore.Data.XMPPUserRoles.ReadXMPPUserRolesByUserJID(userKey))
            {
                string[]
                    roles = GetUserRolesAsArray(roleDS);
                // i holds the array length and j walks from 0 up to it.
                for (int i = roles.Length, j = 0; j < i; j++)
                {
                    Role r = GetRole(roles[j]);
                    r.Domain = domain;                    
                    userRolesToReturn.Roles.Add(r.Key, r);
                }
            }

            return userRolesToReturn;
        }

        /// <summary>
        /// Expects the dataset to carry an "XMPPUserRole" table and throws ArgumentException
        /// otherwise. It passes the array by ref to AppendAllUsersRole, so the returned array may
        /// be a different instance from the one built here.
        /// </summary>
        private string[] GetUserRolesAsArray(DataSet ds)
        {
            if (!ds.Tables.Contains("XMPPUserRole"))
            {
                throw new System.ArgumentException("User Roles Table missing from dataset");
            }
            List<string>
            roleList = new List<string>();

            foreach (DataRow dr in ds.Tables["XMPPUserRole"].Rows)
            {
                roleList.Add(dr["RoleTypeName"].ToString());
            }
            string[]
                result = roleList.ToArray();
            AppendAllUsersRole(ref result);
            return result;
        }
        /// <summary>
        /// Loads every user holding a role in the given domain, resolving each row's UserJID
        /// through GetUser and storing the user under its key.
        /// </summary>
        protected override RoleUsers LoadRoleUsers(string roleKey, string domain)
        {
            RoleUsers loadedRoleUsers = new RoleUsers(roleKey);
            using (DataSet roleDS = Raldatro.DrareTro.Server.ServerCore.Data.XMPPUserRoles.ReadXMPPUserRolesByRoleTypeName(roleKey, domain))
            {
                string userKey;
                User u;
                foreach (DataRow dr in roleDS.Tables[0].Rows)
                {
                    userKey = Convert.ToString(dr["UserJID"]);
                    u = GetUser(userKey);
                    loadedRoleUsers.Users.Add(u.Key, u);
                }
            }
            return loadedRoleUsers;
        }
        #endregion helper functions that change state
        #region private properties

        /// <summary>
        /// Hides the base Configuration with the Facebook-specific type. The as-cast yields null if
        /// the base configuration is of another type.
        /// </summary>
        protected new FacebookUserManagerConfig Configuration
        {
            get { return base.Configuration as FacebookUserManagerConfig; }
        }
        #endregion private properties
    }
}
