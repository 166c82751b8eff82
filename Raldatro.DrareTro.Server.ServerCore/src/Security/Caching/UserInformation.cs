using System;
using System.Collections;
using System.Collections.Generic;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;


using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Caching
{
	/// <summary>
	/// Encapsulates the information retained about a user in the cache
	/// </summary>
	public class UserInformation
	{
		#region Initializing

		/// <summary>
		/// instantiates a UserInformation
		/// </summary>
		public UserInformation ()
		{}

        /// <summary>
        /// Instantiates a UserInformation with phone and email
        /// </summary>
        /// <param name="userJID">DrareTro JID</param>
        /// <param name="userFriendlyName">name to display in the client</param>
        /// <param name="phoneNumber">phone number associated with the account</param>
        /// <param name="emailAddresses">Email associated with the account</param>
        public UserInformation(JabberID userJID, string userFriendlyName, string phoneNumber, string emailAddresses)
            : this(userJID, userFriendlyName)
        {
            _phone = phoneNumber;
            _email = emailAddresses;
        }

        /// <summary>
        /// Instantiates a UserInformation
        /// </summary>
        /// <param name="userJID">DrareTro JID</param>
        /// <param name="userFriendlyName">name to display in the client</param>
		public UserInformation (JabberID userJID, string userFriendlyName)
		{
			_jid = userJID;
			_friendlyName = userFriendlyName;
		}

		#endregion

		#region Public properties

        /// <summary>
        /// Retrieves the user's phone numebr
        /// </summary>
		public string Phone
		{
			get { return _phone; }
			set { 
  			if (value == null) throw new ArgumentNullException ("value");
				_phone = value;
			}
		}

        /// <summary>
        /// Retrieves the user's email
        /// </summary>
		public string Email
		{
			get { return _email; }
			set { 
  			if (value == null) throw new ArgumentNullException ("value");
				_email = value;
			}
		}
		/// <summary>
		/// returns the JID used as the Key for this record.
		/// </summary>
		/// <remarks>Use this instead of trying to get this value directly</remarks>
		public Raldatro.DrareTro.Base.JabberID JID
		{
			get { return _jid; }
			set { _jid = value; }
		}

        /// <summary>
        /// returns the name displayed for the user.
        /// </summary>
		/// <remarks>Use this instead of trying to get this value directly</remarks>
		public string FriendlyName
		{
			get { return _friendlyName;  }
			set 
			{ 
			  if (value == null) throw new ArgumentNullException ("value");
			  _friendlyName = value; 
			}

		}

		/// <summary>
		/// The values hashtable that caller can access at their convenience
		/// </summary>
		/// <remarks>This hashtable is Long ie no storage is enforced for these values</remarks>
		public Hashtable LongKeyValues
		{
			get 
			{ 
		  	if (_longKeyValues == null) { _longKeyValues = new Hashtable();	}
				return _longKeyValues;
			}
		}

		/// <summary>
		/// The values hashtable that caller can access at their convenience
		/// </summary>
		/// <remarks>This hashtable is Short ie storage is enforced for these values</remarks>
		public Hashtable ShortKeyValues
		{
			get 
			{ 
	  		if (_shortKeyValues == null) { _shortKeyValues = new Hashtable();	}
				return _shortKeyValues;
			}
		}
		#endregion

		#region Private Members
        private JabberID _jid;
        private string _friendlyName = string.Empty;
        private string _phone = string.Empty;
        private string _email = string.Empty;
        private Hashtable _longKeyValues;
        private Hashtable _shortKeyValues;
        private Dictionary<string, RoleInformation> _roles;


		#endregion
	}

	/// <summary>
	/// Simple strongly typed collection class.
	/// </summary>
	public class UserInformationCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Adds an item to an instance of this strongly typed collection
		/// </summary>
		public int Add (UserInformation item)
		{
			return this.List.Add(item);
		}

		/// <summary>
		/// Index accessor to this collection class.
		/// </summary>
		public UserInformation this[int index]
		{
			get
			{
				return ((UserInformation)(this.List[index]));
			}
			set
			{
				this.List[index] = value;
			}
		}
	}

	/// <summary>
	/// Dictionary keyed on JID type.
	/// </summary>
	public class UserInformationDictionary : Raldatro.DrareTro.Base.JabberIDDictionaryBase
	{

		/// <summary>
		/// Creates an integral copy of this dictionary
		/// </summary>
		/// <returns>New UserInformationDictionary</returns>
		public UserInformationDictionary CreateCopy()
		{
			UserInformationDictionary newDic = new UserInformationDictionary();
			foreach (UserInformation user in this.Values) newDic.Add(user);
			return newDic;
		}

		/// <summary>
		/// Adds an item to an instance of this strongly typed collection
		/// </summary>
		public void Add (UserInformation user)
		{
			base.AddJabberIDItem(user.JID, user);
		}

		/// <summary>
		/// Indexer class for this strongly typed collection.
		/// </summary>
    public UserInformation this[JabberID userJID]
		{
			get
			{
				return (UserInformation)base.GetJabberIDItem(userJID);
			}
			set
			{
				base.SetJabberIDItem(userJID, value);
			}
		}

	}
}
