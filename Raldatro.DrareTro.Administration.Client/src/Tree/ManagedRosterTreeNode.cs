/*
 * Shows one managed roster as a node in the administration tree, with context menu items for
 * deleting it, refreshing it and broadcasting a message to it. Each data bind rereads the roster
 * and its factory to set the node text and to enable or disable the delete and broadcast items.
 * Once binding completes, the node reads the EnableManagedRosters flag from the factory's global
 * settings and marks itself "Disabled" when that flag is off. Deleting asks for confirmation, then
 * deletes through the parent rosters node's factory and rebinds that parent. The node's children
 * are an owners node and a members node.
 */
namespace Raldatro.DrareTro.Administration.Client.Tree
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Raldatro.DrareTro.Administration.ManagedRosters;
    using Raldatro.DrareTro.Base;
    using Raldatro.DrareTro.Administration.Client.Forms;
    using Raldatro.DrareTro.Administration.Client.Tree;

    using Raldatro.DrareTro.Core.Extensions.Data.Forms;
    using Raldatro.DrareTro.Core.Extensions.Data.Fields;
    
    public class ManagedRosterTreeNode : AdministrationPluginTreeNode
    {
        /// <summary>
        /// Set once in the constructor; the node text, menu states and dialogs all read from this
        /// roster.
        /// </summary>
        private ManagedRoster _roster;
        public ManagedRoster ManagedRoster
        {
            get { return _roster; }
        }

        /// <summary>
        /// Kept as fields so OnDataBind can switch them on and off; the refresh item gets no field
        /// because its enabled state is never changed.
        /// </summary>
        private EnhancedMenuItem _deleteRosterMenuItem;
        private EnhancedMenuItem _broadcastMenuItem;

        public ManagedRosterTreeNode(ManagedRoster roster)
            : base(roster.DisplayName, AdministrationTreeView.Images.Roster, true)
        {
            _roster = roster;

            // The context menu order is Delete, Refresh, Broadcast, following the append calls
            // below.
            _deleteRosterMenuItem = new EnhancedMenuItem("&Delete Managed Roster", new EventHandler(onDeleteClick));
            _broadcastMenuItem = new EnhancedMenuItem("Broadcast Message", new EventHandler(onBroadcastClick));

            AppendMenuItem(_deleteRosterMenuItem);

            AppendMenuItem("R&efresh", new EventHandler(onRefreshClick));

            AppendMenuItem(_broadcastMenuItem);            
        }

        protected override void OnKeyDowned(EnhancedTreeView enhancedTreeView, KeyEventArgs e)
        {
            // The Delete key runs the same confirmation path as the menu item, and the key is
            // still passed on to the base handler afterwards.
            if (e.KeyCode == Keys.Delete)
            {
                deleteRoster();
            }

            base.OnKeyDowned(enhancedTreeView, e);
        }

        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            // Enabled states are recomputed on every bind, so a refresh picks up changes in
            // factory or roster capabilities.
            _deleteRosterMenuItem.Enabled = _roster.ManagedRosterFactory.CanDeleteManagedRosters;
            _broadcastMenuItem.Enabled = _roster.BroadcastEnabled;

            // Resetting the text on each bind makes a display name changed through the properties
            // dialog show after the rebind.
            Text = _roster.DisplayName;
        }

        protected override void OnDataBindCompleted(EventArgs e)
        {
            base.OnDataBindCompleted(e);

            // Show the disabled state if needed.
            DataForm globalSettingsForm = (DataForm)_roster.ManagedRosterFactory.GlobalSettingsTemplate.Clone();
            // The cast throws InvalidCastException if this field is not a BooleanField.
            BooleanField enableField = (BooleanField)globalSettingsForm.Fields["EnableManagedRosters"];
            if (!enableField.BoolValue)
            {
                EnhancedState = "Disabled";
            }
            else
            {
                // An empty state clears any earlier "Disabled" marking once the setting is turned
                // back on.
                EnhancedState = string.Empty;
            }
        }

        protected override void OnPropertiesClicked(EventArgs e)
        {
            using (PropertyDialog dialog = PropertyDialog.GetManagedRosterProperties(_roster))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The node is rebound only when the dialog returns OK, so cancelling leaves it
                    // as it was.
                    DataBindAsync(true);
                }
            }
        }

        public override Control DefaultDisplayControl
        {
            // This node supplies no display control of its own.
            get { return null; }
        }

        private void onRefreshClick(object sender, EventArgs e)
        {
            DataBindAsync(true);
        }

        private void onDeleteClick(object sender, EventArgs e)
        {
            deleteRoster();
        }

        private void deleteRoster()
        {
            try
            {
                string message = string.Format("Are you sure you want to delete the managed roster: '{0} ({1})' ?", 
                    _roster.DisplayName, _roster.Name);
                if (MessageBox.Show(message, "Managed Roster Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                    == DialogResult.Yes)
                {
                    // The parent rosters node supplies the factory used to delete and is then
                    // rebound, so its child list is reloaded after the deletion.
                    ManagedRostersTreeNode rostersNode = this.GetParent<ManagedRostersTreeNode>();
                    rostersNode.ManagedRosterFactory.DeleteManagedRoster(_roster);
                    rostersNode.DataBindAsync(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the prompt, the deletion or the parent rebind is caught here
                // and reported with this single message.
                MessageHandler.ShowError("Unable to delete managed roster. Either you do not have permission, or the server does not support it.", ex);
            }
        }

        private void onBroadcastClick(object sender, EventArgs e)
        {
            try
            {
                // The flag is checked again at click time because it may have changed since the
                // menu item was last enabled.
                if (!_roster.BroadcastEnabled)
                {
                    MessageBox.Show("Broadcasts are not enabled for this group");
                    return;
                }

                using (PropertyDialog dialog = PropertyDialog.GetRosterBroadcastProperties(_roster))
                {
                    // No action follows the dialog here; OK and cancel both simply close it.
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to send broadcast message. You may not have the correct permissions.", ex);
            }
        }

        protected override IList<EnhancedTreeNode> BuildChildNodes()
        {
            // Two new child nodes are built on each call, owners first and members second.
            return new List<EnhancedTreeNode>
            {
                new ManagedRosterOwnersNode(),
                new ManagedRosterMembersNode()
            };
        }
    }
}
