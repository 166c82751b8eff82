using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using Raldatro.DrareTro.Administration.Client.Controls;

namespace Raldatro.DrareTro.Administration.Client.Tree {
    /// <summary>
    /// A TreeNode class that can display properties.
    /// </summary>
    public class PropertiesTreeNode : ContextMenuTreeNode, IContextDisplay {
        #region Events.

        /// <summary>
        /// Occurs when the properties menu item is clicked.
        /// </summary>
        public event EventHandler PropertiesClicked;

        #endregion

        #region Members.

        /// <summary>
        /// The menu item that when clicked will invoke the PropertiesClicked event.
        /// </summary>
        private EnhancedMenuItem propertiesMenuItem;

        /// <summary>
        /// A dictionary of registered property page types (key is the name given at registration).
        /// </summary>
        private Dictionary<string, Type> propertyControls;

        /// <summary>
        /// The control to use when the node is clicked.
        /// </summary>
        private Control _displayControl;

        #endregion

        #region Constructors.

        /// <summary>
        /// Creates a new PropertiesTreeNode.
        /// </summary>
        public PropertiesTreeNode()
            : this(false) { }

        /// <summary>
        /// Creates a new PropertiesTreeNode setting the EnableProperties flag.
        /// </summary>
        /// <param name="enableProperties"></param>
        public PropertiesTreeNode(bool enableProperties)
            : this(String.Empty, enableProperties) { }

        /// <summary>
        /// Creates a new PropertiesTreeNode setting the Text property.
        /// </summary>
        /// <param name="text"></param>
        public PropertiesTreeNode(string text)
            : this(text, 0) { }

        /// <summary>
        /// Creates a new PropertiesTreeNode setting the Text and EnableProperties properties respectively.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="enableProperties"></param>
        public PropertiesTreeNode(string text, bool enableProperties)
            : this(text, 0, enableProperties) { }

        /// <summary>
        /// Creates a new PropertiesTreeNode setting the Text and ImageIndex/SelectedImageIndex properties respectively.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="imageIndex"></param>
        public PropertiesTreeNode(string text, int imageIndex)
            : this(text, imageIndex, imageIndex) { }

        /// <summary>
        /// Creates a new PropertiesTreeNode setting the Text, ImageIndex/SelectedImageIndex and EnableProperties properties respectively.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="imageIndex"></param>
        /// <param name="enableProperties"></param>
        public PropertiesTreeNode(string text, int imageIndex, bool enableProperties)
            : this(text, imageIndex, imageIndex, enableProperties) { }

        /// <summary>
        /// Creates a new PropertiesTreeNode setting the Text, ImageIndex and SelectedImageIndex properties respectively.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="imageIndex"></param>
        /// <param name="selectedImageIndex"></param>
        public PropertiesTreeNode(string text, int imageIndex, int selectedImageIndex)
            : this(text, imageIndex, selectedImageIndex, false) { }

        /// <summary>
        /// Creates a new PropertiesTreeNode.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="imageIndex"></param>
        /// <param name="selectedImageIndex"></param>
        /// <param name="enableProperties"></param>
        public PropertiesTreeNode(string text, int imageIndex, int selectedImageIndex, bool enableProperties)
            : base(text, imageIndex, selectedImageIndex) {
            // The ampersand marks R as the access key in the menu text.
            propertiesMenuItem = new EnhancedMenuItem("P&roperties", new EventHandler(onPropertiesClicked));
            // Hide the menu item if this node does not have properties.
            propertiesMenuItem.Visible = propertiesMenuItem.Enabled = enableProperties;
            // The base append is called directly because the override inserts at Count - 2. With
            // an empty strip that index is -2, and the insert would throw.
            base.AppendMenuItem(propertiesMenuItem);
        }

        #endregion

        #region Properties.

        /// <summary>
        /// Gets the properties menu item.
        /// </summary>
        protected EnhancedMenuItem PropertiesMenuItem {
            // Subclasses read this to find the properties item, for example its Enabled state when
            // sizing the separator.
            get { return propertiesMenuItem; }
        }
        #endregion

        #region Methods.

        /// <summary>
        /// Inserts the menu item specified at the beginning of the list.  This method overrides the base functionality to ensure that it is placed before the properties menu item only if it is enabled.
        /// </summary>
        /// <param name="menuItem"></param>
        protected override void InsertMenuItem(ToolStripItem menuItem) {
            // Check to see if there is only the properties menu item visible.
            if(this.ContextMenuStrip.Items.Count == 1) {
                // The separator keeps the inserted items apart from the properties item. It is
                // added only once, when the properties item is the sole entry.
                ToolStripSeparator tsSeparator = new ToolStripSeparator();
                // The separator goes in first and the menu item second. Both are inserted at the
                // front, so the item ends up above the separator.
                base.InsertMenuItem(tsSeparator);
                // Only display the separator if the properties menu item is visible.
                tsSeparator.Visible = this.PropertiesMenuItem.Enabled;
            }
            // This inserts at the front of the list, so the separator and the properties item stay
            // last.
            base.InsertMenuItem(menuItem);

        }

        /// <summary>
        /// Appends the menu itme specified at the end of the list.  This method overrides the base functionality to ensure that it is placed before the properties menu item only if it is enabled.
        /// </summary>
        /// <param name="menuItem"></param>
        protected override void AppendMenuItem(ToolStripItem menuItem) {
            // Check to see if there is only the properties menu item visible.
            if(this.ContextMenuStrip.Items.Count == 1) {
                // Only the properties item is present, so the separator goes to the front through
                // the base insert. The list is then [separator, properties], and the Count - 2
                // index below lands on the separator's slot.
                ToolStripSeparator tsSeparator = new ToolStripSeparator();
                base.InsertMenuItem(tsSeparator);
                // Only display the separator if the properties menu item is visible.
                tsSeparator.Visible = this.PropertiesMenuItem.Enabled;
            }
            // Insert menu items before the separator and properties menu item.
            this.ContextMenuStrip.Items.Insert(this.ContextMenuStrip.Items.Count - 2 , menuItem);
        }

        /// <summary>
        /// Registers a type for a property page.
        /// </summary>
        /// <param name="name">The name to use.</param>
        /// <param name="type">The type.  This type should inherit from Control.</param>
        protected void RegisterPropertyPage(string name, Type type) {
            // The dictionary stays null until the first page is registered.
            if(propertyControls == null) propertyControls = new Dictionary<string, Type>();
            // Add throws on a duplicate or null name. Each name can be registered only once per
            // node.
            propertyControls.Add(name, type);
        }

        #endregion

        #region EventHandlers.

        /// <summary>
        /// Called when the menu item is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onPropertiesClicked(object sender , EventArgs e) {
            // The click goes through the virtual invoker so subclasses can override
            // OnPropertiesClicked.
            this.OnPropertiesClicked(e);
        }
        #endregion

        #region Event Invokers.

        /// <summary>
        /// Invokes the PropertiesClicked event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPropertiesClicked(EventArgs e) {
            // With no subscribers the click does nothing.
            if(PropertiesClicked != null) PropertiesClicked(this, e);
        }

        #endregion

        #region IContextDisplay Members

        /// <summary>
        /// Gets the Management console default display control.
        /// </summary>
        public System.Windows.Forms.Control DisplayControl {
            get {
                // Only this getter assigns the field, and it always stores a
                // DefaultTreeNodeDisplayControl. After the first call the same instance is
                // returned.
                if((_displayControl == null) || (!(_displayControl is DefaultTreeNodeDisplayControl))) {
                // The control is built with this node as its argument, so each node gets its own
                // panel.
                _displayControl = new DefaultTreeNodeDisplayControl(this, true);
                }
                return _displayControl;
            }
        }

        #endregion
    }
}
