/*
 * Holds one directory user account in memory. Attribute values live in a dictionary keyed by LDAP
 * attribute name, and a second list records every name that has been written. The constructors
 * fill both from a search result, a property collection or a directory entry, keeping the first
 * value of most attributes. The typed properties read and write through the indexer, so any
 * assignment marks its attribute for saving. SaveChanges and MoveTo find the live entry again by
 * ObjectSIDString, so that value must be loaded before either is called. Static helpers create
 * users, set passwords, change password ACEs and turn token group SIDs into names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Text;

namespace Obmezo.ActiveDirectory
{
    /// <summary>
    /// Instances keep no DirectoryEntry. Every write-back looks the entry up afresh by the SID
    /// string captured during population, so a user built with the parameterless constructor has no
    /// SID and cannot be saved.
    /// </summary>
    public class User
    {
        #region Ctors
        /// <summary>
        /// Going through the AccountControl setter stores 0x200 and also marks userAccountControl
        /// as loaded, so a later SaveChanges compares and writes it.
        /// </summary>
        public User()
        {
            AccountControl = Properties.FLAG_NORMALACCOUNT;
        }

        /// <summary>
        /// Only attributes present in the search result are set and marked loaded. Absent ones keep
        /// the defaults their getters return.
        /// </summary>
        public User(ResultPropertyCollection Collection)
        {
            PopulateFields(Collection);
        }

        /// <summary>
        /// Uses the same attribute mapping as the search-result overload, but values come from the
        /// collection's PropertyValueCollection entries.
        /// </summary>
        public User(PropertyCollection Collection)
        {
            PopulateFields(Collection);
        }

        /// <summary>
        /// Only the entry's Properties are read and the entry is not kept. Path is later computed
        /// from distinguishedName, not taken from the entry.
        /// </summary>
        public User(DirectoryEntry UserDirectoryEntry)
        {
            PopulateFields(UserDirectoryEntry.Properties);
        }
        #endregion

        #region Properties
        #region Populated By Methods/Constructors
        /// <summary>
        /// Raw binary SIDs, null until PopulateFields finds tokenGroups or a LoadTokenGroups
        /// overload assigns them. GetGroupNames needs this to be non-null. PopulateFields assigns
        /// it directly rather than through the indexer, so it is never listed in PropertiesLoaded.
        /// </summary>
        public List<byte[]> TokenGroups { get; private set; }
        #endregion
        #region User Properties
        /// <summary>
        /// A missing key reads as null instead of throwing. Any write adds or replaces the value,
        /// null included, and marks the key as loaded, which makes SaveChanges consider it.
        /// </summary>
        public object this[string Key]
        {
            get
            {
                if (!_Values.ContainsKey(Key))
                    return null;

                return _Values[Key];
            }
            set
            {
                if (_Values.ContainsKey(Key))
                    _Values[Key] = value;
                else
                    _Values.Add(Key, value);

                SetPropertyLoaded(Key);
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, so a caller that edits it changes which
        /// attributes SaveChanges will write.
        /// </summary>
        public List<string> PropertiesLoaded
        {
            get { return _PropertiesLoaded; }
        }

        /// <summary>
        /// A missing value reads as 0. The cast unboxes, so the stored object must be a boxed int;
        /// any other boxed numeric type would throw InvalidCastException.
        /// </summary>
        public int AccountControl
        {
            get { return (int)(this["userAccountControl"] ?? 0); }
            set { this["userAccountControl"] = value; }
        }
        /// <summary>
        /// The string properties use "as string", so a missing key or a non-string value both read
        /// as null.
        /// </summary>
        public string Assistant
        {
            get { return this["assistant"] as string; }
            set { this["assistant"] = value; }
        }
        public string CellPhone
        {
            get { return this["mobile"] as string; }
            set { this["mobile"] = value; }
        }
        /// <summary>
        /// Missing reads as DateTime.MinValue. Population stores the value converted to local time,
        /// and SaveChanges never writes it.
        /// </summary>
        public DateTime Changed
        {
            get { return (DateTime?)this["whenChanged"] ?? DateTime.MinValue; }
            private set { this["whenChanged"] = value; }
        }
        public string City
        {
            get { return this["l"] as string; }
            set { this["l"] = value; }
        }
        public string CommonName
        {
            get { return this["cn"] as string; }
            set { this["cn"] = value; }
        }
        public string Company
        {
            get { return this["company"] as string; }
            set { this["company"] = value; }
        }
        public DateTime Created
        {
            get { return (DateTime?)this["whenCreated"] ?? DateTime.MinValue; }
            private set { this["whenCreated"] = value; }
        }
        public string Department
        {
            get { return this["department"] as string; }
            set { this["department"] = value; }
        }
        public string Description
        {
            get { return this["description"] as string; }
            set { this["description"] = value; }
        }
        public string DistinguishedName
        {
            get { return this["distinguishedName"] as string; }
            private set { this["distinguishedName"] = value; }
        }
        public string EmailAddress
        {
            get { return this["mail"] as string; }
            set { this["mail"] = value; }
        }
        public string EmployeeID
        {
            get { return this["employeeId"] as string; }
            set { this["employeeId"] = value; }
        }
        public string FaxNumber
        {
            get { return this["facsimileTelephoneNumber"] as string; }
            set { this["facsimileTelephoneNumber"] = value; }
        }
        public string FirstName
        {
            get { return this["givenName"] as string; }
            set { this["givenName"] = value; }
        }
        public string FullDisplayName
        {
            get { return this["displayName"] as string; }
            set { this["displayName"] = value; }
        }
        /// <summary>
        /// Parts are joined with one space, and only between non-empty parts. For example,
        /// FirstName "Ann", no initials and LastName "Lee" give "Ann Lee". With no first name,
        /// initials "B" and LastName "Cole", the result is "B Cole". If all three are empty, the
        /// result is an empty string.
        /// </summary>
        public string FullName
        {
            get
            {
                StringBuilder b = new StringBuilder();
                b.Append(FirstName);
                b.Append((b.Length > 0 && !string.IsNullOrEmpty(MiddleInitial)) ? " " : null);
                b.Append(MiddleInitial);
                b.Append((b.Length > 0 && !string.IsNullOrEmpty(LastName)) ? " " : null);
                b.Append(LastName);
                return b.ToString();
            }
        }
        public string HomeDirectory
        {
            get { return this["homeDirectory"] as string; }
            set { this["homeDirectory"] = value; }
        }
        public string HomeDrive
        {
            get { return this["homeDrive"] as string; }
            set { this["homeDrive"] = value; }
        }
        public string HomePhone
        {
            get { return this["homePhone"] as string; }
            set { this["homePhone"] = value; }
        }
        public string LastName
        {
            get { return this["sn"] as string; }
            set { this["sn"] = value; }
        }
        /// <summary>
        /// Reads as -1 when the attribute was not loaded, which tells it apart from a real count of
        /// 0.
        /// </summary>
        public int LogonCount
        {
            get { return (int)(this["logonCount"] ?? -1); }
            private set { this["logonCount"] = value; }
        }
        /// <summary>
        /// Holds group names already cut out of their DNs, not full DNs. When nothing is stored,
        /// each get returns a new empty list, so items added to it are lost.
        /// </summary>
        public List<string> MemberOf
        {
            get { return ((List<string>)this["memberOf"]) ?? new List<string>(); }
            private set { this["memberOf"] = value; }
        }
        public string MiddleInitial
        {
            get { return this["initials"] as string; }
            set { this["initials"] = value; }
        }
        public string Notes
        {
            get { return this["info"] as string; }
            set { this["info"] = value; }
        }
        /// <summary>
        /// Raw GUID bytes. The private setter is only used during population, and SaveChanges does
        /// not write it.
        /// </summary>
        public byte[] ObjectGUID
        {
            get { return this["objectGuid"] as byte[]; }
            private set { this["objectGuid"] = value; }
        }
        /// <summary>
        /// Stored under a made-up key rather than a directory attribute. SaveChanges never compares
        /// or writes it.
        /// </summary>
        public string ObjectGUIDString
        {
            get { return this["objectGuidString"] as string; }
            private set { this["objectGuidString"] = value; }
        }
        public byte[] ObjectSID
        {
            get { return this["objectSid"] as byte[]; }
            private set { this["objectSid"] = value; }
        }
        /// <summary>
        /// The text form of the SID, also under a made-up key. SaveChanges, MoveTo and the static
        /// helpers all use it to find the live entry.
        /// </summary>
        public string ObjectSIDString
        {
            get { return this["objectSidString"] as string; }
            private set { this["objectSidString"] = value; }
        }
        public string Office
        {
            get { return this["physicalDeliveryOfficeName"] as string; }
            set { this["physicalDeliveryOfficeName"] = value; }
        }
        /// <summary>
        /// Holds a flag, not a timestamp. Population collapses the raw value to 0 when it was zero
        /// and to -1 otherwise, and missing reads as 0.
        /// </summary>
        public int PasswordLastSet
        {
            get { return (int?)this["pwdLastSet"] ?? 0; }
            private set { this["pwdLastSet"] = value; }
        }
        public string POBox
        {
            get { return this["postOfficeBox"] as string; }
            set { this["postOfficeBox"] = value; }
        }
        public string ProfilePath
        {
            get { return this["profilePath"] as string; }
            set { this["profilePath"] = value; }
        }
        public string SAMAccountName
        {
            get { return this["sAMAccountName"] as string; }
            set { this["sAMAccountName"] = value; }
        }
        public string ScriptPath
        {
            get { return this["scriptPath"] as string; }
            set { this["scriptPath"] = value; }
        }
        public string State
        {
            get { return this["st"] as string; }
            set { this["st"] = value; }
        }
        public string StreetAddress
        {
            get { return this["streetAddress"] as string; }
            set { this["streetAddress"] = value; }
        }
        public string UserPrincipalName
        {
            get { return this["userPrincipalName"] as string; }
            set { this["userPrincipalName"] = value; }
        }
        public string ZipCode
        {
            get { return this["postalCode"] as string; }
            set { this["postalCode"] = value; }
        }
        #endregion
        #region Convenience Properties (Wrapping UAC)
        /// <summary>
        /// Tests and toggles only the 0x2 bit, leaving the other bits alone. For example, 0x202
        /// reads as disabled, and setting true stores 0x200. Either write marks userAccountControl
        /// as loaded.
        /// </summary>
        public bool Enabled
        {
            get { return (AccountControl & Properties.FLAG_DISABLEACCOUNT) != Properties.FLAG_DISABLEACCOUNT; }
            set
            {
                if (value)
                    AccountControl = AccountControl & ~Properties.FLAG_DISABLEACCOUNT;
                else
                    AccountControl = AccountControl | Properties.FLAG_DISABLEACCOUNT;
            }
        }
        /// <summary>
        /// Sets or clears only the 0x10000 bit. For example, setting true on 0x200 gives 0x10200,
        /// and setting false brings it back to 0x200.
        /// </summary>
        public bool PasswordNeverExpires
        {
            get { return (AccountControl & Properties.FLAG_DONTEXPIREPASSWORD) == Properties.FLAG_DONTEXPIREPASSWORD; }
            set
            {
                if (!value)
                    AccountControl = AccountControl & ~Properties.FLAG_DONTEXPIREPASSWORD;
                else
                    AccountControl = AccountControl | Properties.FLAG_DONTEXPIREPASSWORD;
            }
        }
        /// <summary>
        /// True exactly when the collapsed flag is 0. Assigning false stores -1, and both values
        /// are ones SaveChanges will write to pwdLastSet.
        /// </summary>
        public bool MustChangePasswordOnNextLogon
        {
            get { return (PasswordLastSet == 0); }
            set { PasswordLastSet = (value ? 0 : -1); }
        }
        #endregion
        #region Read-Only DirectoryEntry Properties
        /// <summary>
        /// Built by CalculatePath from distinguishedName. It is stored under a made-up key and
        /// never written back.
        /// </summary>
        public string Path
        {
            get { return this["Path"] as string; }
            private set { this["Path"] = value; }
        }
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// The match is exact and case-sensitive, using the same attribute spellings the setters
        /// use.
        /// </summary>
        public bool IsPropertyLoaded(string Key)
        {
            return _PropertiesLoaded.Contains(Key);
        }

        /// <summary>
        /// Only attributes that are marked loaded and whose value differs from the live one are
        /// written, so untouched attributes keep any changes others made in the meantime.
        /// Object.Equals treats a null local value and an absent attribute as equal. Any failure is
        /// rethrown as "Save Error." with the cause as its inner exception.
        /// </summary>
        public void SaveChanges()
        {
            try
            {
                // The entry is fetched by SID, so ObjectSIDString must be loaded first, and it is
                // disposed when the block ends.
                using (DirectoryEntry deUser = Obmezo.ActiveDirectory.Search.ForDirectoryEntry("objectSid", ObjectSIDString))
                {
                    // Both sides are boxed ints here, so Object.Equals compares their values.
                    if (_PropertiesLoaded.Contains("userAccountControl") && !Object.Equals(deUser.Properties["userAccountControl"].Value, this.AccountControl))
                        SetPropertyValue(deUser, "userAccountControl", this.AccountControl);

                    if (_PropertiesLoaded.Contains("assistant") && !Object.Equals(deUser.Properties["assistant"].Value, this.Assistant))
                        SetPropertyValue(deUser, "assistant", this.Assistant);

                    if (_PropertiesLoaded.Contains("mobile") && !Object.Equals(deUser.Properties["mobile"].Value, this.CellPhone))
                        SetPropertyValue(deUser, "mobile", this.CellPhone);

                    if (_PropertiesLoaded.Contains("l") && !Object.Equals(deUser.Properties["l"].Value, this.City))
                        SetPropertyValue(deUser, "l", this.City);

                    if (_PropertiesLoaded.Contains("company") && !Object.Equals(deUser.Properties["company"].Value, this.Company))
                        SetPropertyValue(deUser, "company", this.Company);

                    if (_PropertiesLoaded.Contains("department") && !Object.Equals(deUser.Properties["department"].Value, this.Department))
                        SetPropertyValue(deUser, "department", this.Department);

                    if (_PropertiesLoaded.Contains("description") && !Object.Equals(deUser.Properties["description"].Value, this.Description))
                        SetPropertyValue(deUser, "description", this.Description);

                    if (_PropertiesLoaded.Contains("mail") && !Object.Equals(deUser.Properties["mail"].Value, this.EmailAddress))
                        SetPropertyValue(deUser, "mail", this.EmailAddress);

                    if (_PropertiesLoaded.Contains("employeeId") && !Object.Equals(deUser.Properties["employeeId"].Value, this.EmployeeID))
                        SetPropertyValue(deUser, "employeeId", this.EmployeeID);

                    if (_PropertiesLoaded.Contains("facsimileTelephoneNumber") && !Object.Equals(deUser.Properties["facsimileTelephoneNumber"].Value, this.FaxNumber))
                        SetPropertyValue(deUser, "facsimileTelephoneNumber", this.FaxNumber);

                    if (_PropertiesLoaded.Contains("givenName") && !Object.Equals(deUser.Properties["givenName"].Value, this.FirstName))
                        SetPropertyValue(deUser, "givenName", this.FirstName);

                    if (_PropertiesLoaded.Contains("displayName") && !Object.Equals(deUser.Properties["displayName"].Value, this.FullDisplayName))
                        SetPropertyValue(deUser, "displayName", this.FullDisplayName);

                    if (_PropertiesLoaded.Contains("homeDirectory") && !Object.Equals(deUser.Properties["homeDirectory"].Value, this.HomeDirectory))
                        SetPropertyValue(deUser, "homeDirectory", this.HomeDirectory);

                    if (_PropertiesLoaded.Contains("homeDrive") && !Object.Equals(deUser.Properties["homeDrive"].Value, this.HomeDrive))
                        SetPropertyValue(deUser, "homeDrive", this.HomeDrive);

                    if (_PropertiesLoaded.Contains("homePhone") && !Object.Equals(deUser.Properties["homePhone"].Value, this.HomePhone))
                        SetPropertyValue(deUser, "homePhone", this.HomePhone);

                    if (_PropertiesLoaded.Contains("sn") && !Object.Equals(deUser.Properties["sn"].Value, this.LastName))
                        SetPropertyValue(deUser, "sn", this.LastName);

                    if (_PropertiesLoaded.Contains("initials") && !Object.Equals(deUser.Properties["initials"].Value, this.MiddleInitial))
                        SetPropertyValue(deUser, "initials", this.MiddleInitial);

                    if (_PropertiesLoaded.Contains("info") && !Object.Equals(deUser.Properties["info"].Value, this.Notes))
                        SetPropertyValue(deUser, "info", this.Notes);

                    if (_PropertiesLoaded.Contains("physicalDeliveryOfficeName") && !Object.Equals(deUser.Properties["physicalDeliveryOfficeName"].Value, this.Office))
                        SetPropertyValue(deUser, "physicalDeliveryOfficeName", this.Office);

                    // The live value is collapsed with the same helper used during population, so
                    // both sides are 0 or -1 when compared. A null live value always counts as
                    // different.
                    if (_PropertiesLoaded.Contains("pwdLastSet") && (deUser.Properties["pwdLastSet"].Value == null || GetPasswordLastSetFlag(deUser.Properties["pwdLastSet"].Value) != this.PasswordLastSet))
                    {
                        // Only 0 and -1 are ever written. For example, a local -1 against a live 0
                        // writes -1, and a local 0 against a live -1 writes 0.
                        if (this.PasswordLastSet == 0 || this.PasswordLastSet == -1)
                            SetPropertyValue(deUser, "pwdLastSet", this.PasswordLastSet);
                    }

                    if (_PropertiesLoaded.Contains("postOfficeBox") && !Object.Equals(deUser.Properties["postOfficeBox"].Value, this.POBox))
                        SetPropertyValue(deUser, "postOfficeBox", this.POBox);

                    if (_PropertiesLoaded.Contains("profilePath") && !Object.Equals(deUser.Properties["profilePath"].Value, this.ProfilePath))
                        SetPropertyValue(deUser, "profilePath", this.ProfilePath);

                    if (_PropertiesLoaded.Contains("sAMAccountName") && !Object.Equals(deUser.Properties["sAMAccountName"].Value, this.SAMAccountName))
                        SetPropertyValue(deUser, "sAMAccountName", this.SAMAccountName);

                    if (_PropertiesLoaded.Contains("scriptPath") && !Object.Equals(deUser.Properties["scriptPath"].Value, this.ScriptPath))
                        SetPropertyValue(deUser, "scriptPath", this.ScriptPath);

                    if (_PropertiesLoaded.Contains("st") && !Object.Equals(deUser.Properties["st"].Value, this.State))
                        SetPropertyValue(deUser, "st", this.State);

                    if (_PropertiesLoaded.Contains("streetAddress") && !Object.Equals(deUser.Properties["streetAddress"].Value, this.StreetAddress))
                        SetPropertyValue(deUser, "streetAddress", this.StreetAddress);

                    if (_PropertiesLoaded.Contains("userPrincipalName") && !Object.Equals(deUser.Properties["userPrincipalName"].Value, this.UserPrincipalName))
                        SetPropertyValue(deUser, "userPrincipalName", this.UserPrincipalName);

                    if (_PropertiesLoaded.Contains("postalCode") && !Object.Equals(deUser.Properties["postalCode"].Value, this.ZipCode))
                        SetPropertyValue(deUser, "postalCode", this.ZipCode);

                    // Ordinary attributes are committed before the rename, so a failing rename
                    // does not lose them.
                    deUser.CommitChanges();

                    // A cn change alters the object's relative name, so it goes through Rename and
                    // its own commit instead of SetPropertyValue.
                    if (_PropertiesLoaded.Contains("cn") && !Object.Equals(deUser.Properties["cn"].Value, this.CommonName))
                    {
                        deUser.Rename("CN=" + this.CommonName);
                        deUser.CommitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Save Error.", e);
            }
        }


        /// <summary>
        /// Moves the live entry, found by SID, into the given container and commits. The local
        /// DistinguishedName and Path keep their old values, and exceptions pass through unchanged.
        /// </summary>
        public void MoveTo(DirectoryEntry NewContainer)
        {
            try
            {
                using (DirectoryEntry deUser = Obmezo.ActiveDirectory.Search.ForDirectoryEntry("objectSid", ObjectSIDString))
                {
                    deUser.MoveTo(NewContainer);
                    deUser.CommitChanges();
                }

            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Keeps the list free of duplicates while preserving the order in which names were first
        /// written.
        /// </summary>
        private void SetPropertyLoaded(string Key)
        {
            if (!_PropertiesLoaded.Contains(Key))
                _PropertiesLoaded.Add(Key);
        }

        /// <summary>
        /// Whitespace-only strings become null. A null value clears an attribute that exists and
        /// does nothing when it is absent, while a non-null value replaces the existing values or
        /// adds a new one. For example, "  " on an existing attribute clears it. Errors are
        /// rethrown with the key and the normalised value in the message.
        /// </summary>
        private void SetPropertyValue(DirectoryEntry deUser, string Key, object Value)
        {
            try
            {
                if ((Value != null) && (Value.GetType() == typeof(string)) && (string.IsNullOrEmpty(Convert.ToString(Value).Trim())))
                    Value = null;

                if (deUser.Properties.Contains(Key))
                {
                    if (Value != null)
                        deUser.Properties[Key].Value = Value;
                    else
                        deUser.Properties[Key].Clear();
                }
                else if (Value != null)
                    deUser.Properties[Key].Add(Value);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Set Key/Value Failed ({0},{1})", Key, Value), e);
            }
        }

        /// <summary>
        /// Each attribute found goes through its property setter, so it is stored and marked
        /// loaded. Most attributes keep only their first value ([0]), but memberOf and tokenGroups
        /// keep every value. distinguishedName must be set before CalculatePath runs, because Path
        /// is derived from it.
        /// </summary>
        private void PopulateFields(ResultPropertyCollection Collection)
        {
            if (Collection.Contains("userAccountControl"))
                AccountControl = (int?)Collection["userAccountControl"][0] ?? 0;

            if (Collection.Contains("assistant"))
                Assistant = Collection["assistant"][0] as string;

            if (Collection.Contains("mobile"))
                CellPhone = Collection["mobile"][0] as string;

            if (Collection.Contains("whenChanged"))
                Changed = Convert.ToDateTime(Collection["whenChanged"][0]).ToLocalTime();

            if (Collection.Contains("l"))
                City = Collection["l"][0] as string;

            if (Collection.Contains("cn"))
                CommonName = Collection["cn"][0] as string;

            if (Collection.Contains("company"))
                Company = Collection["company"][0] as string;

            if (Collection.Contains("whenCreated"))
                Created = Convert.ToDateTime(Collection["whenCreated"][0]).ToLocalTime();

            if (Collection.Contains("department"))
                Department = Collection["department"][0] as string;

            if (Collection.Contains("description"))
                Description = Collection["description"][0] as string;

            // Path is only computed when a DN exists. Without one, Path stays unloaded and reads
            // as null.
            if (Collection.Contains("distinguishedName"))
            {
                DistinguishedName = Collection["distinguishedName"][0] as string;
                Path = CalculatePath();
            }

            if (Collection.Contains("mail"))
                EmailAddress = Collection["mail"][0] as string;

            if (Collection.Contains("employeeId"))
                EmployeeID = Collection["employeeId"][0] as string;

            if (Collection.Contains("facsimileTelephoneNumber"))
                FaxNumber = Collection["facsimileTelephoneNumber"][0] as string;

            if (Collection.Contains("givenName"))
                FirstName = Collection["givenName"][0] as string;

            if (Collection.Contains("displayName"))
                FullDisplayName = Collection["displayName"][0] as string;

            if (Collection.Contains("homeDirectory"))
                HomeDirectory = Collection["homeDirectory"][0] as string;

            if (Collection.Contains("homeDrive"))
                HomeDrive = Collection["homeDrive"][0] as string;

            if (Collection.Contains("homePhone"))
                HomePhone = Collection["homePhone"][0] as string;

            if (Collection.Contains("sn"))
                LastName = Collection["sn"][0] as string;

            // A null first value falls back to -1, the same default the getter uses.
            if (Collection.Contains("logonCount"))
                LogonCount = (int?)Collection["logonCount"][0] ?? -1;

            // Each DN is cut to the text between its first '=' (searched from index 1) and its
            // first ','. For example, "CN=Sales,OU=Groups,DC=corp" gives Index 3 and Length 8 - 3
            // = 5, which is "Sales". A DN with no comma gives a negative length, and Substring
            // then throws.
            if (Collection.Contains("memberOf"))
            {
                int Index, Length;
                // A new list is assigned through the private setter, so memberOf is marked loaded.
                // The loop then adds to the list through the getter.
                MemberOf = new List<string>();

                foreach (string s in Collection["memberOf"])
                {
                    Index = s.IndexOf("=", 1) + 1;
                    Length = s.IndexOf(",", 1) - Index;
                    MemberOf.Add(s.Substring(Index, Length));
                }
            }

            if (Collection.Contains("initials"))
                MiddleInitial = Collection["initials"][0] as string;

            if (Collection.Contains("info"))
                Notes = Collection["info"][0] as string;

            if (Collection.Contains("objectGuid"))
            {
                ObjectGUID = Collection["objectGuid"][0] as byte[];
                ObjectGUIDString = Methods.ConvertBytesToStringGUID(ObjectGUID);
            }

            // The SID string derived here is the lookup key for every later write-back.
            if (Collection.Contains("objectSid"))
            {
                ObjectSID = Collection["objectSid"][0] as byte[];
                ObjectSIDString = Methods.ConvertBytesToStringSid(ObjectSID);
            }

            if (Collection.Contains("physicalDeliveryOfficeName"))
                Office = Collection["physicalDeliveryOfficeName"][0] as string;

            if (Collection.Contains("pwdLastSet"))
                PasswordLastSet = GetPasswordLastSetFlag(Collection["pwdLastSet"][0]);

            if (Collection.Contains("postOfficeBox"))
                POBox = Collection["postOfficeBox"][0] as string;

            if (Collection.Contains("profilePath"))
                ProfilePath = Collection["profilePath"][0] as string;

            if (Collection.Contains("sAMAccountName"))
                SAMAccountName = Collection["sAMAccountName"][0] as string;

            if (Collection.Contains("scriptPath"))
                ScriptPath = Collection["scriptPath"][0] as string;

            if (Collection.Contains("st"))
                State = Collection["st"][0] as string;

            if (Collection.Contains("streetAddress"))
                StreetAddress = Collection["streetAddress"][0] as string;

            if (Collection.Contains("userPrincipalName"))
                UserPrincipalName = Collection["userPrincipalName"][0] as string;

            if (Collection.Contains("postalCode"))
                ZipCode = Collection["postalCode"][0] as string;

            // Every value is kept as a byte array and assigned directly, so tokenGroups is not
            // added to the dictionary or to PropertiesLoaded.
            if (Collection.Contains("tokenGroups"))
                TokenGroups = Collection["tokenGroups"].Cast<byte[]>().ToList();
        }

        /// <summary>
        /// Mirrors the search-result overload attribute for attribute. Here pwdLastSet arrives as a
        /// COM large-integer object, which GetPasswordLastSetFlag handles through reflection.
        /// </summary>
        private void PopulateFields(PropertyCollection Collection)
        {
            if (Collection.Contains("userAccountControl"))
                AccountControl = (int?)Collection["userAccountControl"][0] ?? 0;

            if (Collection.Contains("assistant"))
                Assistant = Collection["assistant"][0] as string;

            if (Collection.Contains("mobile"))
                CellPhone = Collection["mobile"][0] as string;

            if (Collection.Contains("whenChanged"))
                Changed = Convert.ToDateTime(Collection["whenChanged"][0]).ToLocalTime();

            if (Collection.Contains("l"))
                City = Collection["l"][0] as string;

            if (Collection.Contains("cn"))
                CommonName = Collection["cn"][0] as string;

            if (Collection.Contains("company"))
                Company = Collection["company"][0] as string;

            if (Collection.Contains("whenCreated"))
                Created = Convert.ToDateTime(Collection["whenCreated"][0]).ToLocalTime();

            if (Collection.Contains("department"))
                Department = Collection["department"][0] as string;

            if (Collection.Contains("description"))
                Description = Collection["description"][0] as string;

            if (Collection.Contains("distinguishedName"))
            {
                DistinguishedName = Collection["distinguishedName"][0] as string;
                // Path depends on the DistinguishedName assigned on the line above, so these two
                // must stay in this order.
                Path = CalculatePath();
            }

            if (Collection.Contains("mail"))
                EmailAddress = Collection["mail"][0] as string;

            if (Collection.Contains("employeeId"))
                EmployeeID = Collection["employeeId"][0] as string;

            if (Collection.Contains("facsimileTelephoneNumber"))
                FaxNumber = Collection["facsimileTelephoneNumber"][0] as string;

            if (Collection.Contains("givenName"))
                FirstName = Collection["givenName"][0] as string;

            if (Collection.Contains("displayName"))
                FullDisplayName = Collection["displayName"][0] as string;

            if (Collection.Contains("homeDirectory"))
                HomeDirectory = Collection["homeDirectory"][0] as string;

            if (Collection.Contains("homeDrive"))
                HomeDrive = Collection["homeDrive"][0] as string;

            if (Collection.Contains("homePhone"))
                HomePhone = Collection["homePhone"][0] as string;

            if (Collection.Contains("sn"))
                LastName = Collection["sn"][0] as string;

            if (Collection.Contains("logonCount"))
                LogonCount = (int?)Collection["logonCount"][0] ?? -1;

            // Applies the same DN-to-name cut as the other overload. For example, "CN=Staff,OU=X"
            // yields "Staff".
            if (Collection.Contains("memberOf"))
            {
                int Index, Length;
                MemberOf = new List<string>();

                foreach (string s in Collection["memberOf"])
                {
                    Index = s.IndexOf("=", 1) + 1;
                    Length = s.IndexOf(",", 1) - Index;
                    MemberOf.Add(s.Substring(Index, Length));
                }
            }

            if (Collection.Contains("initials"))
                MiddleInitial = Collection["initials"][0] as string;

            if (Collection.Contains("info"))
                Notes = Collection["info"][0] as string;

            if (Collection.Contains("objectGuid"))
            {
                ObjectGUID = Collection["objectGuid"][0] as byte[];
                ObjectGUIDString = Methods.ConvertBytesToStringGUID(ObjectGUID);
            }

            if (Collection.Contains("objectSid"))
            {
                ObjectSID = Collection["objectSid"][0] as byte[];
                ObjectSIDString = Methods.ConvertBytesToStringSid(ObjectSID);
            }

            if (Collection.Contains("physicalDeliveryOfficeName"))
                Office = Collection["physicalDeliveryOfficeName"][0] as string;

            // Collapsing the value here is what keeps PasswordLastSet at 0 or -1, whatever form
            // the raw value takes.
            if (Collection.Contains("pwdLastSet"))
                PasswordLastSet = GetPasswordLastSetFlag(Collection["pwdLastSet"][0]);

            if (Collection.Contains("postOfficeBox"))
                POBox = Collection["postOfficeBox"][0] as string;

            if (Collection.Contains("profilePath"))
                ProfilePath = Collection["profilePath"][0] as string;

            if (Collection.Contains("sAMAccountName"))
                SAMAccountName = Collection["sAMAccountName"][0] as string;

            if (Collection.Contains("scriptPath"))
                ScriptPath = Collection["scriptPath"][0] as string;

            if (Collection.Contains("st"))
                State = Collection["st"][0] as string;

            if (Collection.Contains("streetAddress"))
                StreetAddress = Collection["streetAddress"][0] as string;

            if (Collection.Contains("userPrincipalName"))
                UserPrincipalName = Collection["userPrincipalName"][0] as string;

            if (Collection.Contains("postalCode"))
                ZipCode = Collection["postalCode"][0] as string;

            // Cast<byte[]> throws if any value is not a byte array.
            if (Collection.Contains("tokenGroups"))
                TokenGroups = Collection["tokenGroups"].Cast<byte[]>().ToList();
        }

        /// <summary>
        /// Collapses a raw pwdLastSet value to 0 or -1. Search results hold a boxed integer; a
        /// directory entry holds a COM large integer with HighPart and LowPart.
        /// </summary>
        private static int GetPasswordLastSetFlag(object Value)
        {
            // Any convertible value is widened to long, and only exactly zero maps to 0. For
            // example, 0 gives 0 and 5 gives -1.
            if (Value is IConvertible)
                return (Convert.ToInt64(Value) == 0) ? 0 : -1;

            // Non-convertible values are read through reflection as HighPart and LowPart, and both
            // must be zero for a result of 0. A null value fails at GetType, which is why
            // SaveChanges tests for null before calling this.
            int High = (int)Value.GetType().InvokeMember("HighPart", BindingFlags.GetProperty, null, Value, null);
            int Low = (int)Value.GetType().InvokeMember("LowPart", BindingFlags.GetProperty, null, Value, null);
            return (High == 0 && Low == 0) ? 0 : -1;
        }

        /// <summary>
        /// Splits the DN on commas, reverses the parts, keeps the text after each part's first '=',
        /// and joins the results with backslashes. For example, "CN=Ann
        /// Lee,OU=Staff,DC=corp,DC=local" becomes "local\corp\Staff\Ann Lee". An empty or null DN
        /// gives "".
        /// </summary>
        private string CalculatePath()
        {
            StringBuilder sb = new StringBuilder();
            List<string> tokens = new List<string>();

            if (!string.IsNullOrEmpty(DistinguishedName))
            {
                tokens.AddRange(DistinguishedName.Split(','));
                tokens.Reverse();

                foreach (string item in tokens)
                {
                    if (sb.Length > 0)
                        sb.Append("\\");

                    sb.Append(item.Trim().Substring(item.Trim().IndexOf('=') + 1));
                }
            }

            return sb.ToString();
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Works from a SID string alone, not from an instance. It refreshes tokenGroups on a newly
        /// looked-up entry and resolves each SID with a separate Search.ForGroupName call. SIDs
        /// that resolve to a null or empty name are left out.
        /// </summary>
        public static List<string> GetTokenGroups(string ObjectSIDString)
        {
            List<string> Groups = new List<string>();

            try
            {
                using (DirectoryEntry deUser = Obmezo.ActiveDirectory.Search.ForDirectoryEntry("objectSid", ObjectSIDString))
                {
                    // tokenGroups is a constructed attribute, so it has to be requested explicitly
                    // before it appears in Properties.
                    deUser.RefreshCache(new string[] { "tokenGroups" });

                    if (deUser.Properties.Contains("tokenGroups") && (deUser.Properties["tokenGroups"] != null))
                    {
                        string SID;
                        string GroupName;

                        foreach (byte[] bSID in deUser.Properties["tokenGroups"])
                        {
                            SID = Methods.ConvertBytesToStringSid(bSID);
                            GroupName = Obmezo.ActiveDirectory.Search.ForGroupName(SID);

                            if (!string.IsNullOrEmpty(GroupName))
                                Groups.Add(GroupName);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return Groups;
        }

        /// <summary>
        /// Refreshes tokenGroups on the given entry and replaces TokenGroups with a new list. If
        /// the attribute is absent, TokenGroups is left as it was. Only the assignment is taken
        /// under _lock.
        /// </summary>
        public void LoadTokenGroups(DirectoryEntry entry)
        {
            entry.RefreshCache(new string[] { "tokenGroups" });

            if (entry.Properties.Contains("tokenGroups"))
            {
                List<byte[]> tg = new List<byte[]>();
                foreach (Object sid in entry.Properties["tokenGroups"].Value as IEnumerable)
                    tg.Add((byte[])sid);

                lock (_lock)
                    TokenGroups = tg;
            }
        }

        /// <summary>
        /// Reads the value stored under the tokenGroups key, but only once that key has been
        /// written through the indexer. If the stored value is not an IEnumerable&lt;byte[]&gt;,
        /// the List constructor gets null and throws.
        /// </summary>
        public void LoadTokenGroups()
        {
            if (PropertiesLoaded.Contains("tokenGroups"))
            {
                List<byte[]> tg = new List<byte[]>(this["tokenGroups"] as IEnumerable<byte[]>);

                lock (_lock)
                    TokenGroups = tg;
            }
        }

        /// <summary>
        /// Translates every SID in TokenGroups to an account name and removes everything up to and
        /// including the first backslash. For example, "CORP\Sales" becomes "Sales", and a name
        /// without a backslash is kept as it is. Translate throws IdentityNotMappedException if any
        /// SID cannot be mapped.
        /// </summary>
        public List<string> GetGroupNames()
        {
            IdentityReferenceCollection irc = User.ExpandTokenGroups(this.TokenGroups).Translate(typeof(NTAccount));
            List<string> result = new List<string>(irc.Count);
            for (int i = 0; i < irc.Count; ++i)
            {
                string acct = irc[i].Value;
                int idx = acct.IndexOf("\\");
                if (idx < 0)
                    result.Add(acct);
                else
                {
                    acct = acct.Substring(idx + 1, acct.Length - idx - 1);
                    result.Add(acct);
                }
            }

            return result;
        }

        /// <summary>
        /// Each byte array is parsed as a binary SID starting at offset 0.
        /// </summary>
        public static IdentityReferenceCollection ExpandTokenGroups(IEnumerable<byte[]> rawTokenGroups)
        {
            IdentityReferenceCollection result = new IdentityReferenceCollection();

            foreach (byte[] sid in rawTokenGroups)
                result.Add(new SecurityIdentifier(sid, 0));

            return result;
        }

        /// <summary>
        /// Refreshes tokenGroups on the supplied entry and parses every value, without looking
        /// anything up again by SID.
        /// </summary>
        public static IdentityReferenceCollection ExpandTokenGroups(DirectoryEntry user)
        {
            user.RefreshCache(new string[] { "tokenGroups" });
            IdentityReferenceCollection result = new IdentityReferenceCollection();

            foreach (byte[] sid in user.Properties["tokenGroups"])
                result.Add(new SecurityIdentifier(sid, 0));

            return result;
        }

        /// <summary>
        /// A null or empty password is rejected before any lookup. The directory's SetPassword
        /// method is called through Invoke and then committed, and exceptions pass through
        /// unchanged.
        /// </summary>
        public static void SetPassword(string ObjectSIDString, string NewPassword)
        {
            try
            {
                if (!string.IsNullOrEmpty(NewPassword))
                {
                    using (DirectoryEntry deUser = Obmezo.ActiveDirectory.Search.ForDirectoryEntry("objectSid", ObjectSIDString))
                    {
                        if (deUser == null)
                            throw new Exception("System Error: Reloading User Object Failed.");

                        deUser.Invoke("SetPassword", new object[] { NewPassword });
                        deUser.CommitChanges();
                    }
                }
                else
                    throw new Exception("Password Cannot Be Null");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Adds (Value true) or removes (Value false) Deny rules for the change-password right, for
        /// Everyone and SELF. Only identities that already have an ACE for that right get a Deny
        /// rule, so if neither has one, nothing changes. The Deny rule copies the rights, object
        /// type and inheritance of the ACE it matches.
        /// </summary>
        public static void SetFlag_CannotChangePassword(string ObjectSIDString, bool Value)
        {
            Guid ModifyPasswordGUID = new Guid(CHANGE_PASSWORD_EXTENDED_RIGHT);
            bool PartialRightsModified = false;
            try
            {
                using (DirectoryEntry deUser = Obmezo.ActiveDirectory.Search.ForDirectoryEntry("objectSid", ObjectSIDString))
                {
                    ActiveDirectorySecurity security = deUser.ObjectSecurity;
                    // Explicit and inherited rules are both included, and identities come back as
                    // account names so they can be compared with the strings below.
                    AuthorizationRuleCollection accessControlEntries = security.GetAccessRules(true, true, typeof(NTAccount));

                    foreach (ActiveDirectoryAccessRule ace in accessControlEntries)
                    {
                        // filter on change password, and only modify the ACEs for Everyone and "NT AUTHORITY\SELF".
                        if (ace.ObjectType == ModifyPasswordGUID)
                        {
                            // Identity names are matched ignoring case (NTAccount gives
                            // "Everyone"), so only a localized name does not match.
                            if (String.Equals(ace.IdentityReference.Value, "EVERYONE", StringComparison.OrdinalIgnoreCase) || String.Equals(ace.IdentityReference.Value, "NT AUTHORITY\\SELF", StringComparison.OrdinalIgnoreCase))
                            {
                                ActiveDirectoryAccessRule rule = new ActiveDirectoryAccessRule(ace.IdentityReference, ace.ActiveDirectoryRights, AccessControlType.Deny, ace.ObjectType, ace.InheritanceType);

                                // A false return aborts the whole change before anything is
                                // written, naming the identity that failed.
                                if (!security.ModifyAccessRule(Value ? AccessControlModification.Add : AccessControlModification.Remove, rule, out PartialRightsModified))
                                    throw new Exception("ACE Not Modified: (" + ace.IdentityReference.Value + ")");
                            }
                        } 
                    }

                    // The edited descriptor has to be assigned back to the entry, or CommitChanges
                    // would not write it.
                    deUser.ObjectSecurity = security;
                    deUser.CommitChanges();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Checks the container, name and password first and throws before touching the directory
        /// if any is missing. It then creates "CN=" + CommonName as a User object, commits, sets
        /// the password, commits again and reads back the new SID. Any failure is rethrown as
        /// "Create Error." with the cause inside.
        /// </summary>
        public static User Create(DirectoryEntry Container, string CommonName, string NewPassword)
        {
                string NewUserSID = null;
            try
            {
                if (Container == null)
                { throw new Exception("Must specify a Container OU for User Creation."); }

                if (string.IsNullOrEmpty(CommonName))
                { throw new Exception("Must specify a 'CommonName' for User Creation."); }

                if (string.IsNullOrEmpty(NewPassword))
                { throw new Exception("Must specify a 'NewPassword' for User Creation."); }

                using (DirectoryEntry deUser = Container.Children.Add("CN=" + CommonName, "User"))
                {
                    // The object is stored first, since the password can only be set on an
                    // existing object.
                    deUser.CommitChanges();
                    deUser.Invoke("SetPassword", new object[] { NewPassword });
                    deUser.CommitChanges();

                    // The SID is only known after the object exists, so it is read into the cache
                    // explicitly here.
                    deUser.RefreshCache(new string[] { "objectSid" });
                    NewUserSID = Methods.ConvertBytesToStringSid((byte[])deUser.Properties["objectSid"].Value);
                }

                // Returns a User loaded by a new search on the SID, not one built from deUser.
                return Obmezo.ActiveDirectory.Search.ForUser("objectSid", NewUserSID);
            }
            catch (Exception Ex)
            {
                throw new Exception("Create Error.", Ex);
            }
        }
        #endregion

        #region Fields and Consts
        /// <summary>
        /// Keys use the default case-sensitive string comparer, so "objectGuid" and "objectGUID"
        /// would be separate entries.
        /// </summary>
        private Dictionary<string, object> _Values = new Dictionary<string, object>();
        /// <summary>
        /// Names in the order they were first written, with no duplicates. SaveChanges consults
        /// this list.
        /// </summary>
        private List<string> _PropertiesLoaded = new List<string>();

        /// <summary>
        /// Attribute-name constants matching the keys used above, plus userAccountControl bit flags
        /// and the made-up keys that are never written to the directory.
        /// </summary>
        public class Properties
        {
            public const string ACCOUNTCONTROL = "userAccountControl";
            public const string ASSISTANT = "assistant";
            public const string CELLPHONE = "mobile";
            public const string CHANGED = "whenChanged";
            public const string CITY = "l";
            public const string COMMONNAME = "cn";
            public const string COMPANY = "company";
            public const string CREATED = "whenCreated";
            public const string DEPARTMENT = "department";
            public const string DESCRIPTION = "description";
            public const string DISTINGUISHEDNAME = "distinguishedName";
            public const string EMAILADDRESS = "mail";
            public const string EMPLOYEEID = "employeeId";
            public const string FAXNUMBER = "facsimileTelephoneNumber";
            public const string FIRSTNAME = "givenName";
            public const string FULLDISPLAYNAME = "displayName";
            public const string HOMEDIRECTORY = "homeDirectory";
            public const string HOMEDRIVE = "homeDrive";
            public const string HOMEPHONE = "homePhone";
            public const string LASTNAME = "sn";
            public const string LOGONCOUNT = "logonCount";
            public const string MEMBEROF = "memberOf";
            public const string MIDDLEINITAL = "initials";
            public const string NOTES = "info";
            public const string OBJECTGUID = "objectGuid";
            public const string OBJECTSID = "objectSid";
            public const string OFFICE = "physicalDeliveryOfficeName";
            public const string PASSWORDLASTSET = "pwdLastSet";
            public const string POBOX = "postOfficeBox";
            public const string PROFILEPATH = "profilePath";
            public const string SAMACCOUNTNAME = "sAMAccountName";
            public const string SCRIPTPATH = "scriptPath";
            public const string STATE = "st";
            public const string STREETADDRESS = "streetAddress";
            public const string TOKENGROUPS = "tokenGroups";
            public const string USERPRINCIPALNAME = "userPrincipalName";
            public const string ZIPCODE = "postalCode";

            /// <summary>
            /// These bits combine within AccountControl. For example, a disabled normal account is
            /// 0x200 | 0x2 = 0x202.
            /// </summary>
            public const int FLAG_DISABLEACCOUNT = 0x00002;
            public const int FLAG_NORMALACCOUNT = 0x00200;
            public const int FLAG_DONTEXPIREPASSWORD = 0x10000;

            /// <summary>
            /// These keys exist only in the dictionary. No code path writes them to the directory.
            /// </summary>
            public const string OBJECTGUIDSTRING = "objectGuidString";
            public const string OBJECTSIDSTRING = "objectSidString";
            public const string PATH = "Path";
        }

        const string CHANGE_PASSWORD_EXTENDED_RIGHT = "{AB721A53-1E2F-11D0-9819-00AA0040529B}";

        /// <summary>
        /// Taken only around the TokenGroups assignments in the LoadTokenGroups overloads. No other
        /// member locks on it.
        /// </summary>
        private System.Object _lock = new System.Object();
        #endregion
    }
}
