/*
 * Tree node for cross-domain connections that shows an S2SActiveConnectionList and offers Filters
 * and Refresh commands. Fetching creates an S2SConnectionManager from the session and takes its
 * configuration manager. The fetch throws if either is missing. Binding, and then bind completion,
 * mark the node Unavailable when enumerating connections is not permitted. A bind failure shows an
 * error and also marks it Unavailable. Disposing the node also disposes the list control.
 */
using System;
using System.Windows.Forms;

using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
    public class S2SActiveConnectionsTreeNode : AdministrationPluginTreeNode
    {
        private S2SConnectionManager _s2sConnectionManager;        
        private S2SConfigurationManager _s2sConfigManager;
        private S2SActiveConnectionList _s2sControl;
        public S2SActiveConnectionsTreeNode()
            : base("Cross Domain Connections", AdministrationTreeView.Images.ServerToServer)
        {
            AppendMenuItem(new EnhancedMenuItem("&Filters", onFiltersClick));
            AppendMenuItem(new EnhancedMenuItem("R&efresh", onRefreshClick));
            // The display control is created once and keeps a reference back to this node.
            _s2sControl = new S2SActiveConnectionList(this);
        }

        private void onFiltersClick(object sender, EventArgs e)
        {
            // Edits filters through the configuration manager from the last fetch. The dialog is
            // modal, owned by the tree view and disposed after use.
            using (PropertyDialog dlg = PropertyDialog.GetServerToServerFilterProperties(_s2sConfigManager))
            {
                dlg.ShowDialog(TreeView);
                // Rebinds whatever the dialog result, so the node reflects any filter change.
                DataBindAsync(true);
            }

        }
        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);
            _s2sConnectionManager = new S2SConnectionManager(Session);
            _s2sConfigManager = _s2sConnectionManager.ConfigurationManager;
            // Throwing here stops the fetch when no configuration manager is available.
            if (_s2sConnectionManager == null || _s2sConfigManager == null)
            {
                throw new Exception("Get Data Failed");
            }

        }
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);
            try
            {
                if (_s2sConfigManager.CanEnumerateConnections)
                {
                    if (_s2sControl != null)
                    {
                    }
                }
                else
                {
                    // Without enumerate permission the node is shown as Unavailable.
                    SetStateAndText(AdminTreeNodeStates.Unavailable);
                }
            }
            catch (Exception ex)
            {
                // Any exception while checking permission is shown to the user, and the node is
                // then marked Unavailable as in the no-permission case.
                MessageHandler.ShowError("Unable to load the list of connections. Either you do not have permission, or the server does not support it.", ex);
                SetStateAndText(AdminTreeNodeStates.Unavailable);
            }


        }
        protected override void OnDataBindCompleted(EventArgs e)
        {
            base.OnDataBindCompleted(e);
            // The permission is checked again after binding finishes, so the Unavailable state is
            // also applied at completion.
            if (!_s2sConfigManager.CanEnumerateConnections)
            {
                SetStateAndText(AdminTreeNodeStates.Unavailable);
            }
        }
        public override Control DefaultDisplayControl
        {
            get { return _s2sControl; }
        }
        protected override void OnAfterSelect(EnhancedTreeView enhancedTreeView, EventArgs e)
        {
            base.OnAfterSelect(enhancedTreeView, e);
        }
        private void onRefreshClick(object sender, EventArgs e)
        {
            DataBindAsync(true);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The field is cleared after disposal, so a repeated Dispose skips the
                    // control.
                    if (_s2sControl != null)
                    {
                        _s2sControl.Dispose();
                        _s2sControl = null;
                    }
                }
                catch
                {
                }
            }
            base.Dispose(disposing);
        }
    }
}
