/*
 * Root tree node that lists the servers a user has registered, stored as XML in a file under the
 * user's application data folder. Fetching loads that file, when it exists, into a fresh
 * RegisteredServersDataSet and sets AutoConnect to true where it is null. Building children
 * creates a ServerTreeNode per row; on failure the user is warned and the file is deleted.
 * Registering a server opens a property dialog for a new row and, on OK, adds and binds a node for
 * it. The node expands after binding, and CloseAndRefreshGUI is forwarded to each server child.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Forms;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
    public class ServersTreeNode : PropertiesTreeNode
    {
        /// <summary>
        /// Static, so the path is worked out once and shared by every instance.
        /// </summary>
        private static string _registeredServersFileName;
        #region Instance Vars

        private RegisteredServersDataSet _registeredServers;

        #endregion
        #region Properties
        /// <summary>
        /// On first use, combines the application data folder with two fixed subfolders, creates
        /// them if absent and caches the file path; later calls return the cached value.
        /// </summary>
        public static string RegisteredServersFileName
        {
            get
            {
                if (string.IsNullOrEmpty(_registeredServersFileName))
                {
                    // If we don't have a full name then define it:
                    string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string xfireAppDataPath = Path.Combine(appDataPath, "Raldatro", "DrareTro Server");

                    // Ensure that the directories exist
                    Directory.CreateDirectory(xfireAppDataPath);
                    _registeredServersFileName = Path.Combine(xfireAppDataPath, "UserRegisteredServers.xml");
                }
                return _registeredServersFileName;
            }
        }
        public RegisteredServersDataSet RegisteredServers
        {
            get
            {
                return _registeredServers;
            }
        }

        /// <summary>
        /// The owning tree view, obtained through GetTreeView as an AdministrationTreeView.
        /// </summary>
        public AdministrationTreeView AdministrationTreeView
        {
            get
            {
                return this.GetTreeView<AdministrationTreeView>();
            }
        }
        #endregion

        #region Constructors
        public ServersTreeNode() : base("DrareTro Servers", AdministrationTreeView.Images.Servers)
        {
            InsertMenuItem("&Add Server", new EventHandler(onNewServerRegistrationClick));
        }
        #endregion
        #region Overrides
        /// <summary>
        /// The node's default action is the same as the Add Server command.
        /// </summary>
        protected override void DefaultAction()
        {
            RegisterNewServer();
        }
        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);
            // A fresh dataset on each fetch discards rows held from an earlier fetch; with no file
            // the list is empty.
            _registeredServers = new RegisteredServersDataSet();
            // Load any serialized servers:
            if (File.Exists(RegisteredServersFileName))
            {
                _registeredServers.ReadXml(RegisteredServersFileName);
            }
            foreach (RegisteredServersDataSet.ServersRow row in RegisteredServers.Servers.Rows)
            {
                // Rows saved without an AutoConnect value are treated as auto-connecting.
                if (row.IsAutoConnectNull())
                {
                    row.AutoConnect = true;
                }
            }
        }
        protected override void OnDataBindCompleted(EventArgs e)
        {
            base.OnDataBindCompleted(e);
            // Expanded after binding so the registered servers are visible.
            base.Expand();
        }
        protected override IList<EnhancedTreeNode> BuildChildNodes()
        {
            List<EnhancedTreeNode> result = new List<EnhancedTreeNode>();
            try
            {
                // A row that fails partway stops the loop, and the nodes already built are still
                // returned; e.g. if the third of five rows throws, two nodes result.
                foreach (RegisteredServersDataSet.ServersRow row in RegisteredServers.Servers.Rows)
                {
                    result.Add(new ServerTreeNode(row));
                }
            }
            catch (Exception)
            {
                MessageBox.Show(TreeView.FindForm(), "The list of servers is corrupted and will be deleted.",
                   "Error Loading Servers", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                try
                {
                    // Deleting the file means the next fetch starts with an empty list.
                    File.Delete(RegisteredServersFileName);
                }
                catch (Exception)
                {
                    MessageBox.Show(TreeView.FindForm(), "Unable to delete corrupted server list.",
                       "Error Loading Servers", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Rethrows the deletion failure after telling the user.
                    throw;
                }
            }
            return result;
        }

        #endregion


        private void onNewServerRegistrationClick(object sender, EventArgs e)
        {
            RegisterNewServer();
        }
        public void RegisterNewServer()
        {
            // NewServersRow creates a row detached from the table; the page is given both the
            // dataset and this row.
            RegisteredServersDataSet.ServersRow newServer = RegisteredServers.Servers.NewServersRow();
            PropertyDialog dlg = new PropertyDialog(new
                Controls.ServerPropertyPage(RegisteredServers,newServer), "New Server Registration");
            // The node is added and bound only when the dialog is accepted.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ServerTreeNode serverNode = new ServerTreeNode(newServer);
                Nodes.Add(serverNode);
                serverNode.DataBindAsync(true);
            }           
        }
        public void CloseAndRefreshGUI()
        {
            foreach(TreeNode n in Nodes)
            {
                ServerTreeNode stn = n as ServerTreeNode;
                // Children that are not ServerTreeNodes are skipped.
                if (stn != null)
                {
                    stn.CloseAndRefreshGUI();
                }
            }
        }
    }
}
