using System;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Tree;

namespace Raldatro.DrareTro.Administration.Client.Forms
{
    /// <summary>
    /// The main window: the tree of registered servers on the left, the selected node's display
    /// control (under its tool strip) on the right, and an Action menu holding the selected node's commands.
    /// </summary>
    public class AdministrationForm : Form
    {
        private AdministrationTreeView _tree = new AdministrationTreeView();
        private SplitContainer _split = new SplitContainer();
        private ToolStripMenuItem _actionMenu = new ToolStripMenuItem("&Action");
        private ServersTreeNode _servers = new ServersTreeNode();
        /// <summary>
        /// Refresh and Properties stay disabled until the shown control raises ContextChanged.
        /// </summary>
        private ContextChangedEventArgs _displayContext = new ContextChangedEventArgs(false, false);

        public AdministrationForm()
        {
            Text = "DrareTro Server Manager";
            ClientSize = new Size(900, 600);
            _tree.Dock = DockStyle.Fill;
            _tree.HideSelection = false;
            _split.Dock = DockStyle.Fill;
            _split.FixedPanel = FixedPanel.Panel1;
            _split.Panel1.Controls.Add(_tree);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("E&xit", null, delegate { Close(); });
            _actionMenu.DropDownOpening += onActionMenuOpening;
            // The placeholder gives the menu a drop-down to open; the opening handler always
            // replaces it.
            _actionMenu.DropDownItems.Add(new ToolStripSeparator());
            menu.Items.Add(fileMenu);
            menu.Items.Add(_actionMenu);
            // The menu is added last, so it docks first and takes the top; the split fills what is
            // left.
            Controls.Add(_split);
            Controls.Add(menu);
            MainMenuStrip = menu;
            // Panel1 is fixed, so the tree keeps this 260 pixel width when the window is resized.
            _split.SplitterDistance = 260;

            _tree.AfterSelect += delegate { showSelectedDisplay(); };
            _tree.DisplayRefreshed += delegate { showSelectedDisplay(); };
            _tree.Nodes.Add(_servers);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The node is selected before binding, so the bind's completion finds it selected and
            // rebinds and refreshes its display.
            _tree.SelectedNode = _servers;
            _servers.DataBindAsync(true);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            _servers.CloseAndRefreshGUI();
            base.OnFormClosing(e);
        }

        private void showSelectedDisplay()
        {
            IContextDisplay node = _tree.SelectedNode as IContextDisplay;
            Control display = node != null ? node.DisplayControl : null;
            // Controls are swapped only when the shown one changes; the same control keeps its
            // handler and its context.
            if (_split.Panel2.Controls.Count == 0 || _split.Panel2.Controls[0] != display)
            {
                // The old page is unhooked, so it can no longer overwrite the context of the page
                // that replaces it.
                foreach (Control old in _split.Panel2.Controls)
                    if (old is AdminUserControlBase) ((AdminUserControlBase)old).ContextChanged -= onDisplayContextChanged;
                _split.Panel2.Controls.Clear();
                // Each new page starts with Refresh and Properties disabled until it reports its
                // own context.
                _displayContext = new ContextChangedEventArgs(false, false);
                // A missing or disposed control leaves the panel empty.
                if (display == null || display.IsDisposed) return;
                display.Dock = DockStyle.Fill;
                _split.Panel2.Controls.Add(display);
                // The page's tool strip of commands is shown above it (added after it, so docked first); the
                // next page's Clear takes it away again.
                AdministrationDisplayControl page = display as AdministrationDisplayControl;
                if (page != null && page.ContextualToolStrip != null)
                {
                    _split.Panel2.Controls.Add(page.ContextualToolStrip);
                    page.ContextualToolStrip.Visible = true;
                }
                if (display is AdminUserControlBase) ((AdminUserControlBase)display).ContextChanged += onDisplayContextChanged;
            }
            // Binds only when the node has its data and no bind is already running, and only if
            // the control is unbound or is the default display, which is rebound on every show.
            AdminUserControlBase control = display as AdminUserControlBase;
            if (control != null && !control.IsDataBinding && _tree.SelectedNode.IsDataInitialized
                && (!control.IsDataBound || control is DefaultTreeNodeDisplayControl))
                control.DataBindAsync(true);
        }

        private void onDisplayContextChanged(object sender, ContextChangedEventArgs e)
        {
            _displayContext = e;
        }

        /// <summary>
        /// Fills the Action menu with the selected node's context menu commands, then Refresh and
        /// Properties of the display control shown for it.
        /// </summary>
        private void onActionMenuOpening(object sender, EventArgs e)
        {
            // The menu is rebuilt on every opening, so it always follows the current selection.
            _actionMenu.DropDownItems.Clear();
            EnhancedTreeNode node = _tree.SelectedNode;
            if (node != null && node.ContextMenuStrip != null)
            {
                foreach (ToolStripItem item in node.ContextMenuStrip.Items)
                {
                    // Hidden commands of the node menu are left out.
                    if (!item.Available) continue;
                    // Each copy clicks its own original, so the original's handlers and state stay
                    // in charge.
                    ToolStripItem source = item;
                    if (item is ToolStripSeparator)
                        _actionMenu.DropDownItems.Add(new ToolStripSeparator());
                    else
                        _actionMenu.DropDownItems.Add(new ToolStripMenuItem(item.Text, null, delegate { source.PerformClick(); }) { Enabled = item.Enabled });
                }
            }
            // The display is always at index 0 because it is added before its tool strip.
            AdministrationDisplayControl display = _split.Panel2.Controls.Count > 0 ? _split.Panel2.Controls[0] as AdministrationDisplayControl : null;
            // The default display gets no Refresh or Properties commands.
            if (display != null && !(display is DefaultTreeNodeDisplayControl))
            {
                _actionMenu.DropDownItems.Add(new ToolStripSeparator());
                _actionMenu.DropDownItems.Add(new ToolStripMenuItem("Refresh List", null, delegate { display.DataBindAsync(true); }) { Enabled = _displayContext.EnableRefresh });
                _actionMenu.DropDownItems.Add(new ToolStripMenuItem("Selected Item Properties", null, delegate { display.ShowPropertiesDialog(); }) { Enabled = _displayContext.EnableProperties });
            }
        }
    }
}
