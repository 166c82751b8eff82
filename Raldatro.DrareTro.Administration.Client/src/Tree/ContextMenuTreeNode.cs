using System;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Tree
{
    /// <summary>
    /// Tree node carrying its own context menu, to which subclasses add their commands.
    /// </summary>
    public class ContextMenuTreeNode : EnhancedTreeNode
    {
        public ContextMenuTreeNode(string text, int imageIndex, int selectedImageIndex)
            : base(text, imageIndex, selectedImageIndex)
        {
            // Every node owns its own menu; EnhancedTreeNode.Dispose disposes it.
            ContextMenuStrip = new ContextMenuStrip();
        }

        protected virtual void InsertMenuItem(ToolStripItem menuItem)
        {
            // Each inserted item goes to the top, above the ones inserted before it.
            ContextMenuStrip.Items.Insert(0, menuItem);
        }

        protected virtual void AppendMenuItem(ToolStripItem menuItem)
        {
            ContextMenuStrip.Items.Add(menuItem);
        }

        protected EnhancedMenuItem InsertMenuItem(string text, EventHandler onClick)
        {
            // The item is returned so the caller can enable or hide it later.
            EnhancedMenuItem item = new EnhancedMenuItem(text, onClick);
            InsertMenuItem(item);
            return item;
        }

        protected EnhancedMenuItem AppendMenuItem(string text, EventHandler onClick)
        {
            EnhancedMenuItem item = new EnhancedMenuItem(text, onClick);
            AppendMenuItem(item);
            return item;
        }
    }
}
