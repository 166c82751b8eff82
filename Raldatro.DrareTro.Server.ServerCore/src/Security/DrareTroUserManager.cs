/*
 * Implements the server's user manager on top of database data-access classes, covering accounts,
 * passwords, roles, role membership, vCards and admin user search. Sign-in methods look up the
 * bare JID in the gateway user table, check a password or digest against the stored text password,
 * and on success fill a principal with the user's roles. That role list always comes from an
 * "XMPPUserRole" table and ends with the all-users role. Account creation and password changes
 * compute a DigestMD5 realm hash from user name, server and password and store it beside the text
 * password, and GetDigestMD5AuthHashAsHexString later returns that hash. User search reads filters
 * from a submitted form, picks one of several queries, and renames the UserJID column to "jid" so
 * that GetUserFieldDefinitions matches the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Xml;

using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Server.ServerCore.Security.Principal;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Administration.Data;
using Raldatro.DrareTro.Core.SASL.DigestMD5;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.IQ.vCard;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    // Methods in here use the UserManager API to manage user data that is mostly
    // contained in a database.

    /// <summary>
    /// User manager backed by the server database.
    /// </summary>
    [Traceable(TraceLevel.Debug)]
    public class DrareTroUserManager : UserManager
    {
        /// <summary>
        /// Friendly name handed to the base user manager by the constructor.
        /// </summary>
        private const string DEFAULT_FRIENDLY_NAME = "DrareTro User Manager";

        /// <summary>
        /// The configuration is passed to the base class unchanged, and the Configuration property
        /// below reads it back as this type.
        /// </summary>
        public DrareTroUserManager(DrareTroUserManagerConfig config)
            : base(DEFAULT_FRIENDLY_NAME, config)
        {
        }

        /// <summary>
        /// Resolves a user key to a User: if the lookup returns a row with a UserJID column, the
        /// user is built from the JID stored in the database; otherwise a plain User is made from
        /// the key itself, so an unknown key still yields an object rather than null.
        /// </summary>
        protected override User LoadUser(string userKey)
        {
            DataSet dataSet = GetUserDataset(userKey);

            if ((dataSet.Tables.Count > 0) && (dataSet.Tables[0].Rows.Count > 0)
                    && dataSet.Tables[0].Columns.Contains("UserJID"))
            {
                // Going through BuildUserData also routes the user through the base cache update;
                // the fallback below does not.
                return this.BuildUserData(new JabberID(System.Convert.ToString(dataSet.Tables[0].Rows[0]["UserJID"])));
            }
            else
            {
                return new User(new JabberID(userKey));
            }
        }

        protected override User LoadUser(JabberID jid)
        {
            // Converts the JID to the base class's key form so both overloads share one lookup
            // path.
            return LoadUser(User.MakeKey(jid));
        }

        protected override void SaveUser(User user)
        {
            // Only the password is persisted here; a null or empty password means nothing is
            // written.
            if (!string.IsNullOrEmpty(user.Password))
            {
                UpdateUserPassword(user.JID, user.Password);
            }
        }

        /// <summary>
        /// When true this User Manager supports Updating vCards.
        /// </summary>
        public override bool AllowVCardUpdates
        {
            get
            {
                // Always true, because GetVCard and SetVCard below read and write vCards in user
                // storage.
                return true;
            }
        }

        /// <summary>
        /// Returns a user's vCard for the specified jid.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public override VCard GetVCard(JabberID user)
        {
            // get the jid from the storage.
            using (DataSet storage = UserStorages.ReadUserStorageByUserJIDNamespace(user.JabberIDNoResource, vCardStorageTypeName))
            {
                // No stored vCard for the bare JID falls back to the base implementation's vCard.
                if (storage.Tables[0].Rows.Count == 0)
                {
                    return base.GetVCard(user);
                }

                // The stored XML is the element written by SetVCard, with vCard as the root
                // element in the vcard-temp namespace.
                string storageAsString = System.Convert.ToString(storage.Tables["UserStorage"].Rows[0]["StorageXML"]);

                XmlDocument xDoc = new XmlDocument();
                // LoadXml throws if the stored text is not well-formed XML.
                xDoc.LoadXml(storageAsString);

                VCard returnVCard = new VCard();

                // The vCard's fields are read from the root element of the stored document.
                returnVCard.SetProperties(xDoc.DocumentElement);

                return returnVCard;
            }
        }

        /// <summary>
        /// Sets a user's vCard for the specified jid.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="vCard"></param>
        public override void SetVCard(JabberID user, VCard vCard)
        {
            XmlDocument xDoc = new XmlDocument();

            // The root vCard element carries the vcard-temp namespace, which GetVCard later reads
            // back as DocumentElement.
            XmlElement vCardElement = xDoc.CreateElement("vCard", "vcard-temp");

            // The element must be attached to the document before the vCard writes its properties
            // into it.
            xDoc.AppendChild(vCardElement);

            // After this call OuterXml holds the whole vCard, and its length is stored beside it
            // as the storage size.
            vCard.GetProperties(vCardElement);

            // update storage with this user's newly built vCard
            UserStorages.SaveUserStorage(
                user.JabberIDNoResource,
                Constants.PublicStorageType,
                vCardStorageTypeName,
                vCardElement.OuterXml.Length,
                vCardElement.OuterXml);
        }

        /// <summary>
        /// Authenticates the specified user.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="password"></param>
        /// <returns></returns>        
        public override IPrincipal AuthUserPlain(JabberID userID, string password)
        {
            // The principal starts unauthenticated and without roles; it is returned that way when
            // no row matches or the password differs.
            DrareTroIdentity identity = new DrareTroIdentity(userID);
            DrareTroPrincipal principal = new DrareTroPrincipal(identity);

            // find user in database                                
            using (DataSet ds = GatewayXMPPUsers.ReadGatewayXMPPUserByID(userID.JabberIDNoResource))
            {
                // check to see if a record came back
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Ordinal, case-sensitive comparison of the supplied password with the stored
                    // TextPassword column.
                    if (String.Equals(password, System.Convert.ToString(ds.Tables[0].Rows[0]["TextPassword"])))
                    {
                        // The same dataset must contain the XMPPUserRole table, or
                        // GetUserRolesAsArray throws ArgumentException.
                        string[] roles = GetUserRolesAsArray(ds);

                        principal.AddRoles(roles);
                        // Roles are added before the identity is marked authenticated, so callers
                        // that see an authenticated identity also see its roles.
                        identity.SetAuthenticated();
                    }
                }

                // The principal is returned whether or not authentication succeeded; callers must
                // check the identity's authenticated state.
                return principal;
            }
        }

        /// <summary>
        /// Authenticates the specified user even if the connection doesnt use SASL.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="sessionID"></param>
        /// <param name="userDigest"></param>
        /// <returns></returns>        
        public override IPrincipal AuthUserNonSASLDigest(JabberID userID, string sessionID, Digest userDigest)
        {
            DrareTroIdentity identity = new DrareTroIdentity(userID);
            DrareTroPrincipal principal = new DrareTroPrincipal(identity);

            // find user in database                                
            using (DataSet ds = GatewayXMPPUsers.ReadGatewayXMPPUserByID(userID.JabberIDNoResource))
            {
                // check to see if a record came back
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The stored text password is needed because the digest is recomputed from it
                    // and the session ID the client used.
                    string plainTextPassword = System.Convert.ToString(ds.Tables[0].Rows[0]["TextPassword"]);

                    // For example, the same password with two different session IDs gives two
                    // different digests, so a digest from an earlier session does not match.
                    Digest generatedDigest = new Digest(plainTextPassword, sessionID);

                    // Both digest strings are lower-cased first, so hex text that differs only in
                    // letter case still matches.
                    if (string.Equals(generatedDigest.DigestValue.ToLower(), userDigest.DigestValue.ToLower()))
                    {
                        string[] roles = GetUserRolesAsArray(ds);

                        principal.AddRoles(roles);
                        identity.SetAuthenticated();
                    }
                }

                return principal;
            }
        }

        /// <summary>
        /// Returns the DigestMD5 authentication hash for the specified user and realm.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="realm"></param>
        /// <returns></returns>
        public override string GetDigestMD5AuthHashAsHexString(string user, string realm)
        {
            // Builds the JID from user name and realm with an empty resource, which is the key
            // used for the gateway user lookup.
            JabberID userJID = new JabberID(user, realm, string.Empty);

            // find user in database                                
            using (DataSet ds = GatewayXMPPUsers.ReadGatewayXMPPUserByID(userJID.ToString()))
            {
                // check to see if a record came back
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Returns the hash stored by CreateUser or UpdateUserPassword, which both
                    // compute it from user name, server and password.
                    return System.Convert.ToString(ds.Tables[0].Rows[0]["HashPassword"]);
                }
                else
                {
                    // An unknown user gets an empty string rather than an exception.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the DrareTroPrincipal for the specified user.
        /// </summary>
        /// <param name="userID">The jid.</param>
        /// <param name="authenticated">Whether to authenticate the jid, or just return a DrareTroPrincipal that is not authenticated.</param>
        /// <returns></returns>        
        public override IPrincipal GetPrincipal(JabberID userID, bool authenticated)
        {
            // With authenticated false the principal carries no roles and the identity is left
            // unauthenticated.
            DrareTroIdentity identity = new DrareTroIdentity(userID);
            DrareTroPrincipal principal = new DrareTroPrincipal(identity);

            if (authenticated)
            {
                // get userroles from the database
                using (DataSet ds = this.GetUserRolesDataset(userID))
                {
                    // Requires the roles dataset to hold an XMPPUserRole table; the result also
                    // includes the all-users role.
                    string[] roles = GetUserRolesAsArray(ds);

                    principal.AddRoles(roles);
                }

                // No password check happens here; authentication is granted solely on the caller's
                // flag.
                identity.SetAuthenticated();
            }

            return principal;
        }

        /// <summary>
        /// Returns all the roles that this user manager can report on.
        /// </summary>        
        protected override string[] ReadAllRoles()
        {
            List<string> roles = new List<string>();

            // Roles are read only for the configured XMPP domain, not for any domain passed by a
            // caller.
            using (DataSet dataSet = Types.ReadRoleTypesByDomain(this.Configuration.XMPPDomain))
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    roles.Add(System.Convert.ToString(row["RoleTypeName"]));
                }

                return roles.ToArray();
            }
        }

        /// <summary>
        /// Creates a role.
        /// </summary>
        /// <param name="role"></param>
        protected override void CreateRole(Role role)
        {
            // Creates the role type first because the description row below needs its returned ID.
            int roleTypeID = Types.CreateRoleType(role.FriendlyName, role.Domain, true);

            // The description is stored only under the "en-us" culture key.
            Types.CreateRoleTypeDescription(roleTypeID, "en-us", role.Description);
        }

        /// <summary>
        /// Updates only the role's description; the name and domain serve as the lookup key and are
        /// not changed.
        /// </summary>
        protected override void SaveRole(Role role)
        {
            using (DataSet ds = Types.ReadRoleTypeByName(role.FriendlyName, role.Domain))
            {
                if (ds.Tables[0].Rows.Count == 0)
                {
                    // A role that was never created cannot be saved; CreateRole must run first.
                    throw (new MaintainUserException("Role does not exist"));
                }

                // Takes the ID from the first matching row and writes the "en-us" description
                // under it.
                Types.UpdateRoleTypeDescription(System.Convert.ToInt32(ds.Tables[0].Rows[0]["RoleTypeID"]), "en-us", role.Description);
            }
        }

        protected override void SaveUserRole(string userKey, string roleKey)
        {
            // Membership rows carry no editable data, so this always throws; use CreateUserRole or
            // DeleteUserRole instead.
            throw new NotSupportedException("A user's role membership holds nothing to update.");
        }

        /// <summary>
        /// Creates a role for the specified user.
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="roleKey"></param>
        /// <param name="domain"></param>
        protected override void CreateUserRole(string userKey, string roleKey, string domain)
        {
            // Adds roleKey to userKey after checking that the role exists and the user does not
            // hold it yet; duplicates raise MaintainUserException instead of inserting a second
            // row.
            using (DataSet ds = Types.ReadRoleTypeByName(roleKey, domain))
            {
                if (ds.Tables[0].Rows.Count == 0)
                {
                    throw (new MaintainUserException("Role does not exist"));
                }

                // Rejects a returned row whose stored name is not ordinally equal to roleKey, so
                // for example a row named "Admins" returned for "admins" is treated as missing.
                if (!System.Convert.ToString(ds.Tables[0].Rows[0]["RoleTypeName"]).Equals(roleKey))
                {
                    throw (new MaintainUserException("Role does not exist"));
                }

                int roleTypeID = System.Convert.ToInt32(ds.Tables[0].Rows[0]["RoleTypeID"]);

                bool userHasRole = false;

                // The user's current roles are matched by name only, with the same case-sensitive
                // comparison as above.
                using (DataSet userRoles = XMPPUserRoles.ReadXMPPUserRolesByUserJID(userKey))
                {
                    foreach (DataRow userRole in userRoles.Tables[0].Rows)
                    {
                        if (System.Convert.ToString(userRole["RoleTypeName"]).Equals(roleKey))
                        {
                            userHasRole = true;
                            break;
                        }
                    }
                }

                if (userHasRole == true)
                {
                    throw (new MaintainUserException("Role already exists for user"));
                }

                // The membership row is stamped with local server time.
                XMPPUserRoles.CreateXMPPUserRole(userKey, roleTypeID, DateTime.Now);
            }
        }

        /// <summary>
        /// Creates a new user and store the info in the backing store layer.
        /// </summary>
        /// <param name="user"></param>
        protected override void CreateUser(User user)
        {
            // Registers a new account, turning data-layer length and conflict errors into
            // MaintainUserException messages the caller can show.
            try
            {
                //check if user jid already exists
                if (JabberIDs.DoesJIDExist(user.Key))
                {
                    // This check is separate from the conflict that the stored procedure may
                    // report later, which surfaces as StoredProcedureArgumentException below.
                    throw (new MaintainUserException("The specified user name is already in use"));
                }

                // The hash uses JID user name, server and password, the same inputs
                // UpdateUserPassword uses, so both paths store hashes in the same form.
                string passwordHash = DigestMD5AuthMechanism.CreateUserRealmSecretHashAsHexString(user.JID.UserName, user.JID.Server,
                    user.Password);

                // The JID user name is passed twice, as the node and as the user name, and the two
                // date arguments receive the null-date constant.
                GatewayXMPPUsers.RegisterGatewayXMPPUserAccount(user.Key, user.JID.Server, user.JID.UserName, user.JID.UserName, user.Password, passwordHash,
                    string.Empty, Constants.NullDateValue, Constants.NullDateValue);
            }
            catch (ParameterOverflowException e)
            {
                string msg = null;

                // Maps the stored-procedure parameter that overflowed to a message; for example a
                // 300-character node against a 256 limit gives "jid node too long. max size 256.
                // actual size 300."
                switch (e.ParameterName)
                {
                    // Both JID parameter names produce the same message.
                    case "userJID":
                    case "jid":
                        msg = string.Format("jid too long. max size {0}. actual size {1}.", e.ParameterMaxSize, e.ParameterActualSize);
                        break;
                    case "userJIDDomain":
                        msg = string.Format("jid domain too long. max size {0}. actual size {1}.", e.ParameterMaxSize, e.ParameterActualSize);
                        break;
                    case "userJIDNode":
                        msg = string.Format("jid node too long. max size {0}. actual size {1}.", e.ParameterMaxSize, e.ParameterActualSize);
                        break;
                    case "userName":
                        msg = string.Format("username too long. max size {0}. actual size {1}.", e.ParameterMaxSize, e.ParameterActualSize);
                        break;
                    // The plain and hashed password share a message, since either overflowing
                    // means the supplied password was too long.
                    case "textPassword":
                    case "hashPassword":
                        msg = string.Format("password too long. max size {0}. actual size {1}.", e.ParameterMaxSize, e.ParameterActualSize);
                        break;
                    // Any other parameter name gets a generic message without sizes.
                    default:
                        msg = "A value specified was too large";
                        break;
                }

                // Every overflow becomes MaintainUserException, so callers handle one exception
                // type for bad input.
                throw (new MaintainUserException(msg));
            }
            catch (StoredProcedureArgumentException)
            {
                // A conflict raised by the registration procedure is reported as a name conflict.
                throw (new MaintainUserException("Registration Rejected due to name conflict"));
            }
        }

        #region User Maintenance

        /// <summary>
        /// Returns the user's roles as a string array
        /// </summary>
        private string[] GetUserRolesAsArray(DataSet ds)
        {
            // Every dataset passed here must carry a table named exactly "XMPPUserRole"; the
            // sign-in methods, GetPrincipal and LoadUserRoles all depend on this.
            if (!ds.Tables.Contains("XMPPUserRole"))
            {
                throw (new System.ArgumentException("User Roles Table missing from dataset"));
            }

            List<string> roles = new List<string>();

            foreach (DataRow row in ds.Tables["XMPPUserRole"].Rows)
            {
                // Each row contributes its RoleTypeName; an empty table still yields the all-users
                // role appended below.
                roles.Add(row["RoleTypeName"].ToString());
            }

            // Converted to an array because the append helper takes the array by reference and may
            // replace it with a longer one.
            string[] returnResult = roles.ToArray();

            //Always append allusers role
            this.AppendAllUsersRole(ref returnResult);

            return returnResult;
        }

        #endregion

        #region Role Maintenance

        /// <summary>
        /// Deletes the specified role.
        /// </summary>
        /// <param name="roleName"></param>
        /// <param name="domainName"></param>
        protected override void DeleteRole(string roleName, string domainName)
        {
            // Looks up the role's ID by name and domain, because the delete call works by ID.
            using (DataSet ds = Types.ReadRoleTypeByName(roleName, domainName))
            {
                if (ds.Tables[0].Rows.Count == 0)
                {
                    // Unlike the user-role methods, a missing role here raises
                    // MaintainRoleException.
                    throw (new MaintainRoleException("Role does not exist"));
                }

                int roleTypeID = System.Convert.ToInt32(ds.Tables[0].Rows[0]["RoleTypeID"]);

                Types.DeleteRoleType(roleTypeID);
            }
        }

        /// <summary>
        /// Removes the role from the specified user.
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="roleKey"></param>
        /// <param name="domain"></param>
        protected override void DeleteUserRole(string userKey, string roleKey, string domain)
        {
            // Mirror of CreateUserRole: the same existence and exact-name checks, then the
            // membership must already exist before it is removed.
            using (DataSet ds = Types.ReadRoleTypeByName(roleKey, domain))
            {
                if (ds.Tables[0].Rows.Count == 0)
                {
                    throw (new MaintainUserException("Role does not exist"));
                }

                // Rejects a returned row whose stored name is not ordinally equal to roleKey.
                if (!System.Convert.ToString(ds.Tables[0].Rows[0]["RoleTypeName"]).Equals(roleKey))
                {
                    throw (new MaintainUserException("Role does not exist"));
                }

                int roleTypeID = System.Convert.ToInt32(ds.Tables[0].Rows[0]["RoleTypeID"]);

                bool userHasRole = false;

                using (DataSet userRoles = XMPPUserRoles.ReadXMPPUserRolesByUserJID(userKey))
                {
                    foreach (DataRow userRole in userRoles.Tables[0].Rows)
                    {
                        if (System.Convert.ToString(userRole["RoleTypeName"]).Equals(roleKey))
                        {
                            userHasRole = true;
                            break;
                        }
                    }
                }


                if (userHasRole == false)
                {
                    // Removing a role the user does not hold is reported as an error rather than
                    // ignored.
                    throw (new MaintainUserException("Role does not exist for user"));
                }

                // Deletes by user key and role type ID, both confirmed by the checks above.
                XMPPUserRoles.DeleteXMPPUserRole(userKey, roleTypeID);
            }
        }

        #endregion

        /// <summary>
        /// Deletes the specified user.
        /// </summary>
        /// <param name="userKey"></param>
        protected override void DeleteUser(string userKey)
        {
            // The whole account is removed in one data-layer call keyed by the user key.
            GatewayXMPPUsers.DestroyGatewayXMPPUser(userKey);
        }

        /// <summary>
        /// Update the user's password with the specified password.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="newPassword"></param>
        public override void UpdateUserPassword(JabberID userID, string newPassword)
        {
            // Replaces both the text password and the DigestMD5 hash, keeping the stored hash
            // consistent with the new password.
            try
            {
                // The hash must be recomputed because it depends on the password as well as user
                // name and server.
                string passwordHash = DigestMD5AuthMechanism.CreateUserRealmSecretHashAsHexString(userID.UserName, userID.Server,
                    newPassword);

                // The bare JID is the row key, so any resource on userID is ignored.
                GatewayXMPPUsers.UpdateGatewayXMPPUser(userID.JabberIDNoResource, userID.UserName, newPassword, passwordHash, string.Empty);
            }
            catch (ParameterOverflowException e)
            {
                string msg = null;

                // Same overflow-to-message mapping as CreateUser, limited to the parameters this
                // update sends.
                switch (e.ParameterName)
                {
                    case "userName":
                        msg = string.Format("username too long. max size {0}. actual size {1}.", e.ParameterMaxSize, e.ParameterActualSize);
                        break;
                    case "userJID":
                        msg = string.Format("jid too long. max size {0}. actual size {1}.", e.ParameterMaxSize, e.ParameterActualSize);
                        break;
                    case "textPassword":
                    case "hashPassword":
                        msg = string.Format("password too long. max size {0}. actual size {1}.", e.ParameterMaxSize, e.ParameterActualSize);
                        break;
                    default:
                        msg = "Value specified is too large";
                        break;
                }

                // Overflows are reported as MaintainUserException, matching CreateUser.
                throw (new MaintainUserException(msg));
            }
        }

        #region UserSearch

        /// <summary>
        /// Gets a result set of users matching the submitted search form.
        /// </summary>
        /// <param name="sm"></param>
        /// <param name="submitForm"></param>
        /// <param name="requestingSocketID"></param>
        /// <param name="searchDomain"></param>
        /// <param name="maxRecords"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public override DataResult GetUsers(SessionManager sm, DataSubmit submitForm, long requestingSocketID, string searchDomain, int maxRecords, int pageSize, int pageNumber)
        {
            // The dataset is disposed once parsed; the field definitions name "jid", which matches
            // the column renamed in GetUsersDataset.
            using (DataSet dataSet = GetUsersDataset(sm, submitForm, requestingSocketID, searchDomain, maxRecords, pageSize, pageNumber))
            {
                return DataResultHelper.Parse(dataSet, this.GetUserFieldDefinitions());
            }
        }

        /// <summary>
        /// Retrieves a DataSet containing users. The following columns
        /// are named appropriately:
        /// jid     -JID of user
        /// </summary>
        /// <param name="sm"></param>
        /// <param name="submitForm"></param>
        /// <param name="requestingSocketID"></param>
        /// <param name="searchDomain"></param>
        /// <param name="maxRecords"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public override DataSet GetUsersDataset(SessionManager sm, DataSubmit submitForm, long requestingSocketID, string searchDomain, int maxRecords, int pageSize, int pageNumber)
        {
            //get role
            string roleID = string.Empty;
            // Stays 0 when no role field was submitted or its value is not numeric, and 0 means no
            // role filter below.
            int intRoleID = 0;
            string userNameSearchString = string.Empty;

            // If a field name appears more than once, the last value wins.
            foreach (DataField field in submitForm.Fields)
            {
                if (field.Var.Equals("role"))
                {
                    roleID = System.Convert.ToString(field.Value);
                }

                if (field.Var.Equals("userName"))
                {
                    userNameSearchString = System.Convert.ToString(field.Value);
                }
            }

            // A failed parse leaves intRoleID at 0; the "All" option from GetUserSearchForm
            // submits "0" and gives the same result.
            if (int.TryParse(roleID, out intRoleID))
            {
                intRoleID = System.Convert.ToInt32(roleID);
            }

            // Client wildcards become SQL LIKE wildcards and the term is wrapped for a contains
            // match; for example "ad*" becomes "%ad%%".
            userNameSearchString = userNameSearchString.Replace("*", "%");
            userNameSearchString = @"%" + userNameSearchString + "%";

            DataSet returnDs = null;

            // A positive role ID selects a role-filtered query, with or without the name pattern.
            if ((intRoleID > 0) && (userNameSearchString != string.Empty))
            {
                returnDs = Data.Users.ReadUsersByDomainNodeRoleType(searchDomain, userNameSearchString, intRoleID, maxRecords, pageSize, pageNumber);
            }
            else if (intRoleID > 0)
            {
                // Plain "%" matches any node, so this branch filters by role only.
                returnDs = Data.Users.ReadUsersByDomainNodeRoleType(searchDomain, @"%", intRoleID, maxRecords, pageSize, pageNumber);
            }
            else if (userNameSearchString != string.Empty)
            {
                returnDs = Data.Users.ReadUsersByDomainNode(searchDomain, userNameSearchString, maxRecords, pageSize, pageNumber);
            }
            else
            {
                returnDs = Data.Users.ReadUsersByDomain(searchDomain, maxRecords, pageSize, pageNumber);
            }

            // Renames UserJID to "jid" so the column matches the jid field definition used when
            // the result is parsed.
            returnDs.Tables[0].Columns["UserJID"].ColumnName = "jid";

            return returnDs;
        }

        /// <summary>
        /// Returns a client side form that should be used when search for users. Include all of the standard
        /// search fields in the dataform template and the DrareTro Administration Application should
        /// handle the rest.
        /// </summary>
        /// <param name="sm"></param>
        /// <param name="dataForm"></param>
        /// <param name="requestingSocketID"></param>
        /// <param name="searchDomain"></param>
        /// <returns></returns>
        public override DataForm GetUserSearchForm(SessionManager sm, DataForm dataForm, long requestingSocketID, string searchDomain)
        {
            ListOptions searchDomains = new ListOptions();
            // A timeout of -1 waits indefinitely for the reader lock; the finally block releases
            // it even if enumeration throws.
            sm.SupportedDomainLock.AcquireReaderLock(-1);
            try
            {
                foreach (string domain in sm.SupportedDomains.Keys)
                {
                    searchDomains.Add(domain, domain);
                }
            }
            finally
            {
                sm.SupportedDomainLock.ReleaseReaderLock();
            }

            //Role combo
            ListOptions roles = new ListOptions();

            // Role choices come from the configured domain, not from searchDomain.
            using (DataSet dataSet = Types.ReadRoleTypesByDomain(this.Configuration.XMPPDomain))
            {
                // "All" maps to "0", which GetUsersDataset treats as no role filter; each other
                // option's value is the role type ID, which is parsed back as an integer.
                roles.Add("All", "0");

                foreach (DataRow userRole in dataSet.Tables[0].Rows)
                {
                    roles.Add(userRole["RoleTypeName"].ToString(), userRole["RoleTypeID"].ToString());
                }
            }

            // The field variables "role" and "userName" must match the names GetUsersDataset looks
            // for in the submitted form.
            ListSingleField fieldRole = new ListSingleField("Group", "role", false, string.Empty, roles, "Search for Users in the Group");
            TextSingleField fieldUserName = new TextSingleField("User Name", "userName", false, string.Empty, "User Name to Search for");

            // The incoming template is cloned so adding fields does not change the caller's form.
            DataForm result = (DataForm)dataForm.Clone();
            result.Fields.Add(fieldRole);
            result.Fields.Add(fieldUserName);
            return result;
        }

        /// <summary>
        /// Returns a DataFields object that holds the definition of the result set of user requests.
        /// </summary>
        /// <returns></returns>
        public override DataFields GetUserFieldDefinitions()
        {
            // Field variables must equal the column names of the search dataset: "jid" after the
            // rename, the others as the data layer returns them.
            DataFields result = new DataFields();

            result.Add(DataFieldTypeEnum.jid, "jid", false, "JabberID");
            result.Add(DataFieldTypeEnum.textSingle, "UserJIDNode", false, "User Name");
            result.Add(DataFieldTypeEnum.textSingle, "UserJIDDomain", false, "Domain");
            result.Add(DataFieldTypeEnum.boolean, "MessageLogging", false, "MessageLogging");
            result.Add(DataFieldTypeEnum.@fixed, "ActualMaxRecords", false, "ActualMaxRecords");
            return result;
        }

        /// <summary>
        /// Builds a new form on each read, with one required "rolename" field that names the role
        /// whose members form the managed group.
        /// </summary>
        public override Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm ManagedRosterItemRoleTemplate
        {
            get 
            {
                DataForm df = new DataForm();

                TextSingleField fld = new TextSingleField("RoleName", "rolename", true, string.Empty, "All users with the specified role will be considered as part of the Managed group.");
                df.Fields.Add(fld);

                return df;
            }
        }

        /// <summary>
        /// Managed group members are identified by XMPP role, matching the role name taken from the
        /// template above.
        /// </summary>
        public override int ManagedGroupItemRoleTypeId
        {
            get 
            {
                return Constants.ManagedGroupMemberType_XMPPRole;
            }
        }

        /// <summary>
        /// Managed group owners are also identified by XMPP role.
        /// </summary>
        public override int ManagedGroupOwnerRoleTypeId
        {
            get
            {
                return Constants.ManagedGroupOwnerType_XMPPRole;
            }
        }
        #endregion

        #region User Loading

        /// <summary>
        /// Returns the raw user dataset for a key; LoadUser expects a UserJID column in its first
        /// table.
        /// </summary>
        public DataSet GetUserDataset(string userKey)
        {
            return Data.Users.ReadUserByID(userKey);
        }

        public override DataSet GetUserDataset(JabberID userID)
        {
            // Uses the JID's full string form as the key, unlike the sign-in methods, which use
            // the bare JID.
            return this.GetUserDataset(userID.ToString());
        }

        /// <summary>
        /// Loads each role name for the user, including the appended all-users role, and resolves
        /// it to a Role through GetRole before adding it under the role's key.
        /// </summary>
        protected override UserRoles LoadUserRoles(string userKey, string domain)
        {
            UserRoles returnUserRoles = new UserRoles(userKey);

            using (DataSet ds = XMPPUserRoles.ReadXMPPUserRolesByUserJID(userKey))
            {
                string[] roles = GetUserRolesAsArray(ds);

                int len = roles.Length;

                for (int i = 0; i < len; i++)
                {
                    Role role = this.GetRole(roles[i]);
                    returnUserRoles.Roles.Add(role.Key, role);
                }
            }

            return returnUserRoles;
        }

        protected override RoleUsers LoadRoleUsers(string roleKey, string domain)
        {
            RoleUsers returnRoleUsers = new RoleUsers(roleKey);

            // Lists the members of one role in one domain; each row's UserJID is turned into a
            // User.
            using (DataSet ds = XMPPUserRoles.ReadXMPPUserRolesByRoleTypeName(roleKey, domain))
            {
                foreach (DataRow userRow in ds.Tables[0].Rows)
                {
                    string jid = System.Convert.ToString(userRow["UserJID"]);
                    // Built through BuildUserData, so each member also passes through the cache
                    // update.
                    User user = this.BuildUserData(new JabberID(jid));

                    returnRoleUsers.Users.Add(user.Key, user);
                }
            }

            return returnRoleUsers;
        }

        protected override User BuildUserData(JabberID jid)
        {
            // The User starts from the JID alone; the returned object is whatever the cache update
            // yields, which may differ from this new instance.
            User user = new User(jid);

            return UpdateUserCache(user);
        }
        #endregion

        protected DrareTroUserManagerConfig Configuration
        {
            get
            {
                // The as cast yields null if the stored configuration is of another type; the
                // constructor only accepts DrareTroUserManagerConfig.
                return base.Configuration as DrareTroUserManagerConfig;
            }
        }
    }
}
