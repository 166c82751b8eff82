/*
 * Tree node for managed roster groups that shows a ManagedRosterList and offers New and Refresh
 * commands. Fetching creates a ManagedRosterFactory from the session and throws SecurityException
 * when listing rosters is not permitted. Binding enables the New command according to create
 * permission. Once binding completes, the node is marked "Disabled" when the global
 * EnableManagedRosters setting is false. Creating a roster or accepting the global properties
 * triggers a full rebind, and the node builds no child nodes.
 */
using System;
using Raldatro.DrareTro.Administration.ManagedRosters;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
	public class ManagedRostersTreeNode : AdministrationPluginTreeNode
	{
        private ManagedRosterFactory _managedRosterFactory;
        private EnhancedMenuItem _newRosterMenuItem;
        private ManagedRosterList _viewer;

        public ManagedRostersTreeNode():
            base("Managed Roster Groups", AdministrationTreeView.Images.Roster,true)
		{
            // Kept in a field so OnDataBind can enable or disable it by permission.
            _newRosterMenuItem = new EnhancedMenuItem("&New Managed Roster", OnNewManagedRoster, false);
            this.AppendMenuItem(_newRosterMenuItem);
            this.AppendMenuItem("R&efresh", onRefreshClick);
            _viewer = new ManagedRosterList(this);
		}

        public ManagedRosterFactory ManagedRosterFactory
        {
            get
            {
                return _managedRosterFactory;
            }
        }

        public override Control DefaultDisplayControl
        {
            get { return _viewer; }
        }

        private void onRefreshClick(object sender, EventArgs e)
        {
            DataBindAsync(true);
        }

        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);
            _managedRosterFactory = new ManagedRosterFactory(Session);

            if (!ManagedRosterFactory.CanEnumerateManagedRosters)
            {
                // Thrown after the factory has been stored, so the field already holds the new
                // factory.
                throw new System.Security.SecurityException("You do not have permission to list managed rosters.");
            }
        }

        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);
            try
            {
                // A failure here is shown as an error against the tree view rather than passed up.
                _newRosterMenuItem.Enabled = ManagedRosterFactory.CanCreateManagedRosters;
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError(TreeView, "Unable to Refresh Managed Roster node", ex);
            }
        }

        protected override void OnDataBindCompleted(EventArgs e)
        {
            base.OnDataBindCompleted(e);
            // Reads the setting from a clone of the global template; the template must hold an
            // EnableManagedRosters field that is a BooleanField, or the cast or BoolValue access
            // throws.
            DataForm globalSettingsTemplate = (DataForm)ManagedRosterFactory.
                GlobalSettingsTemplate.Clone();
            if (!((BooleanField)globalSettingsTemplate.Fields["EnableManagedRosters"]).BoolValue)
            {
                EnhancedState = "Disabled";
            }
            else
            {
                // An empty state clears a "Disabled" marker left from an earlier bind.
                EnhancedState = string.Empty;
            }
        }

        protected override System.Collections.Generic.IList<EnhancedTreeNode> BuildChildNodes()
        {
            // Always empty, so no child nodes are built under this node.
            return new System.Collections.Generic.List<EnhancedTreeNode>();
        }

        protected override void OnPropertiesClicked(EventArgs e)
        {
            PropertyDialog dlg = PropertyDialog.GetManagedRosterGlobalProperties(
                ManagedRosterFactory);
            // The node is rebound only when the dialog is accepted.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                DataBindAsync(true);
            }
        }
        /// <summary>
        /// Shows the new-roster dialog modally, owned by the given window, and disposes it on exit.
        /// DuplicateNameException gets a message about the name clashing, and any other exception
        /// gets a generic one. Both failure paths return Abort, so callers that test for OK skip
        /// their refresh.
        /// </summary>
        internal static DialogResult CreateManagedRosterModal(IWin32Window owner, ManagedRosterFactory factory)
        {
            try
            {                
                using (PropertyDialog dlg = PropertyDialog.GetManagedRosterProperties(factory))
                {
                    return dlg.ShowDialog(owner);
                }
            }
            catch (System.Data.DuplicateNameException exDup)
            {
                MessageHandler.ShowError(
                    "Roster name already exists or conflicts with a registered user name.  Please use another name.",
                    exDup);
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to create the new roster.", ex);
            }
            return DialogResult.Abort;
        }

        private void OnNewManagedRoster(object sender, EventArgs e)
        {
            // Uses the factory from the last fetch.
            if (CreateManagedRosterModal(TreeView, this._managedRosterFactory) == DialogResult.OK)
            {
                DataBindAsync(true);
            }
        }
    }
}
