using System;
using System.Windows.Forms;
using System.Threading;


namespace Raldatro.DrareTro.Administration.Client.Tree
{
    /// <summary>
    /// Tree view that passes clicks, keys, selection and expansion to the EnhancedTreeNode
    /// involved, and runs work on its own thread.
    /// </summary>
    public class EnhancedTreeView : TreeView
    {
        #region Member fields
        private TreeNode _selectingNode = null;
        #endregion

        #region Properties
        /// <summary>
        /// Returns a <see cref="EnhancedTreeNode"/>
        /// </summary>
        new public EnhancedTreeNode SelectedNode
        {
            // During a selection change the node being selected is returned instead of the base
            // selection, so node handlers see the new node; nodes that are not EnhancedTreeNode
            // come back as null.
            get
            {
                if (this._selectingNode != null)
                    return this._selectingNode as EnhancedTreeNode;

                return base.SelectedNode as EnhancedTreeNode;
            }
            set { base.SelectedNode = value; }
        }
        #endregion

        #region Constructors
        public EnhancedTreeView() : base()
        {
        }
        #endregion

        #region Misc Methods
        /// <summary>
        /// Gets the <see cref="EnhancedTreeNode"/> at the location of the mouse event.
        /// </summary>
        /// <param name="args">The mouse event giving the location</param>
        /// <returns>True if the node has been obtained</returns>
        protected bool GetNodeAt(out EnhancedTreeNode node, MouseEventArgs args)
        {
            // Uses the node under the mouse rather than the selection, so a right click reaches
            // the node clicked even if it is not selected.
            node = this.GetNodeAt(args.Location) as EnhancedTreeNode;
            return (node != null);
        }


        /// <summary>
        /// Gets the <see cref="EnhancedTreeNode"/> which was selected.
        /// </summary>
        /// <param name="args">The event that caused the selection</param>
        /// <returns>True if the node has been obtained</returns>
        protected bool GetSelectedNode(out EnhancedTreeNode node, TreeViewEventArgs args)
        {
            node = args.Node as EnhancedTreeNode;
            return (node != null);
        }

        /// <summary>
        /// Gets the <see cref="EnhancedTreeNode"/> which was selected.
        /// </summary>
        /// <param name="args">The event that caused the selection</param>
        /// <returns>True if the node has been obtained</returns>
        protected bool GetSelectedNode(out EnhancedTreeNode node, TreeViewCancelEventArgs args)
        {
            node = args.Node as EnhancedTreeNode;
            return (node != null);
        }

        /// <summary>
        /// Gets the <see cref="EnhancedTreeNode"/> which was selected.
        /// </summary>
        /// <returns>True if the node has been obtained</returns>
        protected bool GetSelectedNode(out EnhancedTreeNode node)
        {
            node = this.SelectedNode;
            return (node != null);
        }
        #endregion

        #region Event Generation
        /// <summary>
        /// Overridden.  Generates a <see cref="EnhancedTreeNode.onClicked"/> event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            EnhancedTreeNode node;

            if (this.GetSelectedNode(out node))
                node.onClicked(this, e);
        }

        /// <summary>
        /// Overridden. Generates a <see cref="EnhancedTreeNode.onBeforeSelect"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // As we can't obtain the SelectedNode reference during the event, put it into the member field first
            this._selectingNode = e.Node;

            EnhancedTreeNode node;

            if (this.GetSelectedNode(out node, e))
                node.onBeforeSelect(this, e);

            base.OnBeforeSelect(e);

            // A cancelled selection never reaches OnAfterSelect, so remove the node from the member field here
            if (e.Cancel)
                this._selectingNode = null;
        }

        /// <summary>
        /// Overridden. Generates a <see cref="EnhancedTreeNode.onAfterSelect"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            EnhancedTreeNode node;

            if (this.GetSelectedNode(out node, e))
                node.onAfterSelect(this, e);

            // The stored node is cleared only after the base handlers run, so they still see the
            // new node through SelectedNode.
            base.OnAfterSelect(e);

            // Remove the node from the member field
            this._selectingNode = null;
        }

        /// <summary>
        /// Overridden. Generates a <see cref="EnhancedTreeNode.onBeforeExpand"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            EnhancedTreeNode node;

            if (this.GetSelectedNode(out node, e))
                node.onBeforeExpand(this, e);

            base.OnBeforeExpand(e);
        }

        /// <summary>
        /// Overridden. Generates a <see cref="EnhancedTreeNode.onAfterExpand"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            EnhancedTreeNode node;

            if (this.GetSelectedNode(out node, e))
                node.onAfterExpand(this, e);

            base.OnAfterExpand(e);
        }

        /// <summary>
        /// Generates a <see cref="EnhancedTreeNode.onKeyDowned"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            EnhancedTreeNode node;

            // Node handlers run before the base call, so they act before any KeyDown subscribers.
            if (this.GetSelectedNode(out node))
                node.onKeyDowned(this, e);
            
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Generates a <see cref="EnhancedTreeNode.onDoubleClicked"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDoubleClick(EventArgs e)
        {
            EnhancedTreeNode node;

            if (this.GetSelectedNode(out node))
                node.onDoubleClicked(this, e);

            base.OnDoubleClick(e);
        }


        /// <summary>
        /// Generates a <see cref="EnhancedTreeNode.onRightClicked"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Only the right button is passed to a node; base.OnMouseUp runs for every button.
            if (e.Button == MouseButtons.Right)
            {
                EnhancedTreeNode node;

                if (this.GetNodeAt(out node, e))
                    node.onRightClicked(this, e);
            }

            // always call base.
            base.OnMouseUp(e);
        }
        #endregion

        #region Background Handling
        private delegate void BackgroundWorkDelegate(Delegate backgroundDelegate, EmptyDelegate invokeDelegate, Cursor cursor, string errorMessage, params object[] args);

        public void BackgroundWork(Delegate backgroundDelegate, Cursor cursor, string errorMessage, params object[] backgroundArgs)
        {
            this.BackgroundWork(backgroundDelegate, null, cursor, errorMessage, backgroundArgs);
        }

        /// <summary>
        /// Runs backgroundDelegate with backgroundArgs on a new thread, then on the screen thread
        /// restores the cursor and runs invokeDelegate; does nothing once the control is disposed.
        /// </summary>
        public void BackgroundWork(Delegate backgroundDelegate, EmptyDelegate invokeDelegate, Cursor cursor, string errorMessage, params object[] backgroundArgs)
        {
            if (this.IsDisposed)
                return;

            bool useCursor = (cursor != null);
            bool useInvoke = (invokeDelegate != null);

            if (useCursor)
                this.Cursor = cursor;

            // This anonymous delegate sets out to perform the structure of the BackgroundWork every time.
            ThreadStart del = delegate
            {
                try
                {
                    // Background call
                    backgroundDelegate.DynamicInvoke(backgroundArgs);
                }
                catch (Exception e)
                {
                    // A null or empty errorMessage swallows a background failure without telling
                    // the user.
                    if (!string.IsNullOrEmpty(errorMessage))
                        MessageHandler.ShowError(errorMessage, e);
                }
                finally
                {
                    // The follow-up step runs whether the work failed or not, so the cursor is
                    // reset even after an error.
                    if (useCursor || useInvoke)
                    {
                        if (!this.IsDisposed)
                        {
                            EmptyDelegate after = delegate()
                            {
                                try
                                {
                                    if (useCursor) this.Cursor = Cursors.Default; 
                                    if (useInvoke) invokeDelegate();
                                }
                                catch (Exception e)                                
                                {
                                    MessageHandler.ShowError("Unexpected Error.", e);
                                }
                            };

                            try
                            {
                                // From the worker thread the follow-up is queued onto the screen
                                // thread; the disposed checks and the caught
                                // ObjectDisposedException cover the control being closed while the
                                // work ran.
                                if (!this.IsDisposed && this.InvokeRequired)
                                {
                                    if (!this.IsDisposed)
                                        this.BeginInvoke(after);
                                }
                                else
                                    after.Invoke();
                            }
                            catch (ObjectDisposedException) { }
                        }
                    }
                }
            };

            // A new foreground thread is started for every call, with no pooling or limit on how
            // many run at once.
            Thread thread = new Thread(del);
            thread.Name = "Background Work";
            thread.Start();
        }
        #endregion

    }
}
