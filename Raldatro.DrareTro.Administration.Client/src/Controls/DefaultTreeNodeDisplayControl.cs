using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Shown for a node without a display of its own: the node's title and status, and its
    /// child nodes, a double click on one selecting it in the tree.
    /// </summary>
    public class DefaultTreeNodeDisplayControl : AdministrationDisplayControl
    {
        private Label _titleLabel = new Label();
        private Label _statusLabel = new Label();
        private ListView _childList = new ListView();
        private bool _showChildNodes;

        public DefaultTreeNodeDisplayControl(EnhancedTreeNode node, bool showChildNodes)
            : base(node)
        {
            _showChildNodes = showChildNodes;
            _titleLabel.Dock = _statusLabel.Dock = DockStyle.Top;
            _titleLabel.Font = new System.Drawing.Font(Font.FontFamily, 12F);
            _titleLabel.Height = 28;
            _statusLabel.Height = 40;
            _childList.Dock = DockStyle.Fill;
            _childList.View = View.List;
            _childList.Visible = showChildNodes;
            _childList.ItemActivate += onChildActivated;
            // Docking is laid out from the last control added. The title therefore takes the top
            // edge, the status goes under it, and the list fills what is left.
            Controls.Add(_childList);
            Controls.Add(_statusLabel);
            Controls.Add(_titleLabel);
        }

        protected override void OnDataBind(EventArgs e)
        {
            // Binding may be called off the UI thread. Invoke runs the same method on the UI
            // thread and waits for it to finish.
            if (InvokeRequired)
            {
                Invoke(new EmptyDelegate(delegate { OnDataBind(e); }));
                return;
            }
            base.OnDataBind(e);
            _titleLabel.Text = ContextNode.Text;
            _statusLabel.Text = string.IsNullOrEmpty(ContextNode.StatusDescription) ? ContextNode.ToolTipText : ContextNode.StatusDescription;
            // The list is cleared even when it is hidden, so items from an earlier bind never
            // remain.
            _childList.Items.Clear();
            if (_showChildNodes)
                foreach (TreeNode child in ContextNode.Nodes)
                    _childList.Items.Add(new ListViewItem(child.Text) { Tag = child });
        }

        private void onChildActivated(object sender, EventArgs e)
        {
            // Selection only happens with exactly one selected item and a node that still belongs
            // to a tree view. Otherwise activation does nothing.
            if (_childList.SelectedItems.Count == 1 && ContextNode.TreeView != null)
                ContextNode.TreeView.SelectedNode = (TreeNode)_childList.SelectedItems[0].Tag;
        }
    }
}
