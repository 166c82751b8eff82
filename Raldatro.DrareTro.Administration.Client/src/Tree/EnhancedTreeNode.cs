using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
    /// <summary>
    /// Tree node that gets its data in the background, binds it on the tree's thread and builds
    /// its child nodes; the node text is its title followed by its state.
    /// </summary>
    public class EnhancedTreeNode : TreeNode, IDisposable
    {
        private string _title;
        private string _enhancedState = string.Empty;
        private string _statusDescription = string.Empty;
        /// <summary>
        /// Both flags are read and written from pool threads and from the tree's thread.
        /// </summary>
        private volatile bool _isDataInitialized;
        private volatile bool _bindingData;

        public EnhancedTreeNode(string text, int imageIndex, int selectedImageIndex)
            : base(text, imageIndex, selectedImageIndex)
        {
            _title = text;
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; updateText(); }
        }

        public string EnhancedState
        {
            get { return _enhancedState; }
            // Null becomes empty, so the text shows the title alone.
            set { _enhancedState = value ?? string.Empty; updateText(); }
        }

        public string StatusDescription
        {
            get { return _statusDescription; }
        }

        public bool IsDataInitialized
        {
            get { return _isDataInitialized; }
            set { _isDataInitialized = value; }
        }

        public bool IsDataBinding
        {
            get { return _bindingData; }
        }

        public T GetTreeView<T>() where T : TreeView
        {
            return TreeView as T;
        }

        public T GetParent<T>() where T : TreeNode
        {
            TreeNode node = Parent;
            while (node != null && !(node is T))
                node = node.Parent;
            return node as T;
        }

        protected void SetNodeText(string state)
        {
            EnhancedState = state;
        }

        private void updateText()
        {
            // For example, title "Users" with state "3" gives "Users (3)".
            string text = string.IsNullOrEmpty(_enhancedState) ? _title : string.Format("{0} ({1})", _title, _enhancedState);
            // The call does not wait, so from a background thread the text changes after the
            // setter returns.
            runOnTree(delegate { Text = text; }, false);
        }

        private void runOnTree(EmptyDelegate work, bool wait)
        {
            TreeView tv = TreeView;
            // With no tree yet, or when already on the tree's thread, the work runs at once.
            if (tv != null && tv.InvokeRequired)
            {
                if (wait) tv.Invoke(work); else tv.BeginInvoke(work);
            }
            else
                work();
        }

        #region Data
        public void DataBindAsync()
        {
            DataBindAsync(false);
        }

        public void DataBindAsync(bool forceLatest)
        {
            // A quick check only; DataBind checks again under the lock, so a second queued bind
            // returns there.
            if (_bindingData) return;
            ThreadPool.QueueUserWorkItem(delegate { DataBind(forceLatest); });
        }

        public void DataBind()
        {
            DataBind(false);
        }

        /// <summary>
        /// Gets the data (on the calling thread) when not yet had or forced, then binds it and
        /// builds the child nodes on the tree's thread.
        /// </summary>
        public void DataBind(bool forceLatest)
        {
            // Check and set under one lock, so only one bind runs at a time; other calls return
            // without waiting.
            lock (this)
            {
                if (_bindingData) return;
                _bindingData = true;
            }
            try
            {
                // The data is fetched on the calling thread, which is a pool thread when started
                // through DataBindAsync.
                if (!IsDataInitialized || forceLatest)
                    getData();
                // If fetching failed, the child nodes are left as they were and StatusDescription
                // holds the error.
                if (IsDataInitialized)
                    runOnTree(bindData, true);
            }
            finally
            {
                // Cleared before the completion runs, so a bind started from the completion is not
                // dropped.
                _bindingData = false;
                runOnTree(delegate
                {
                    OnDataBindCompleted(EventArgs.Empty);
                    AdministrationTreeView tv = TreeView as AdministrationTreeView;
                    // Only the selected node rebinds its display and refreshes the shown page.
                    if (tv != null && tv.SelectedNode == this)
                    {
                        AdminUserControlBase display = (this is IContextDisplay) ? ((IContextDisplay)this).DisplayControl as AdminUserControlBase : null;
                        if (display != null) display.DataBindAsync(true);
                        tv.RefreshDisplay();
                    }
                }, true);
            }
        }

        private void getData()
        {
            try
            {
                _statusDescription = string.Empty;
                // Set before OnGetData, so overrides already see it as true; an exception resets
                // it to false.
                IsDataInitialized = true;
                OnGetData(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                _statusDescription = MessageHandler.GetErrorDisplayText("Getting Data Failed", ex);
                IsDataInitialized = false;
            }
            finally
            {
                // Runs after both success and failure.
                OnGetDataCompleted(EventArgs.Empty);
            }
        }

        private void bindData()
        {
            try
            {
                OnDataBind(EventArgs.Empty);
                IList<EnhancedTreeNode> children = BuildChildNodes();
                if (children == null) return;

                // Old children are removed first, then disposed, which frees their menus.
                List<IDisposable> old = new List<IDisposable>();
                foreach (TreeNode node in Nodes)
                    if (node is IDisposable) old.Add((IDisposable)node);
                Nodes.Clear();
                foreach (IDisposable node in old)
                    node.Dispose();
                // All children are added before any of them binds, so each one has a tree by the
                // time its bind completes.
                foreach (EnhancedTreeNode child in children)
                    Nodes.Add(child);
                foreach (EnhancedTreeNode child in children)
                    child.DataBindAsync(false);
                OnDataBindChildNodesCompleted(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // The error is recorded, not thrown; children replaced before the failure stay in
                // place.
                _statusDescription = MessageHandler.GetErrorDisplayText("Data Binding Failed", ex);
            }
        }

        protected virtual void OnGetData(EventArgs e) { }

        protected virtual void OnGetDataCompleted(EventArgs e) { }

        protected virtual void OnDataBind(EventArgs e) { }

        protected virtual void OnDataBindCompleted(EventArgs e) { }

        protected virtual void OnDataBindChildNodesCompleted(EventArgs e) { }

        /// <summary>
        /// The child nodes to put in place of the current ones; null keeps the current ones.
        /// </summary>
        protected virtual IList<EnhancedTreeNode> BuildChildNodes()
        {
            return null;
        }

        protected virtual void DefaultAction()
        {
            DataBindAsync(true);
        }
        #endregion

        #region Tree events
        internal void onClicked(EnhancedTreeView treeView, EventArgs e) { }

        internal void onBeforeSelect(EnhancedTreeView treeView, TreeViewCancelEventArgs e) { }

        internal void onAfterSelect(EnhancedTreeView treeView, TreeViewEventArgs e)
        {
            OnAfterSelect(treeView, e);
        }

        internal void onBeforeExpand(EnhancedTreeView treeView, TreeViewCancelEventArgs e) { }

        internal void onAfterExpand(EnhancedTreeView treeView, TreeViewEventArgs e) { }

        internal void onKeyDowned(EnhancedTreeView treeView, KeyEventArgs e)
        {
            OnKeyDowned(treeView, e);
        }

        internal void onDoubleClicked(EnhancedTreeView treeView, EventArgs e)
        {
            OnDoubleClicked(treeView, e);
        }

        internal void onRightClicked(EnhancedTreeView treeView, MouseEventArgs e)
        {
            // Right-click selects the node, so the display and the Action menu follow it.
            treeView.SelectedNode = this;
        }

        protected virtual void OnAfterSelect(EnhancedTreeView enhancedTreeView, EventArgs e) { }

        protected virtual void OnKeyDowned(EnhancedTreeView enhancedTreeView, KeyEventArgs e) { }

        protected virtual void OnDoubleClicked(EnhancedTreeView enhancedTreeView, EventArgs e)
        {
            DefaultAction();
        }
        #endregion

        /// <summary>
        /// Appends this node's place in the tree: the parent's path, a separator below the root,
        /// then the title; the root itself adds nothing.
        /// </summary>
        internal virtual void CustomPathInternal(StringBuilder path)
        {
            if (Parent == null) return;
            ((EnhancedTreeNode)Parent).CustomPathInternal(path);
            if (Parent.Parent != null)
                path.Append(TreeView.PathSeparator);
            path.Append(Title);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the context menu is disposed; child nodes are disposed by their parent's
            // rebind.
            if (disposing && ContextMenuStrip != null)
                ContextMenuStrip.Dispose();
        }
    }
}
