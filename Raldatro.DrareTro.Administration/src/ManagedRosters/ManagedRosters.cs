namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	#region Using Directives
	using System.Collections;
	using System.Data;

	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Administration.Roles;
	#endregion Using Directives

	/// <summary>
	/// ManagedGroups - Collection of ManagedRosters extending CollectionBase.  Control Name transmissions
	/// is factored into ManagedRosterList to enhance code reusability
	/// </summary>
	public class ManagedRosters : CollectionBase
	{

		#region Assorted Types
		/// <summary>
		/// public method type to signal registration to the 
		/// OnAfterAddEvent events of this collection
		/// </summary>
		public delegate void OnAfterAddEventHandler(ManagedRoster itemAdded);
		public delegate void OnAfterRemoveEventHandler(ManagedRoster itemRemoved);
		#endregion Assorted Types

		#region Fields
		private	ManagedRosterFactory _managedRosterFactory;
		#endregion Fields

		#region Events
		/// <summary>
		/// public event to which objects may register for events after
		/// a ManagedRoster object is added to this collection
		/// </summary>
		public event ManagedRosters.OnAfterAddEventHandler OnAfterAdd;
		public event ManagedRosters.OnAfterRemoveEventHandler OnAfterRemove;
		#endregion Events

		#region Constructors
		/// <summary>
		/// constructor accepting a ManagedRosterFactory
		/// </summary>
		/// <param name="mrf"></param> - ManagedRosterFactory instantiating this ManagedRosters collection
		public ManagedRosters(ManagedRosterFactory mrf)
		{
			_managedRosterFactory = mrf;
		}

		/// <summary>
		/// construct a ManagedRosters collection from a Draretro rowset
		/// </summary>
		/// <param name="ds"></param> Draretro Managed Roster rowset
		/// <param name="mrf"></param> ManagedRosterFactory instantiating this ManagedRosters collection
		public ManagedRosters(ManagedRosterFactory mrf, DataSet ds) : this(mrf)
		{
			// A domain without rosters gives no table at all.
			if (ds == null || ds.Tables.Count == 0)
				return;
			foreach (DataRow row in ds.Tables[0].Rows)
				this.Add(new ManagedRoster(mrf,
					System.Convert.ToInt32(row["ManagedGroupID"]),
					new JabberID(System.Convert.ToString(row["ManagedGroupJID"])),
					Text(row, "DisplayName"),
					Text(row, "Description"),
					Flag(row, "BroadcastEnabled"),
					Flag(row, "BroadcastOffline"),
					Flag(row, "PrioritizedGroup")), false);
		}

		/// <summary>
		/// A column's text; a column that no row fills does not come through in the command's result.
		/// </summary>
		private static string Text(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) ? System.Convert.ToString(row[column]) : string.Empty;
		}

		private static bool Flag(DataRow row, string column)
		{
			string value = Text(row, column);
			return value == "1" || value.ToLower() == "true";
		}
		#endregion Constructors

		#region Methods
		/// <summary>
		/// Both sort methods leave the order as it is.
		/// </summary>
		public void SortByGroupName()	{}
		public void SortByDisplayName()	{}

		/// <summary>
		/// add a ManagedRoster to this collection
		/// </summary>
		/// <param name="item"></param>
		/// <param name="raiseAddEvent"></param> if true, raise a public event to complete an add operation
		///  once this collection's base method has been invoked.  if false, the event is not raised
		///  and you will need to register for the event so that you may call Factory.Associate( ... )
		///  to authorise an "add" on the bus
		public void Add(ManagedRoster item, bool raiseAddEvent)
		{
			InnerList.Add(item);
			if (raiseAddEvent && OnAfterAdd != null)
				OnAfterAdd(item);
		}

		/// <summary>
		/// simple overload to method Add(item, raiseAdddEvent)
		/// </summary>
		/// <param name="item"></param>
		public void Add(ManagedRoster item){
			Add(item, true);
		}

		/// <summary>
		/// remove an item from this collection
		/// </summary>
		/// <param name="item"></param> a ManagedRoster object
		public void Remove(ManagedRoster item)
		{
			InnerList.Remove(item);
			if (OnAfterRemove != null)
				OnAfterRemove(item);
		}

		/// <summary>
		/// remove an item - overload
		/// </summary>
		/// <param name="managedRosterName"></param>
		public void Remove(JabberID managedRosterName)
		{
			ManagedRoster item = Item(managedRosterName);
			if (item != null)
				Remove(item);
		}

		/// <summary>
		/// checks whether the collection holds an item
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool Contains(int id)
		{
			return Item(id) != null;
		}
		public bool Contains(JabberID jid)
		{
			return Item(jid) != null;
		}

		/// <summary>
		/// method Item
		/// returns an item from the collection based on a JID
		/// </summary>
		/// <param name="jid"></param>
		/// <returns></returns>
		public ManagedRoster Item(JabberID jid)
		{
			foreach (ManagedRoster roster in InnerList)
				if (roster.Name.Equals(jid))
					return roster;
			return null;
		}

		/// <summary>
		/// read access by ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public ManagedRoster Item(int id)
		{
			foreach (ManagedRoster roster in InnerList)
				if (roster.ID == id)
					return roster;
			return null;
		}
		#endregion Methods
	}

	/// <summary>
	/// ManagedRosterRoleItem class implementing an item of type role which is a
	/// member of a MangedRoster
	/// </summary>
	public class ManagedRosterRoleItem : ManagedRosterItem
	{
		#region Fields
		private Role _role;
		#endregion Fields
		#region Constructors
		/// <summary>
		/// constructor accepting a role
		/// </summary>
		/// <param name="role"></param>
		public ManagedRosterRoleItem(string roleName, bool isInternal) : this(new Role(null, roleName, null))
		{
		}

		public ManagedRosterRoleItem(Role role) : base(null)
		{
			_role = role;
		}
		#endregion Constructors
		#region Properties
		public Role Role
		{
			get {return _role;}
		}
		#endregion Properties
	}
}
