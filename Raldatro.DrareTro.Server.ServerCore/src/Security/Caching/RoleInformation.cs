/*
 * Holds role data for the security cache. RoleInformation is one named role in an XMPP domain with
 * two lazily created Hashtables of values. RoleInformationDictionary indexes roles by lower-cased
 * friendly name, so lookups ignore case. RoleInformationCollection is an ordered, typed list of
 * roles.
 */
using System;
using System.Collections.Generic;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Caching
{
	/// <summary>
	/// Represents a reusable Role that can be assigned to users.
	/// </summary>
	public class RoleInformation
	{
		#region Construction
		/// <summary>
		/// Id stays an empty string until it is assigned.
		/// </summary>
		public RoleInformation(string roleName, string xmppDomain)
		{
			_friendlyName = roleName;
			_domain = xmppDomain;
		}
		#endregion
		#region Properties
		private System.Collections.Hashtable _longKeyValues;
		private System.Collections.Hashtable _shortKeyValues;
		private string _Id = string.Empty;
		private string _friendlyName = string.Empty;
		private string _domain = string.Empty;
		
		public string Id
		{
			get{return _Id;}
			set {_Id =value;}
		}

        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

		public string FriendlyName
		{
			get{return _friendlyName;}
			set
			{
				// Null is rejected; an empty string is accepted.
				if(value == null)
					throw new ArgumentNullException("value");
				_friendlyName =value;
			}
		}
		
		public System.Collections.Hashtable LongKeyValues
		{
			get
			{
				// Created on first read, so this property and ShortKeyValues never return null.
				if(_longKeyValues == null)
					_longKeyValues =new System.Collections.Hashtable();
				return _longKeyValues;
			}
		}

		public System.Collections.Hashtable ShortKeyValues
		{
			get
			{
				if(_shortKeyValues == null)
					_shortKeyValues =new System.Collections.Hashtable();
				return _shortKeyValues;
			}
		}
		#endregion
	}

	public class RoleInformationDictionary : System.Collections.DictionaryBase
	{

		/// <summary>
		/// Names come out in hashtable order with their original casing, not the lower-cased keys.
		/// </summary>
		public string[] GetRoleNamesAsArray()
		{
			List<string> internalArray = new List<string>();
			foreach (RoleInformation ri in this.InnerHashtable.Values)
				internalArray.Add(ri.FriendlyName);

			return internalArray.ToArray();
		}
		public bool Contains(string roleName)
		{
			// Keys are stored lower-cased, so "Admins" matches "admins". A null roleName throws
			// NullReferenceException from ToLower.
			return(InnerHashtable.Contains(roleName.ToLower()));
		}
		/// <summary>
		/// A second role whose name differs only in case is ignored and the first is kept. For
		/// example, adding "Admin" then "ADMIN" leaves one entry, keyed "admin", holding the first
		/// role.
		/// </summary>
		public void Add(RoleInformation Role)
		{
			string Key = Role.FriendlyName.ToLower();
			if (InnerHashtable.ContainsKey(Key))
                return;
			InnerHashtable.Add(Key, Role);
		}

		public System.Collections.ICollection Keys
		{
			get
			{
				return(InnerHashtable.Keys);
			}
		}

		public System.Collections.ICollection Values
		{
			get
			{
				return(InnerHashtable.Values);
			}
		}

		public RoleInformation this[string friendlyName]
		{
			get
			{
				return((RoleInformation)InnerHashtable[friendlyName.ToLower()]);
			}
			// Unlike Add, the setter overwrites an existing entry. The key comes from the index
			// argument, not from the assigned role's FriendlyName.
			set
			{
				InnerHashtable[friendlyName.ToLower()]=value;
			}
		}
	}

	public class RoleInformationCollection : System.Collections.CollectionBase
	{
		public int Add(RoleInformation item)
		{
			// Returns the position at which the role was inserted.
			return List.Add( item );
		}

		public RoleInformation this[int index]
		{
			get{return (RoleInformation)List[index];}
			set{List[index]=value;}
		}
	}
}
