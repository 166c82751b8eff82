/*
 * Represents the "Members" node of a managed roster in the administration tree. It adds
 * context-menu items for adding users, roles and groups, plus a Refresh item, and owns the viewer
 * control that the node displays. The roster itself comes from the nearest ancestor
 * ManagedRosterTreeNode. Each data bind switches the three add items on or off according to the
 * roster factory's modify permission. Every menu handler does nothing while a data bind is
 * running; otherwise the add handlers pass the work to the viewer.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows.Forms;

using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Administration.Client.Controls;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
    public class ManagedRosterMembersNode : AdministrationPluginTreeNode
    {
        ManagedRosterMembersViewer _viewer;

        EnhancedMenuItem _addUserMenuItem;
        EnhancedMenuItem _addRoleMenuItem;
        EnhancedMenuItem _addGroupMenuItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagedRosterMembersNode"/> class.
        /// </summary>
        public ManagedRosterMembersNode()
            : base("Members", AdministrationTreeView.Images.Roster)
        {
            // Whatever state the false argument sets is replaced on each data bind, when
            // OnDataBind assigns Enabled from the factory's permission.
            _addUserMenuItem = new EnhancedMenuItem("Add Users(s)", new EventHandler(OnAddUsers), false);
            _addRoleMenuItem = new EnhancedMenuItem("Add Roles(s)", new EventHandler(OnAddRoles), false);
            _addGroupMenuItem = new EnhancedMenuItem("Add Group(s)", new EventHandler(OnAddGroup), false);

            AppendMenuItem(_addUserMenuItem);
            AppendMenuItem(_addRoleMenuItem);
            AppendMenuItem(_addGroupMenuItem);

            AppendMenuItem("Refresh", new EventHandler(OnRefresh));

            // The viewer is built last and receives this node, so it can reach the node's members,
            // such as ManagedRoster, later.
            _viewer = new ManagedRosterMembersViewer(this);
        }

        /// <summary>
        /// Gets a textual description of the node.
        /// </summary>
        public override string Description
        {
            get { return "Modify the members of the selected managed group."; }
        }

        /// <summary>
        /// Gets the default display control for the node.
        /// </summary>
        /// <value>The default display control.</value>
        public override Control DefaultDisplayControl
        {
            get { return _viewer; }
        }

        private ManagedRosterMembersViewer viewer
        {
            // This is a cast of DefaultDisplayControl, so it yields null if a subclass overrides
            // that property with a different control type.
            get { return DefaultDisplayControl as ManagedRosterMembersViewer; }
        }

        /// <summary>
        /// Gets the ManagedRoster
        /// </summary>
        public ManagedRoster ManagedRoster
        {
            // The node must sit beneath a ManagedRosterTreeNode, because it holds no roster of its
            // own.
            get { return GetParent<ManagedRosterTreeNode>().ManagedRoster; }
        }

        /// <summary>
        /// Raises the <see cref="E:DataBind"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            // A single chained assignment gives all three add items the same value.
            _addUserMenuItem.Enabled = _addRoleMenuItem.Enabled = _addGroupMenuItem.Enabled = ManagedRoster.ManagedRosterFactory.CanModifyManagedRosterItems;
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            // A click that arrives during a bind is ignored rather than queued, so two binds never
            // overlap.
            if (!IsDataBinding)
            {
                DataBindAsync(true);
            }
        }

        private void OnAddRoles(object sender, EventArgs e)
        {
            if (!IsDataBinding)
            {
                viewer.AddRoles();
            }
        }

        private void OnAddUsers(object sender, EventArgs e)
        {
            if (!IsDataBinding)
            {
                viewer.AddUsers();
            }
        }

        private void OnAddGroup(object sender, EventArgs e)
        {
            if (!IsDataBinding)
            {
                viewer.AddGroups();
            }
        }
    }
}
