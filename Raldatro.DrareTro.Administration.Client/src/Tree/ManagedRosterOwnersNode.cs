using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Administration.Client.Tree;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
    /// <summary>
    /// Maps a <see cref="ManagedRoster"/> owners node on the GUI tree to
    /// a <see cref="ManagedRosterOwnersViewer"/> component for user/role management
    /// </summary>
    public class ManagedRosterOwnersNode : AdministrationPluginTreeNode
    {
        #region Fields
        /// <summary>
        /// Display control for owners
        /// </summary>
        private ManagedRosterOwnersViewer _viewer;
        
        /// <summary>
        /// Menu item to add new users to the collection
        /// </summary>
        private EnhancedMenuItem _addUserMenuItem;
        
        /// <summary>
        /// Menu item to add new roles to the collection
        /// </summary>
        private EnhancedMenuItem _addRoleMenuItem;
        #endregion
        /// <summary>
        /// Basic constructor
        /// </summary>
        public ManagedRosterOwnersNode() : base("Owners", AdministrationTreeView.Images.Roster)
        {
            // Kept as fields so OnDataBind can switch them on or off once the server's permission
            // is known.
            _addUserMenuItem = new EnhancedMenuItem("Add Users(s)", new EventHandler(OnAddUsers), false);
            _addRoleMenuItem = new EnhancedMenuItem("Add Roles(s)", new EventHandler(OnAddRoles), false);
            
            this.AppendMenuItem(_addUserMenuItem);
            this.AppendMenuItem(_addRoleMenuItem);
            // Refresh is kept in no field and is never gated by the owner-modify permission.
            this.AppendMenuItem("Refresh", new EventHandler(OnRefresh));
            
            // The viewer is given this node, and the menu handlers below all reach it through the
            // viewer property.
            _viewer = new ManagedRosterOwnersViewer(this);
        }
        
        #region Interface
        /// <summary>
        /// Gets the default display control associated with the node
        /// </summary>
        public override System.Windows.Forms.Control DefaultDisplayControl
        {
            get { return _viewer; }
        }
        
        /// <summary>
        /// Gets the description of the node
        /// </summary>
        public override string Description
        {
            get { return "Modify the owners of the selected managed group."; }
        }
        
        /// <summary>
        /// Gets the viewer
        /// </summary>
        private ManagedRosterOwnersViewer viewer
        {
            // Reads through DefaultDisplayControl, so an override returning a different control
            // type would make this null.
            get { return this.DefaultDisplayControl as ManagedRosterOwnersViewer; }
        }
        #endregion
        /// <summary>
        /// Handle data binding complete
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind (e);
            
            // Both add items follow the server's permission and are re-evaluated on every data
            // bind.
            _addUserMenuItem.Enabled = _addRoleMenuItem.Enabled =
                ManagedRoster.ManagedRosterFactory.CanModifyManagedRosterOwners;
        }
        
        #region Helper classes
        /// <summary>
        /// Provides access to the <see cref="ManagedRoster"/> instance
        /// </summary>
        public ManagedRoster ManagedRoster
        {
            get
            {
                // Null when this node sits under no ManagedRosterTreeNode, so callers must allow
                // for a missing roster.
                if (this.GetParent<ManagedRosterTreeNode>() != null)
                    return this.GetParent<ManagedRosterTreeNode>().ManagedRoster;
                
                return null;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Pop modal window to add users
        /// </summary>
        /// <param name="sender">Object which sent the event</param>
        /// <param name="e">Info on the event</param>
        protected void OnAddUsers(object sender, EventArgs e)
        {
            // Clicks during a bind are ignored, so the viewer is not changed while it is loading.
            if (!this.IsDataBinding)
                viewer.AddUsers();
        }
        
        /// <summary>
        /// Pop modal window to add roles
        /// </summary>
        /// <param name="sender">Object which sent the event</param>
        /// <param name="e">Info on the event</param>
        protected void OnAddRoles(object sender, EventArgs e)
        {
            if (!this.IsDataBinding)
                viewer.AddRoles();
        }
        
        /// <summary>
        /// Refresh the control
        /// </summary>
        /// <param name="sender">Object which sent the event</param>
        /// <param name="e">Info on the event</param>
        protected void OnRefresh(object sender, EventArgs e)
        {
            if (!this.IsDataBinding)
                viewer.DataBindAsync(true);
        }
        #endregion
    }
}
