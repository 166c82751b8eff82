/*
 * Wraps a directory group object. It reads the basic attributes from a search result, a property
 * collection or a directory entry into a key/value store, then loads the full member and memberOf
 * lists through ranged retrieval. Every typed property reads and writes through the string
 * indexer, which also records the key as loaded, and SaveChanges uses that loaded set to decide
 * which attributes to write. Membership edits are queued in MemberActions as Add or Remove marks
 * and reach the directory only when SaveChanges runs, which then resets the marks. Each public
 * constructor queries the directory by the object SID string.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace Obmezo.ActiveDirectory
{
    public class Group
    {
        /// <summary>
        /// Keys are directory attribute names or the custom keys in Properties.
        /// </summary>
        private Dictionary<string, object> _Values = new Dictionary<string, object>();
        /// <summary>
        /// Each key appears at most once, added the first time it is set through the indexer.
        /// </summary>
        private List<string> _PropertiesLoaded = new List<string>();

        /// <summary>
        /// Loads nothing and contacts no directory; MemberActions stays null until set.
        /// </summary>
        protected Group() { }

        public Group(ResultPropertyCollection Collection)
        {
            PopulateFields(Collection);
        }

        public Group(PropertyCollection Collection)
        {
            PopulateFields(Collection);
        }

        public Group(DirectoryEntry UserDirectoryEntry)
        {
            PopulateFields(UserDirectoryEntry.Properties);
        }

        private void SetPropertyLoaded(string Key)
        {
            if(!_PropertiesLoaded.Contains(Key))
            {
                _PropertiesLoaded.Add(Key);
            }
        }

        /// <summary>
        /// A page that comes back with exactly this many values is taken to mean more may remain.
        /// </summary>
        const int RangedPageSize = 1500;

        /// <summary>
        /// Replaces both lists with empty ones, then pages through "member" and then "memberOf"
        /// with open-ended "start-*" ranges. For example, with 3200 members, requests start at 0,
        /// 1500 and 3000; the first two return 1500 values each and the third returns 200, which
        /// ends the loop. With exactly 3000 members, a fourth request returning no values ends it.
        /// </summary>
        private void GetRangedValues()
        {
            MemberActions = new SortedDictionary<string, MemberAction>();
            MemberOf = new List<string>();
            int PageSize = RangedPageSize;
            int PageNumber = 0;
            int Start = 0;
            int Values = 0;

            // The entry is found by SID string, so ObjectSIDString must already be set when this
            // runs.
            using(DirectoryEntry domain = Search.ForDirectoryEntry("objectSid", ObjectSIDString))
            {
                PageNumber = 0;

                do
                {
                    Values = 0;
                    Start = PageNumber * PageSize;
                    domain.RefreshCache(new string[]{"member;range=" + Start + "-" + "*"});

                    if(domain.Properties["member"] != null)
                    {
                        Values = domain.Properties["member"].Count;

                        foreach(string Member in domain.Properties["member"])
                        {
                            // Every loaded member starts as None, the saved state; Dictionary.Add
                            // throws ArgumentException if a value appears twice across pages.
                            MemberActions.Add(Member, MemberAction.None);
                        }
                    }

                    PageNumber ++;
                }
                while(Values == PageSize);

                PageNumber = 0;

                do
                {
                    Values = 0;
                    Start = PageNumber * PageSize;
                    domain.RefreshCache(new string[]{"memberOf;range=" + Start + "-" + "*"});

                    if(domain.Properties["memberOf"] != null)
                    {
                        Values = domain.Properties["memberOf"].Count;

                        foreach(string Member in domain.Properties["memberOf"])
                        {
                            MemberOf.Add(Member);   
                        }
                    }

                    PageNumber ++;
				} while(Values == PageSize);
            }

            // MemberOf is sorted with the default string comparer; members are already ordered by
            // the SortedDictionary.
            MemberOf.Sort();
        }

        private void PopulateFields(ResultPropertyCollection Collection)
        {
            if(Collection.Contains("whenChanged"))
            {
                // Only the first value is used, converted to local time.
                Changed = Convert.ToDateTime(Collection["whenChanged"][0]).ToLocalTime();
            }

            if(Collection.Contains("cn"))
            {
                CommonName = (Collection["cn"][0] as string);
            }

            if(Collection.Contains("whenCreated"))
            {
                Created = Convert.ToDateTime(Collection["whenCreated"][0]).ToLocalTime();
            }

            if(Collection.Contains("distinguishedName"))
            {
                DistinguishedName = (Collection["distinguishedName"][0] as string);
            }

            if(Collection.Contains("objectGuid"))
            {
                ObjectGUID = Collection["objectGuid"][0] as Byte[];
                // The string form is stored next to the raw bytes under a custom key.
                ObjectGUIDString = Methods.ConvertBytesToStringGUID(ObjectGUID);
            }

            if(Collection.Contains("objectSid"))
            {
                ObjectSID = Collection["objectSid"][0] as Byte[];
                ObjectSIDString = Methods.ConvertBytesToStringSid(ObjectSID);
            }

            if(Collection.Contains("sAMAccountName"))
            {
                SAMAccountName = (Collection["sAMAccountName"][0] as string);
            }

            // Runs after the SID is read, because the ranged query looks the entry up by it.
            GetRangedValues();
        }

        /// <summary>
        /// Same mapping as the ResultPropertyCollection overload; a change to one must be made in
        /// both.
        /// </summary>
        private void PopulateFields(PropertyCollection Collection)
        {
            if(Collection.Contains("whenChanged"))
            {
                Changed = Convert.ToDateTime(Collection["whenChanged"][0]).ToLocalTime();
            }

            if(Collection.Contains("cn"))
            {
                CommonName = (Collection["cn"][0] as string);
            }

            if(Collection.Contains("whenCreated"))
            {
                Created = Convert.ToDateTime(Collection["whenCreated"][0]).ToLocalTime();
            }

            if(Collection.Contains("distinguishedName"))
            {
                DistinguishedName = (Collection["distinguishedName"][0] as string);
            }

            if(Collection.Contains("objectGuid"))
            {
                ObjectGUID = Collection["objectGuid"][0] as Byte[];
                ObjectGUIDString = Methods.ConvertBytesToStringGUID(ObjectGUID);
            }

            if(Collection.Contains("objectSid"))
            {
                ObjectSID = Collection["objectSid"][0] as Byte[];
                ObjectSIDString = Methods.ConvertBytesToStringSid(ObjectSID);
            }

            if(Collection.Contains("sAMAccountName"))
            {
                SAMAccountName = (Collection["sAMAccountName"][0] as string);
            }

            GetRangedValues();
        }

        /// <summary>
        /// Keys used with the indexer; all but the last three are directory attribute names.
        /// </summary>
        public class Properties
        {
            public const string CHANGED = "whenChanged";
            public const string COMMONNAME = "cn";
            public const string CREATED = "whenCreated";
            public const string DISTINGUISHEDNAME = "distinguishedName";
            public const string MEMBER = "member";
            public const string MEMBEROF = "memberOf";
            public const string OBJECTGUID = "objectGuid";
            public const string OBJECTSID = "objectSid";
            public const string SAMACCOUNTNAME = "sAMAccountName";
            public const string TOKENGROUPS = "tokenGroups";

            // These are custom properties used to display the Binary Values in strings...
            public const string OBJECTGUIDSTRING = "objectGuidString";
            public const string OBJECTSIDSTRING = "objectSidString";
            public const string MEMBERACTIONS = "MemberActions";
        }

        /// <summary>
        /// A missing key reads as null instead of throwing; every set adds or replaces the value
        /// and marks the key loaded, even when the value is null.
        /// </summary>
        public object this[string Key]
        {
            get 
            {
                if(!_Values.ContainsKey(Key))
                {
                    return null;
                }
                else
                {
                    return _Values[Key];
                }
            }
            set
            {
                if(_Values.ContainsKey(Key))
                {
                    _Values[Key] =  value;
                }
                else
                {
                    _Values.Add(Key, value);
                }

                SetPropertyLoaded(Key);
            }
        }

        public DateTime Changed
        {
            get 
            { 
                // An unset date reads as DateTime.MinValue.
                if(this[Properties.CHANGED] == null)
                {
                    return DateTime.MinValue;
                }

                return (DateTime)this[Properties.CHANGED]; 
            }
            private set { this[Properties.CHANGED] = value; }
        }

        public string CommonName
        {
            get { return this[Properties.COMMONNAME] as string; }
            set { this[Properties.COMMONNAME] = value; }
        }

        public DateTime Created
        {
            get 
            { 
                if(this[Properties.CREATED] == null)
                {
                    return DateTime.MinValue;
                }

                return (DateTime)this[Properties.CREATED];
            }
            private set { this[Properties.CREATED] = value; }
        }

        public string DistinguishedName
        {
            get { return this[Properties.DISTINGUISHEDNAME] as string; }
            private set { this[Properties.DISTINGUISHEDNAME] = value; }
        }

        public List<string> MemberOf
        {
            get 
            {
                // When unset, a new empty list is returned on each call, so items added to it are
                // not kept.
                return (List<string>)(this[Properties.MEMBEROF] ?? new List<string>());
            }
            private set { this[Properties.MEMBEROF] = value; }
        }

        /// <summary>
        /// A copy of the MemberActions keys in sorted order, including members still queued for Add
        /// or Remove.
        /// </summary>
        public List<string> Members
        {
            get
            {
                List<string> members = new List<string>();

                foreach(string item in MemberActions.Keys)
                {
                    members.Add(item);
                }

                return members;
            }
        }

        /// <summary>
        /// Null until GetRangedValues has run.
        /// </summary>
        public SortedDictionary<string, MemberAction> MemberActions
        {
            get 
            {
                return this[Properties.MEMBERACTIONS] as SortedDictionary<string, MemberAction>;
            }
            private set { this[Properties.MEMBERACTIONS] = value; }
        }

        public Byte[] ObjectGUID
        {
            get { return this[Properties.OBJECTGUID] as Byte[]; }
            private set { this[Properties.OBJECTGUID] = value;}
        }

        public string ObjectGUIDString
        {
            get { return this[Properties.OBJECTGUIDSTRING] as string; }
            private set { this[Properties.OBJECTGUIDSTRING] = value; }
        }

        public Byte[] ObjectSID
        {
            get { return this[Properties.OBJECTSID] as Byte[]; }
            private set { this[Properties.OBJECTSID] = value; }
        }

        public string ObjectSIDString
        {
            get { return this[Properties.OBJECTSIDSTRING] as string; }
            private set { this[Properties.OBJECTSIDSTRING] = value; }
        }

        public string SAMAccountName
        {
            get { return this[Properties.SAMACCOUNTNAME] as string; }
            set { this[Properties.SAMACCOUNTNAME] = value; }
        }

        /// <summary>
        /// True once the key has been set through the indexer, including when it was set to null.
        /// </summary>
        public bool IsPropertyLoaded(string Key)
        {
            if(_PropertiesLoaded.Contains(Key))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Queues Add only for an unknown DN; a DN already present under any mark, including
        /// Remove, returns false and keeps its mark.
        /// </summary>
        public bool AddMember(string DistinguishedName)
        {
            if(!MemberActions.ContainsKey(DistinguishedName))
            {
                MemberActions.Add(DistinguishedName, MemberAction.Add);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// For a member queued as Add that has not yet been saved, this drops the queued entry,
        /// so nothing is sent to the directory on save.
        /// </summary>
        public bool RemoveMember(string DistinguishedName)
        {
            // A member with mark None or Remove is marked Remove; an unknown DN returns false.
            if(MemberActions.ContainsKey(DistinguishedName))
            {
                if(MemberActions[DistinguishedName] == MemberAction.Add)
                {
                    MemberActions.Remove(DistinguishedName);
                }
                else
                {
                    MemberActions[DistinguishedName] = MemberAction.Remove;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the account name first, then invokes each queued membership change and commits.
        /// Only after that commit succeeds are the marks reset, so a failure leaves them queued for
        /// another call. Any exception is rethrown wrapped as "Save Error." with the original as
        /// its inner exception.
        /// </summary>
        public void SaveChanges()
        {
            List<string> Add = new List<string>();
            List<string> Delete = new List<string>();

            try
            {
                using(DirectoryEntry Entry = Search.ForDirectoryEntry("objectSid", ObjectSIDString))
                {
                    // Throws when SAMAccountName was set to null. The write happens only if the
                    // property was set or loaded.
                    if(_PropertiesLoaded.Contains("sAMAccountName") &&
                        !SAMAccountName.Equals(Entry.Properties["sAMAccountName"].Value))
                    {
                        // Written only when the loaded value differs from the value currently on
                        // the entry.
                        Entry.Properties["sAMAccountName"].Value = SAMAccountName;
                    }

                    // Marks are collected into Add and Delete and applied after the loop, because
                    // changing a dictionary while enumerating its keys throws
                    // InvalidOperationException.
                    foreach(string MemberDN in MemberActions.Keys)
                    {
                        if(MemberActions[MemberDN] == MemberAction.Add)
                        {
                            Entry.Invoke(MemberAction.Add.ToString(), new object[]{"LDAP://" + MemberDN});
                            Add.Add(MemberDN);
                        }
                        else if(MemberActions[MemberDN] == MemberAction.Remove)
                        {
                            Entry.Invoke(MemberAction.Remove.ToString(), new object[]{"LDAP://" + MemberDN});
                            Delete.Add(MemberDN);
                        }
                    }

                    Entry.CommitChanges();

                    foreach(string MemberDN in Add)
                    {
                        // Saved additions become ordinary members, and saved removals leave the
                        // dictionary.
                        MemberActions[MemberDN] = MemberAction.None;
                    }

                    foreach(string MemberDN in Delete)
                    {
                        MemberActions.Remove(MemberDN);
                    }

                    if(_PropertiesLoaded.Contains("cn"))
                    {
                        if(!object.Equals(Entry.Properties["cn"].Value, CommonName))
                        {
                            // Rename takes the relative name "CN=" plus the new common name and is
                            // committed on its own, after the membership changes.
                            Entry.Rename("CN=" + CommonName);
                            Entry.CommitChanges();
                        }
                    }
                }
            }
            catch(Exception Ex)
            {
                throw new Exception("Save Error.", Ex);
            }
        }

        /// <summary>
        /// None means saved and unchanged, Add means a pending addition, and Remove means a pending
        /// removal. SaveChanges uses the ToString names of Add and Remove as directory method
        /// names, so renaming these members changes which methods are invoked.
        /// </summary>
        public enum MemberAction
        {
            None,
            Add,
            Remove,
        }
    }
}
