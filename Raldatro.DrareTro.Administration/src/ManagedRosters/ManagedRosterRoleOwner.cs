using Raldatro.DrareTro.Administration.Roles;

namespace Raldatro.DrareTro.Administration.ManagedRosters
{
	/// <summary>
	/// Managed Roster scoped to a DrareTro Role.
	/// </summary>
	public class ManagedRosterRoleOwner : ManagedRosterOwner
	{
		/// <summary>
		/// The role is stored as given, including null, and never changes after construction.
		/// </summary>
		Role _role;

		public ManagedRosterRoleOwner(
			int id,
			Role role) : base(id, null)
		{
			_role = role;
		}

		/// <summary>
		/// The DrareTro Role that this managed roster will be scoped under.
		/// </summary>
		public ManagedRosterRoleOwner(string roleName, bool isInternal) : this(NewOrUpdatedPackets.NEW_ITEM, new Role(null, roleName, null))
		{
		}

		public Role Role
		{
			get{return _role;}
		}
	}
}
