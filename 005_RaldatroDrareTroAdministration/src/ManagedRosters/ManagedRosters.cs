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
		/// <summary>
		/// Neither constructor assigns this field, so it stays null.
		/// </summary>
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
		}

		/// <summary>
		/// construct a ManagedRosters collection from a Draretro rowset
		/// </summary>
		/// <param name="ds"></param> Draretro Managed Roster rowset
		/// <param name="mrf"></param> ManagedRosterFactory instantiating this ManagedRosters collection
		public ManagedRosters(ManagedRosterFactory mrf, DataSet ds)
		{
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
		}

		/// <summary>
		/// simple overload to method Add(item, raiseAdddEvent)
		/// </summary>
		/// <param name="item"></param>
		public void Add(ManagedRoster item){
		}

		/// <summary>
		/// remove an item from this collection
		/// </summary>
		/// <param name="item"></param> a ManagedRoster object
		public void Remove(ManagedRoster item)
		{}

		/// <summary>
		/// remove an item - overload
		/// </summary>
		/// <param name="managedRosterName"></param>
		public void Remove(JabberID managedRosterName)
		{}

		/// <summary>
		/// checks whether the collection holds an item
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool Contains(int id)
		{
			// Both Contains overloads always return false, whatever the argument.
			return false;
		}
		public bool Contains(JabberID jid)
		{
			return false;
		}

		/// <summary>
		/// method Item
		/// returns an item from the collection based on a JID
		/// </summary>
		/// <param name="jid"></param>
		/// <returns></returns>
		public ManagedRoster Item(JabberID jid)
		{
			// Both Item lookups always return null, so callers must handle null.
			return null;
		}

		/// <summary>
		/// read access by ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public ManagedRoster Item(int id)
		{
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
