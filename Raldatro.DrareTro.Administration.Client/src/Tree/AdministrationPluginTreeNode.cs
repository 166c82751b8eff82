#region using

using System;
using System.Windows.Forms;

#endregion

namespace Raldatro.DrareTro.Administration.Client.Tree
{
	/// <summary>
	/// Represents a plugin node located in the Administration TreeView.
	/// </summary>
	public abstract class AdministrationPluginTreeNode : PropertiesTreeNode, IContextDisplay
	{
		#region Statics

		/// <summary>
		/// Used to track the state of the tree node.
		/// </summary>
		public enum AdminTreeNodeStates
		{
			Disabled,
			Initializing,
			GettingData,
			BindingData,
			Ready,
			Unavailable
		}

		#endregion

		#region Members

		/// <summary>
		/// Every node starts as Initializing, and the constructor also applies that state's text
		/// through SetStateAndText.
		/// </summary>
		private AdminTreeNodeStates _adminState = AdminTreeNodeStates.Initializing;

		private Control _displayControl = null;

		#endregion

		#region Properties

		#region Abstract / Virtual Properties

		/// <summary>
		/// Gets the default DisplayControl Control which is the default display control when a user selects
		/// the node.
		/// </summary>
		public abstract Control DefaultDisplayControl
		{
			get;
		}

		#endregion

		/// <summary>
		/// Gets or sets the state of the <see cref="AdministrationPluginTreeNode" />.
		/// </summary>
		public AdminTreeNodeStates AdminState
		{
			get { return _adminState; }
			set { _adminState = value; }
		}

		/// <summary>
		/// Gets our <see cref="AdministrationTreeView" /> control.
		/// </summary>
		public AdministrationTreeView AdministrationTreeView
		{
			get { return this.GetTreeView<AdministrationTreeView>(); }
		}

        /// <summary>
        /// Gets the connection established by the Root Branch node.
        /// </summary>
        public Core.Session Session
        {
            get
            {
                ServerTreeNode serverTreeNode = this.GetServerTreeNode();

                if ( serverTreeNode != null )
                    return serverTreeNode.Session;

                return null;
            }
        }

		#endregion

		#region Ctor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public AdministrationPluginTreeNode() : this( false ) { }
		public AdministrationPluginTreeNode(bool enableProperties) : this(string.Empty, enableProperties) { }

		public AdministrationPluginTreeNode(string text)
			: this(text, 0)
		{
		}

		public AdministrationPluginTreeNode(string text, bool enableProperties)
			: this(text, 0, enableProperties)
		{
		}

		public AdministrationPluginTreeNode(string text, int imageIndex)
			: this(text, imageIndex, imageIndex)
		{
		}

		public AdministrationPluginTreeNode(string text, int imageIndex, bool enableProperties)
			: this(text, imageIndex, imageIndex, enableProperties)
		{
		}

		public AdministrationPluginTreeNode(string text, int imageIndex, int selectedImageIndex)
			: this(text, imageIndex, selectedImageIndex, false)
		{
		}

		public AdministrationPluginTreeNode(string text, int imageIndex, int selectedImageIndex, bool enableProperties)
			: base( text, imageIndex, selectedImageIndex, enableProperties )
		{
			this.SetStateAndText( AdminTreeNodeStates.Initializing );

            // Description is virtual and is read while the base constructor runs, so an override
            // executes before the derived constructor body and must not rely on derived fields.
            ToolTipText = Description;
		}

        /// <summary>
        /// Gets a textual description of this node.
        /// </summary>
        public virtual string Description
        {
            get
            {
                return string.Empty;
            }
        }

		#endregion

		#region Methods

		#region Event Handlers

		/// <summary>
		/// Raises the <see cref="PropertiesTreeNode.GetData" /> event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnGetData(EventArgs e)
		{
			// The base raises GetData first, so GetData handlers still see the previous state.
			base.OnGetData( e );

			this.SetStateAndText( AdminTreeNodeStates.GettingData );
		}

		/// <summary>
		/// Raises the <see cref="PropertiesTreeNode.GetDataCompleted" /> event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnGetDataCompleted(EventArgs e)
		{
			// The final state is set before the base raises GetDataCompleted, so its handlers
			// already see Ready or Unavailable.
			if ( this.IsDataInitialized )
				SetStateAndText( AdminTreeNodeStates.Ready );
			else
				SetStateAndText( AdminTreeNodeStates.Unavailable );

			base.OnGetDataCompleted( e );
		}

		/// <summary>
		/// Raises the <see cref="PropertiesTreeNode.DataBind" /> event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDataBind(EventArgs e)
		{
			base.OnDataBind( e );

			this.SetStateAndText( AdminTreeNodeStates.BindingData );
		}

		/// <summary>
		/// Raises the <see cref="PropertiesTreeNode.DataBindCompleted" /> event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDataBindCompleted(EventArgs e)
		{
			// The order here is the reverse of OnGetDataCompleted: DataBindCompleted handlers
			// still see BindingData, and the final state is set after them.
			base.OnDataBindCompleted( e );

			if ( this.IsDataInitialized )
				SetStateAndText(AdminTreeNodeStates.Ready);
			else
				SetStateAndText(AdminTreeNodeStates.Unavailable);
		}

		/// <summary>
		/// Sets the state of the <see cref="EnhancedTreeNode" /> control.
		/// </summary>
		/// <param name="state"></param>
		protected void SetStateAndText( AdminTreeNodeStates state )
		{
			AdminState = state;

			SetNodeText( this.getTreeNodeStateText( state ) );
		}

		/// <summary>
		/// Returns the string value for a specific <see cref="AdminTreeNodeStates" />.
		/// </summary>
		/// <param name="state"></param>
		/// <returns></returns>
		private string getTreeNodeStateText( AdminTreeNodeStates state )
		{
			string text = string.Empty;

			switch (state)
			{
				case AdminTreeNodeStates.BindingData :
					text = "Binding...";
					break;
				case AdminTreeNodeStates.Disabled :
					text = "Disabled";
					break;
				case AdminTreeNodeStates.GettingData :
					text = "Retrieving Data...";
					break;
				case AdminTreeNodeStates.Initializing :
					text = "Initializing...";
					break;
				case AdminTreeNodeStates.Unavailable :
					text = "Unavailable";
					break;
				// Ready has no case of its own and gets an empty string here.
				default:
					text = string.Empty;
					break;
			}

			return text;
		}

		#endregion

        /// <summary>
        /// Walks from this node up through its parents and returns the first ServerTreeNode, which
        /// may be this node itself. It returns null when there is no such ancestor, and then
        /// Session is also null.
        /// </summary>
        public ServerTreeNode GetServerTreeNode()
        {
            TreeNode node = this;

            while (node != null && !(node is ServerTreeNode))
            {
                node = node.Parent;
            }

            return node as ServerTreeNode;
        }

        #region IContextDisplay Implementation.

        Control IContextDisplay.DisplayControl
        {
            get
            {
                // With no default control, a fallback DefaultTreeNodeDisplayControl is built once
                // and reused. The type check replaces a control cached earlier by the other
                // branch.
                if (this.DefaultDisplayControl == null)
                {
                    if (_displayControl == null ||
                        !(_displayControl is Client.Controls.DefaultTreeNodeDisplayControl))
                    {
                        _displayControl = new Client.Controls.DefaultTreeNodeDisplayControl(this, true);
                        _displayControl.Dock = DockStyle.Fill;
                    }
                }
                else if (_displayControl != this.DefaultDisplayControl)
                {
                    _displayControl = this.DefaultDisplayControl;
                }

                return _displayControl;
            }
        }

        #endregion
		#endregion
	}
}
