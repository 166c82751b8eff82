using System;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Base of the controls the main window shows for a selected tree node.
    /// </summary>
    public class AdministrationDisplayControl : AdminUserControlBase, IContextNode
    {
        private EnhancedTreeNode _contextNode;
        private ToolStrip _contextualToolStrip;
        private Image _mainImage;

        public AdministrationDisplayControl() : this(null) { }

        public AdministrationDisplayControl(EnhancedTreeNode contextNode)
        {
            _contextNode = contextNode;
        }

        public EnhancedTreeNode ContextNode
        {
            get { return _contextNode; }
        }

        /// <summary>
        /// The tool strip of the node's commands; setting null hides the one held so far, as when
        /// the control sits inside a property page.
        /// </summary>
        public ToolStrip ContextualToolStrip
        {
            get { return _contextualToolStrip; }
            set
            {
                if (value == null && _contextualToolStrip != null)
                    _contextualToolStrip.Visible = false;
                _contextualToolStrip = value;
            }
        }

        public Image MainImage
        {
            get { return _mainImage; }
            set { _mainImage = value; }
        }

        public virtual void ShowPropertiesDialog() { }
    }
}
