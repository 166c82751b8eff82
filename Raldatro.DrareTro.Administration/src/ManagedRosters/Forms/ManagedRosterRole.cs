using System.Collections.Generic;
using System.Windows.Forms;

using Raldatro.DrareTro.Administration.Roles;

namespace Raldatro.DrareTro.Administration.ManagedRosters.Forms
{
	/// <summary>
	/// Lets the administrator pick roles for a managed roster: security roles when they are to own
	/// it, distribution roles when they are to be members.
	/// </summary>
	public class ManagedRosterRole : Form
	{
		private readonly CheckedListBox _roles = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

		public ManagedRosterRole(ManagedRoster roster, bool forOwners)
		{
			Text = forOwners ? "Add Owner Roles" : "Add Member Roles";
			SelectionDialog.Build(this, _roles);
			RoleFactory factory = new RoleFactory(roster.ManagedRosterFactory.XMPPConnection);
			foreach (Role role in forOwners ? factory.GetSecurityRoles() : factory.GetDistributionRoles())
				_roles.Items.Add(role);
		}

		public IEnumerable<Role> SelectedRoles
		{
			get
			{
				foreach (Role role in _roles.CheckedItems)
					yield return role;
			}
		}
	}

	/// <summary>
	/// Lets the administrator pick managed rosters to nest in a roster; the roster itself and its
	/// present child groups are not offered.
	/// </summary>
	public class ManagedRosterGroup : Form
	{
		private readonly CheckedListBox _rosters = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

		public ManagedRosterGroup(ManagedRoster roster)
		{
			Text = "Add Groups";
			SelectionDialog.Build(this, _rosters);
			foreach (ManagedRoster candidate in roster.ManagedRosterFactory.GetManagedRosters())
				if (!candidate.Equals(roster) && !roster.ChildGroups.Contains(candidate.Name))
					_rosters.Items.Add(candidate);
		}

		public IEnumerable<ManagedRoster> SelectedRosters
		{
			get
			{
				foreach (ManagedRoster roster in _rosters.CheckedItems)
					yield return roster;
			}
		}
	}

	internal static class SelectionDialog
	{
		internal static void Build(Form form, Control list)
		{
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			form.Controls.Add(list);
			form.Controls.Add(buttons);
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.StartPosition = FormStartPosition.CenterParent;
			form.ShowInTaskbar = false;
		}
	}
}
