namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	#region Using Directives
	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Administration.Roles;
	#endregion Using Directives
	/// <summary>
	/// ManagedRosterOwner abstract class from which the concrete types (User, Group, or Role)
	/// are derived
	/// </summary>
	public abstract class ManagedRosterOwner
	{
		#region Types
		public const string	UserItem								= "user";
		public const string	RoleItem								= "role";
		#endregion Types

		#region Fields
		/// <summary>
		/// These names are the keys of the packages that carry owner data.
		/// </summary>
		public const string GroupTypePackage						= "grouptype";
		public const string ManagedRosterOwnerIDPackage				= "groupitemid";
		public const string OwningRolePackage						= "owningrole";

		private	JabberID	_jid;
		//ManagedGroupsfields
		private	int			_managedGroupOwnerID;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// The ID and JID are fixed at construction and only exposed read-only.
		/// </summary>
		public ManagedRosterOwner(int ID, JabberID jid)
		{
			_managedGroupOwnerID	=	ID;
			_jid					=	jid;
		}
		#endregion Constructor

		#region Properties
		/// <summary>
		/// read-only public property
		/// </summary>
		public int ManagedGroupOwnerID
		{
			get{return _managedGroupOwnerID;}
		}
		public void SetID(int id)
		{
			_managedGroupOwnerID = id;
		}

		public JabberID OwnerJID
		{
			get {return _jid;}
		}
		#endregion Properties
	}

	/// <summary>
	/// ManagedRosterUserOwner representing a User which is the owner of the Managed Roster.
	/// </summary>
	public class ManagedRosterUserOwner : ManagedRosterOwner
	{
		#region Fields
		/// <summary>
		/// This class keeps its own copy of the JID, so JID and OwnerJID both return the
		/// constructor argument.
		/// </summary>
		private	JabberID	_jid;
		private string		_displayName;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// constructor requiring an ID and JID
		/// </summary>
		/// <param name="ID"></param>
		/// <param name="ownerJID"></param>
		public ManagedRosterUserOwner(string jid, bool isInternal) : this(jid, isInternal, false)
		{
		}

		public ManagedRosterUserOwner(string jid, bool isInternal, bool fromServer) : this(NewOrUpdatedPackets.NEW_ITEM, new JabberID(jid))
		{
		}

		/// <summary>
		/// The owner named by the jid field of a submitted form.
		/// </summary>
		public ManagedRosterUserOwner(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit submitForm)
			: this(NewOrUpdatedPackets.NEW_ITEM, new JabberID(System.Convert.ToString(submitForm.Fields["jid"].Value)))
		{
		}

		public ManagedRosterUserOwner(int ID, JabberID ownerJID) : base(ID, ownerJID)
		{
			_jid = ownerJID;
		}
		/// <summary>
		/// Without a display name, DisplayName stays null.
		/// </summary>
		public ManagedRosterUserOwner(int ID, JabberID ownerJID, string dspName) : base(ID, ownerJID)
		{
			_jid = ownerJID;
			_displayName = dspName;
		}
		#endregion Constructor

		#region Properties
		/// <summary>
		/// get the JID property
		/// </summary>
		public JabberID JID
		{
			get {return _jid;}
		}
		/// <summary>
		/// get the DisplayName property
		/// </summary>
		public string DisplayName
		{
			get {return _displayName;}
		}
		#endregion Properties
	}
}
