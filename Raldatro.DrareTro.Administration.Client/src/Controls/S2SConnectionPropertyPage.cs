/*
 * Shows one server-to-server connection group between a local and a remote domain as two server
 * pictures with direction arrows between them, a list of its sockets and a reset button. OnGetData
 * asks the group for its details, and OnDataBind then only reads the group: it fills the domain
 * boxes, enables reset, reloads the socket list, sets tooltips and picks which arrows to show from
 * State. RefreshSocketList sets the two secure flags that the arrow Paint handlers read to decide
 * whether to draw the security icon. The reset button resets the group, fetches its details again
 * and reloads the socket list.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.ServerToServer;
using Raldatro.DrareTro.Administration.Client.Properties;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    public class S2SConnectionPropertyPage : PropertyControl
    {
        #region Properties and Code from Dispose Down
        /// <summary>
        /// Holds toolTip1, so disposing it here also disposes the tooltip.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // When called from a finalizer, disposing is false and the managed components are left
            // alone.
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(S2SConnectionPropertyPage));
            this.LocalDomainTextBox = new System.Windows.Forms.TextBox();
            this.RemoteDomainTextBox = new System.Windows.Forms.TextBox();
            this.SocketsListView = new System.Windows.Forms.ListView();
            this.LocalIPColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.RemoteIPColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SocketsLabel = new System.Windows.Forms.Label();
            this.ResetButton = new System.Windows.Forms.Button();
            this._localServerPic = new System.Windows.Forms.PictureBox();
            this._remoteServerPic = new System.Windows.Forms.PictureBox();
            this._outgoingArrow = new System.Windows.Forms.PictureBox();
            this._incomingArrow = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.DirectionColumnHeader = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this._localServerPic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._remoteServerPic)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._outgoingArrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._incomingArrow)).BeginInit();
            this.SuspendLayout();
            // 
            // LocalDomainTextBox
            // 
            this.LocalDomainTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.LocalDomainTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.LocalDomainTextBox.Location = new System.Drawing.Point(9, 82);
            this.LocalDomainTextBox.Name = "LocalDomainTextBox";
            this.LocalDomainTextBox.Size = new System.Drawing.Size(171, 14);
            this.LocalDomainTextBox.TabIndex = 7;
            this.LocalDomainTextBox.Text = "Loading...";
            this.LocalDomainTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // RemoteDomainTextBox
            // 
            this.RemoteDomainTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.RemoteDomainTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RemoteDomainTextBox.Location = new System.Drawing.Point(186, 82);
            this.RemoteDomainTextBox.Name = "RemoteDomainTextBox";
            this.RemoteDomainTextBox.Size = new System.Drawing.Size(175, 14);
            this.RemoteDomainTextBox.TabIndex = 5;
            this.RemoteDomainTextBox.Text = "Loading...";
            this.RemoteDomainTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // SocketsListView
            // 
            this.SocketsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)); 
            this.SocketsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.LocalIPColumnHeader,
            this.RemoteIPColumnHeader,
            this.DirectionColumnHeader});
            this.SocketsListView.FullRowSelect = true;
            this.SocketsListView.Location = new System.Drawing.Point(17, 136);
            this.SocketsListView.Name = "SocketsListView";
            this.SocketsListView.ShowItemToolTips = true;
            this.SocketsListView.Size = new System.Drawing.Size(358, 97);
            this.SocketsListView.TabIndex = 9;
            this.SocketsListView.UseCompatibleStateImageBehavior = false;
            this.SocketsListView.View = System.Windows.Forms.View.Details;
            // 
            // LocalIPColumnHeader
            // 
            this.LocalIPColumnHeader.Text = "Local Address";
            this.LocalIPColumnHeader.Width = 159;
            // 
            // RemoteIPColumnHeader
            // 
            this.RemoteIPColumnHeader.Text = "Remote Address";
            this.RemoteIPColumnHeader.Width = 161;
            // 
            // SocketsLabel
            // 
            this.SocketsLabel.AutoSize = true;
            this.SocketsLabel.Location = new System.Drawing.Point(14, 120);
            this.SocketsLabel.Name = "SocketsLabel";
            this.SocketsLabel.Size = new System.Drawing.Size(46, 13);
            this.SocketsLabel.TabIndex = 8;
            this.SocketsLabel.Text = "Sockets:";
            // 
            // ResetButton
            // 
            this.ResetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ResetButton.Location = new System.Drawing.Point(300, 239);
            this.ResetButton.Name = "ResetButton";
            this.ResetButton.Size = new System.Drawing.Size(75, 23);
            this.ResetButton.TabIndex = 10;
            this.ResetButton.Text = "&Reset";
            this.ResetButton.UseVisualStyleBackColor = true;
            this.ResetButton.Click += new System.EventHandler(this.ResetButton_Click);
            // 
            // _localServerPic
            // 
            this._localServerPic.Image = ((System.Drawing.Image)(resources.GetObject("_localServerPic.Image")));
            this._localServerPic.Location = new System.Drawing.Point(65, 12);
            this._localServerPic.Name = "_localServerPic";
            this._localServerPic.Size = new System.Drawing.Size(64, 64);
            this._localServerPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._localServerPic.TabIndex = 11;
            this._localServerPic.TabStop = false;
            // 
            // _remoteServerPic
            // 
            this._remoteServerPic.Image = ((System.Drawing.Image)(resources.GetObject("_remoteServerPic.Image")));
            this._remoteServerPic.Location = new System.Drawing.Point(241, 12);
            this._remoteServerPic.Name = "_remoteServerPic";
            this._remoteServerPic.Size = new System.Drawing.Size(64, 64);
            this._remoteServerPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._remoteServerPic.TabIndex = 12;
            this._remoteServerPic.TabStop = false;
            // 
            // _outgoingArrow
            // 
            this._outgoingArrow.Location = new System.Drawing.Point(135, 24);
            this._outgoingArrow.Name = "_outgoingArrow";
            this._outgoingArrow.Size = new System.Drawing.Size(100, 20);
            this._outgoingArrow.TabIndex = 13;
            this._outgoingArrow.TabStop = false;
            this._outgoingArrow.Visible = false;
            this._outgoingArrow.Paint += new System.Windows.Forms.PaintEventHandler(this._outgoingArrow_Paint);
            // 
            // _incomingArrow
            // 
            this._incomingArrow.Location = new System.Drawing.Point(135, 44);
            this._incomingArrow.Name = "_incomingArrow";
            this._incomingArrow.Size = new System.Drawing.Size(100, 20);
            this._incomingArrow.TabIndex = 14;
            this._incomingArrow.TabStop = false;
            this._incomingArrow.Visible = false;
            this._incomingArrow.Paint += new System.Windows.Forms.PaintEventHandler(this._incomingArrow_Paint);
            // 
            // DirectionColumnHeader
            // 
            this.DirectionColumnHeader.Text = "Dir";
            this.DirectionColumnHeader.Width = 30;
            // 
            // S2SConnectionPropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._incomingArrow);
            this.Controls.Add(this._outgoingArrow);
            this.Controls.Add(this._remoteServerPic);
            this.Controls.Add(this._localServerPic);
            this.Controls.Add(this.ResetButton);
            this.Controls.Add(this.SocketsLabel);
            this.Controls.Add(this.SocketsListView);
            this.Controls.Add(this.RemoteDomainTextBox);
            this.Controls.Add(this.LocalDomainTextBox);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "S2SConnectionPropertyPage";
            ((System.ComponentModel.ISupportInitialize)(this._localServerPic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._remoteServerPic)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._outgoingArrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._incomingArrow)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox LocalDomainTextBox;
        private System.Windows.Forms.TextBox RemoteDomainTextBox;
        private System.Windows.Forms.ListView SocketsListView;
        private System.Windows.Forms.Label SocketsLabel;
        private System.Windows.Forms.ColumnHeader LocalIPColumnHeader;
        private System.Windows.Forms.ColumnHeader RemoteIPColumnHeader;

        #endregion
        private System.Windows.Forms.Button ResetButton;
        private System.Windows.Forms.PictureBox _localServerPic;
        private System.Windows.Forms.PictureBox _remoteServerPic;
        private System.Windows.Forms.PictureBox _outgoingArrow;
        private System.Windows.Forms.PictureBox _incomingArrow;
        private ToolTip toolTip1;
        /// <summary>
        /// True when at least one incoming socket uses a secure protocol other than None; set by
        /// RefreshSocketList and read by _incomingArrow_Paint.
        /// </summary>
        private bool _incomingSecure;
        private bool _outgoingSecure;
        private ColumnHeader DirectionColumnHeader;

        #region Code from here down to End Hide can be Hidden
        public S2SConnectionPropertyPage()
            : this( null)
        {}

        /// <summary>
        /// DataSource is set before InitializeComponent, so ConnectionGrouping already returns this
        /// group while the controls are being built.
        /// </summary>
        public S2SConnectionPropertyPage( S2SDomainPairConnectionGroup s2sConnection ) : base(PropertyControl.PropertyTypes.S2SConnection)
        {
            DataSource = s2sConnection;

            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// A hard cast, so a DataSource of any other type throws InvalidCastException here.
        /// </summary>
        public S2SDomainPairConnectionGroup ConnectionGrouping
        {
            get { return (S2SDomainPairConnectionGroup)DataSource; }
        }

        protected override void OnDataBind( EventArgs e )
        {
            base.OnDataBind( e );

            // A null domain is shown as "Unknown" rather than as an empty box.
            LocalDomainTextBox.Text = (null == ConnectionGrouping.LocalDomain) ? "Unknown" : ConnectionGrouping.LocalDomain.ToString();
            RemoteDomainTextBox.Text = (null == ConnectionGrouping.RemoteDomain) ? "Unknown" : ConnectionGrouping.RemoteDomain.ToString();
            ResetButton.Enabled = ConnectionGrouping.CanResetConnection;

            RefreshSocketList();
            SetToolTips();

            // For Incoming or Outgoing only one arrow is shown, centred on the server pictures.
            // Any other state shows both arrows at their designer positions, and each Paint
            // handler draws nothing for a state it does not match, so NotConnected shows two empty
            // boxes.
            if ( ConnectionGrouping.State == S2SDomainPairConnectionGroupState.Incoming)
            {
                CenterArrow( _incomingArrow );
                _incomingArrow.Visible = true;
                _outgoingArrow.Visible = false;
            }
            else if( ConnectionGrouping.State == S2SDomainPairConnectionGroupState.Outgoing )
            {
                CenterArrow( _outgoingArrow );
                _outgoingArrow.Visible = true;
                _incomingArrow.Visible = false;
            }
            else
                _outgoingArrow.Visible = _incomingArrow.Visible = true;
        }

        private void CenterArrow(PictureBox arrow)
        {
            // Centres the arrow on the local picture. For example, a picture with Top 12 and
            // Bottom 76 and an arrow 20 high gives 12 + 32 - 10 = 34.
            arrow.Top = Convert.ToInt32( _localServerPic.Top + ( _localServerPic.Bottom - _localServerPic.Top ) / 2 - arrow.Height / 2 );
        }

        protected override void OnGetData( EventArgs e )
        {
            base.OnGetData( e );
            ConnectionGrouping.GetDetails();
        }

        #region S2S Connection Status

        private void SetToolTips()
        {
            string stateString;
            // Turns State into the verb phrase used in the tooltip; a State not matched here reads
            // as an unknown connection.
            if ( ConnectionGrouping.State == S2SDomainPairConnectionGroupState.BiDirectional )
                stateString = "has a bi-directional connection with";
            else if ( ConnectionGrouping.State == S2SDomainPairConnectionGroupState.Outgoing )
                stateString = "has an outgoing connection to";
            else if ( ConnectionGrouping.State == S2SDomainPairConnectionGroupState.Incoming )
                stateString = "has an incoming connection from";
            else if ( ConnectionGrouping.State == S2SDomainPairConnectionGroupState.NotConnected )
                stateString = "is not connected to";
            else
                stateString = "has an unknown connection to";


            // For example, a local domain a and a remote domain b in the Outgoing state give "a
            // has an outgoing connection to b". A null domain formats as an empty string.
            string message = string.Format( "{0} {1} {2}", ConnectionGrouping.LocalDomain, stateString, ConnectionGrouping.RemoteDomain );

            // The same sentence goes on all six pictures and boxes, so hovering anywhere in the
            // diagram gives the same text.
            toolTip1.SetToolTip( RemoteDomainTextBox, message );
            toolTip1.SetToolTip( LocalDomainTextBox, message );
            toolTip1.SetToolTip( _localServerPic, message );
            toolTip1.SetToolTip( _remoteServerPic, message );
            toolTip1.SetToolTip( _outgoingArrow, message );
            toolTip1.SetToolTip( _incomingArrow, message );
        }

        private void RefreshSocketList()
        {
            try
            {
                // The flags are cleared first, so a group that no longer has a secure socket loses
                // its icon. If the loop throws, the list and flags keep what was added before the
                // failure, and an error is shown.
                _incomingSecure = _outgoingSecure = false;
                SocketsListView.Items.Clear();
                foreach ( S2SDomainPairConnectionGroup.S2SConnection socket in ConnectionGrouping.Connections )
                {
                    if ( socket.Direction == S2SConnectionDirection.Incoming && socket.SecureProtocol != Net.Security.SupportedSecureProtocol.None )
                        _incomingSecure = true;

                    if ( socket.Direction == S2SConnectionDirection.Outgoing && socket.SecureProtocol != Net.Security.SupportedSecureProtocol.None )
                        _outgoingSecure = true;

                    SocketsListView.Items.Add( new SocketListViewItem( socket ) );
                }
            }
            catch ( Exception ex )
            {
                MessageHandler.ShowError( "Unable to refresh the socket list.", ex );
            }
        }

        /// <summary>
        /// Lists one socket in three columns: local endpoint, remote endpoint and direction. The Id
        /// passed to the base constructor is replaced by the local endpoint when Refresh runs.
        /// </summary>
        public class SocketListViewItem : ListViewItem
        {
            private S2SDomainPairConnectionGroup.S2SConnection _socket;

            public SocketListViewItem( S2SDomainPairConnectionGroup.S2SConnection socket )
                : base( socket.Id, 0 )
            {
                _socket = socket;
                Refresh();
            }

            public S2SDomainPairConnectionGroup.S2SConnection Socket
            {
                get { return _socket; }
            }

            public void Refresh()
            {
                // The sub-items are cleared before they are rebuilt, so calling Refresh again does
                // not add extra columns.
                ListViewItem.ListViewSubItemCollection subItems = SubItems;
                subItems.Clear();

                Text = _socket.LocalEndPoint;
                subItems.Add( new ListViewSubItem( this, _socket.RemoteEndPoint ) );
                subItems.Add( new ListViewSubItem( this, S2SEnumHelper.GetFriendlyName( _socket.Direction ) ) );
            }
        }

        #endregion

        #region Attempt to Reset the Socket

        private void ResetButton_Click( object sender, EventArgs e )
        {
            // Only the group, the socket list and the secure flags are reloaded here. The domain
            // text, enabled state, tooltips and arrow visibility keep their values until the next
            // data bind.
            ConnectionGrouping.Reset();
            ConnectionGrouping.GetDetails();
            RefreshSocketList();
        }

        #endregion

        private void _outgoingArrow_Paint( object sender, PaintEventArgs e )
        {
            System.Drawing.Graphics graph = e.Graphics;

            // Clear the Client Rectangle because they just put the arrow down
            graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graph.FillRectangle( System.Drawing.Brushes.Transparent, _outgoingArrow.ClientRectangle );

            // Draw the outgoing arrow
            // BiDirectional OR Outgoing?
            if ( ConnectionGrouping.State == S2SDomainPairConnectionGroupState.BiDirectional ||
                ConnectionGrouping.State == S2SDomainPairConnectionGroupState.Outgoing)
            {
                // Draw the outgoing arrow
                using ( System.Drawing.Pen pen = new System.Drawing.Pen( System.Drawing.Color.Green, 8 ) )
                {
                    // The arrowhead is at the end point, and the line runs from x 0 to the right
                    // edge, so it points from the local picture on the left to the remote one.
                    pen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                    pen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;

                    // Vertical middle of the box; with the designer height of 20 the line runs at
                    // y 10, and the 8-pixel pen covers 6 to 14.
                    int y = Convert.ToInt32( _outgoingArrow.Height / 2 );
                    graph.DrawLine( pen, new System.Drawing.Point( 0, y ), new System.Drawing.Point( _outgoingArrow.Width, y ) );
                }

                // Draw the Security Icon if Needed
                if ( _outgoingSecure )
                {
                    // Centres the 16 by 16 icon on the arrow; in a 100 by 20 box that is x 42 and
                    // y 2.
                    int x = Convert.ToInt32( _outgoingArrow.Width / 2 ) - 8;
                    int y = Convert.ToInt32( _outgoingArrow.Height / 2 ) - 8;
                    System.Drawing.Rectangle rect = new System.Drawing.Rectangle( x, y, 16, 16 );
                    graph.DrawIcon( Raldatro.DrareTro.Administration.Client.Properties.Resources.security, rect );
                }
            }
        }

        private void _incomingArrow_Paint( object sender, PaintEventArgs e )
        {
            System.Drawing.Graphics graph = e.Graphics;

            // Clear The Rectangle because they just dropped the arrow here
            graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graph.FillRectangle( System.Drawing.Brushes.Transparent, _incomingArrow.ClientRectangle );

            // Draw the incoming arrow
            // BiDirectional OR Incoming
            if ( ConnectionGrouping.State == S2SDomainPairConnectionGroupState.BiDirectional || 
                ConnectionGrouping.State == S2SDomainPairConnectionGroupState.Incoming)
            {
                // Draw the Incoming Arrow
                using ( System.Drawing.Pen pen = new System.Drawing.Pen( System.Drawing.Color.Green, 8 ) )
                {
                    pen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                    pen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;

                    // Same middle line as the outgoing arrow, which is also 20 high in the
                    // designer; here the line runs from the right edge to 0, so the arrowhead
                    // points at the local server.
                    int y = Convert.ToInt32( _outgoingArrow.Height / 2 );
                    graph.DrawLine( pen, new System.Drawing.Point( _incomingArrow.Width, y ), new System.Drawing.Point( 0, y ) );
                }

                // Draw the Security Icon if Needed
                if ( _incomingSecure )
                {
                    // Same centring as the outgoing icon, drawn only when at least one incoming
                    // socket is secure.
                    int x = Convert.ToInt32( _incomingArrow.Width / 2 ) - 8;
                    int y = Convert.ToInt32( _incomingArrow.Height / 2 ) - 8;
                    System.Drawing.Rectangle rect = new System.Drawing.Rectangle( x, y, 16, 16 );
                    graph.DrawIcon( Raldatro.DrareTro.Administration.Client.Properties.Resources.security, rect );
                }
            }
        }
    }
}
