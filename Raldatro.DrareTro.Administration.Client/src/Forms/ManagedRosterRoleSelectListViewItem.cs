using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Roles;

namespace Raldatro.DrareTro.Administration.Client.Forms
{
	/// <summary>
	/// List view item that holds a role for selection.
	/// </summary>
	public class ManagedRosterRoleSelectListViewItem: System.Windows.Forms.ListViewItem
	{
		Role _role = null;

		/// <summary>
		/// Returns the Managed Roster role
		/// </summary>
		public Role Role
		{
			// Role passed in at construction; the item text is its Name.
			get {return _role;}
		}

		/// <summary>
		/// Constructs the item.
		/// </summary>
		public ManagedRosterRoleSelectListViewItem(Role role) : 
			base(role.Name, 0)
		{
			_role = role;
		}
		/// <summary>
		/// Returns the string form of the role
		/// </summary>
		public override string ToString()
		{
			return _role.ToString();
		}

	}
}
