/*
 * A WinForms control that shows the trace of one trace tree node: a read-only grid sits above a
 * detail box, and a toolbar offers open, save, start, stop and clear. The toolbar is given to the
 * base class as its ContextualToolStrip. OnGetData caches the node's session and trace data in two
 * fields. OnDataBind then binds the detail box to that data's TraceItems and refreshes the
 * buttons. Each toolbar action calls into the context node and then OnContextChanged, which
 * enables buttons from the cached session's Started flag, so OnGetData must run before the buttons
 * can show a running session.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using Raldatro.Trace;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Trace view for one trace tree node: it reads the node's session and data, and every action
    /// keeps the toolbar buttons in step with whether that session is running.
    /// </summary>
    public class AdminTraceViewer : AdministrationDisplayControl
    {
    	/// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds three images; the ones at index 1 and 2 are keyed "Play" and "Stop", and the one
        /// at index 0 has an empty key.
        /// </summary>
        internal System.Windows.Forms.ImageList TraceImageList;
        internal System.Windows.Forms.MenuItem mnuStartFull;
        /// <summary>
        /// Marked as the default item, so of the two start menu items the limited class set is the
        /// default.
        /// </summary>
        internal System.Windows.Forms.MenuItem mnuStartLimited;
        internal Panel ContentPanel;
        /// <summary>
        /// These column styles map by MappingName to the fields ThreadName, Category, Level,
        /// TimeStamp, ThreadID, "Class Name" and Message; a source column must carry exactly that
        /// name, including the space in "Class Name", to match.
        /// </summary>
        internal DataGridTextBoxColumn colThreadName;
        internal DataGridTextBoxColumn DataGridTextBoxColumn3;
        internal DataGridTextBoxColumn DataGridTextBoxColumn2;
        internal DataGridTextBoxColumn DataGridTextBoxColumn1;
        internal DataGridTextBoxColumn colThreadID;
        internal DataGridTextBoxColumn DataGridTextBoxColumn5;
        internal DataGridTextBoxColumn DataGridTextBoxColumn4;
        internal MenuItem ctxTraceOff;
        internal MenuItem MenuItem5;
        internal MenuItem ctxTraceVerbose;
        internal MenuItem mnuHelpAbout;
        internal MenuItem mnuClearAll;
        internal MenuItem mnuEdit;
        internal MenuItem mnuCopy;
        internal MenuItem MenuItem1;
        internal MenuItem MenuItem2;
        internal MenuItem mnuHelp;
        internal MenuItem ctxTraceInfo;
        internal MenuItem ctxTraceWarning;
        internal MenuItem ctxTraceError;
        internal MenuItem mnuFileExit;
        internal MenuItem mnuFile;
        internal MenuItem mnuFileOpen;
        internal MenuItem mnuFileSave;
        internal MenuItem MenuItem7;
        internal System.Windows.Forms.Panel Panel7;
        internal System.Windows.Forms.Splitter Splitter1;
        /// <summary>
        /// Read-only, with no row headers and no navigation; it fills the space above the splitter
        /// and the bottom panel.
        /// </summary>
        internal System.Windows.Forms.DataGrid dgTraceMessages;
        internal System.Windows.Forms.Panel pnlBottom;
        /// <summary>
        /// Read-only and multiline; OnDataBind binds its Text to the Message of the current trace
        /// item.
        /// </summary>
        internal System.Windows.Forms.TextBox txtDetail;
        internal System.Windows.Forms.Panel Panel6;

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container holds only components created with it, here the image list.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Web Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        	this.components = new System.ComponentModel.Container();
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdminTraceViewer));
        	this.TraceImageList = new System.Windows.Forms.ImageList(this.components);
        	this.mnuStartFull = new System.Windows.Forms.MenuItem();
        	this.mnuStartLimited = new System.Windows.Forms.MenuItem();
        	this.ContentPanel = new System.Windows.Forms.Panel();
        	this.Panel7 = new System.Windows.Forms.Panel();
        	this.dgTraceMessages = new System.Windows.Forms.DataGrid();
        	this.Splitter1 = new System.Windows.Forms.Splitter();
        	this.pnlBottom = new System.Windows.Forms.Panel();
        	this.Panel6 = new System.Windows.Forms.Panel();
        	this.txtDetail = new System.Windows.Forms.TextBox();
        	this.toolStrip1 = new System.Windows.Forms.ToolStrip();
        	this._openButton = new System.Windows.Forms.ToolStripButton();
        	this._saveButton = new System.Windows.Forms.ToolStripButton();
        	this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        	this._startButton = new System.Windows.Forms.ToolStripDropDownButton();
        	this.withMoreOutputToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        	this.withLessOutputToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        	this._stopButton = new System.Windows.Forms.ToolStripButton();
        	this._clearButton = new System.Windows.Forms.ToolStripButton();
        	this.colThreadName = new System.Windows.Forms.DataGridTextBoxColumn();
        	this.DataGridTextBoxColumn3 = new System.Windows.Forms.DataGridTextBoxColumn();
        	this.DataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
        	this.DataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
        	this.colThreadID = new System.Windows.Forms.DataGridTextBoxColumn();
        	this.DataGridTextBoxColumn5 = new System.Windows.Forms.DataGridTextBoxColumn();
        	this.DataGridTextBoxColumn4 = new System.Windows.Forms.DataGridTextBoxColumn();
        	this.ctxTraceOff = new System.Windows.Forms.MenuItem();
        	this.MenuItem5 = new System.Windows.Forms.MenuItem();
        	this.ctxTraceVerbose = new System.Windows.Forms.MenuItem();
        	this.mnuHelpAbout = new System.Windows.Forms.MenuItem();
        	this.mnuClearAll = new System.Windows.Forms.MenuItem();
        	this.mnuEdit = new System.Windows.Forms.MenuItem();
        	this.mnuCopy = new System.Windows.Forms.MenuItem();
        	this.MenuItem1 = new System.Windows.Forms.MenuItem();
        	this.MenuItem2 = new System.Windows.Forms.MenuItem();
        	this.mnuHelp = new System.Windows.Forms.MenuItem();
        	this.ctxTraceInfo = new System.Windows.Forms.MenuItem();
        	this.ctxTraceWarning = new System.Windows.Forms.MenuItem();
        	this.ctxTraceError = new System.Windows.Forms.MenuItem();
        	this.mnuFileExit = new System.Windows.Forms.MenuItem();
        	this.mnuFile = new System.Windows.Forms.MenuItem();
        	this.mnuFileOpen = new System.Windows.Forms.MenuItem();
        	this.mnuFileSave = new System.Windows.Forms.MenuItem();
        	this.MenuItem7 = new System.Windows.Forms.MenuItem();
        	this.ContentPanel.SuspendLayout();
        	this.Panel7.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.dgTraceMessages)).BeginInit();
        	this.pnlBottom.SuspendLayout();
        	this.Panel6.SuspendLayout();
        	this.toolStrip1.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// TraceImageList
        	// 
        	this.TraceImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TraceImageList.ImageStream")));
        	this.TraceImageList.TransparentColor = System.Drawing.Color.Magenta;
        	this.TraceImageList.Images.SetKeyName(0, "");
        	this.TraceImageList.Images.SetKeyName(1, "Play");
        	this.TraceImageList.Images.SetKeyName(2, "Stop");
        	// 
        	// mnuStartFull
        	// 
        	this.mnuStartFull.Index = -1;
        	this.mnuStartFull.Text = "Start With Full Class Set";
        	// 
        	// mnuStartLimited
        	// 
        	this.mnuStartLimited.DefaultItem = true;
        	this.mnuStartLimited.Index = -1;
        	this.mnuStartLimited.Text = "Start With Limited Class Set";
        	// 
        	// ContentPanel
        	// 
        	this.ContentPanel.BackColor = System.Drawing.Color.Transparent;
        	this.ContentPanel.Controls.Add(this.Panel7);
        	this.ContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.ContentPanel.Location = new System.Drawing.Point(0, 0);
        	this.ContentPanel.Name = "ContentPanel";
        	this.ContentPanel.Size = new System.Drawing.Size(968, 624);
        	this.ContentPanel.TabIndex = 16;
        	// 
        	// Panel7
        	// 
        	this.Panel7.BackColor = System.Drawing.Color.Transparent;
        	this.Panel7.Controls.Add(this.dgTraceMessages);
        	this.Panel7.Controls.Add(this.Splitter1);
        	this.Panel7.Controls.Add(this.pnlBottom);
        	this.Panel7.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.Panel7.Location = new System.Drawing.Point(0, 0);
        	this.Panel7.Name = "Panel7";
        	this.Panel7.Size = new System.Drawing.Size(968, 624);
        	this.Panel7.TabIndex = 11;
        	// 
        	// dgTraceMessages
        	// 
        	this.dgTraceMessages.AllowNavigation = false;
        	this.dgTraceMessages.AlternatingBackColor = System.Drawing.Color.Lavender;
        	this.dgTraceMessages.BackgroundColor = System.Drawing.SystemColors.ControlDark;
        	this.dgTraceMessages.BorderStyle = System.Windows.Forms.BorderStyle.None;
        	this.dgTraceMessages.CaptionVisible = false;
        	this.dgTraceMessages.DataMember = "";
        	this.dgTraceMessages.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.dgTraceMessages.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        	this.dgTraceMessages.GridLineColor = System.Drawing.SystemColors.ControlDark;
        	this.dgTraceMessages.HeaderForeColor = System.Drawing.SystemColors.ControlText;
        	this.dgTraceMessages.Location = new System.Drawing.Point(0, 0);
        	this.dgTraceMessages.Name = "dgTraceMessages";
        	this.dgTraceMessages.ReadOnly = true;
        	this.dgTraceMessages.RowHeadersVisible = false;
        	this.dgTraceMessages.Size = new System.Drawing.Size(968, 395);
        	this.dgTraceMessages.TabIndex = 5;
        	// 
        	// Splitter1
        	// 
        	this.Splitter1.BackColor = System.Drawing.SystemColors.Control;
        	this.Splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
        	this.Splitter1.Location = new System.Drawing.Point(0, 395);
        	this.Splitter1.Name = "Splitter1";
        	this.Splitter1.Size = new System.Drawing.Size(968, 5);
        	this.Splitter1.TabIndex = 10;
        	this.Splitter1.TabStop = false;
        	// 
        	// pnlBottom
        	// 
        	this.pnlBottom.BackColor = System.Drawing.Color.Transparent;
        	this.pnlBottom.Controls.Add(this.Panel6);
        	this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        	this.pnlBottom.Location = new System.Drawing.Point(0, 400);
        	this.pnlBottom.Name = "pnlBottom";
        	this.pnlBottom.Size = new System.Drawing.Size(968, 224);
        	this.pnlBottom.TabIndex = 11;
        	// 
        	// Panel6
        	// 
        	this.Panel6.BackColor = System.Drawing.Color.Transparent;
        	this.Panel6.Controls.Add(this.txtDetail);
        	this.Panel6.Controls.Add(this.toolStrip1);
        	this.Panel6.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.Panel6.Location = new System.Drawing.Point(0, 0);
        	this.Panel6.Name = "Panel6";
        	this.Panel6.Size = new System.Drawing.Size(968, 224);
        	this.Panel6.TabIndex = 0;
        	// 
        	// txtDetail
        	// 
        	this.txtDetail.BorderStyle = System.Windows.Forms.BorderStyle.None;
        	this.txtDetail.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.txtDetail.Font = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        	this.txtDetail.Location = new System.Drawing.Point(0, 0);
        	this.txtDetail.Margin = new System.Windows.Forms.Padding(0);
        	this.txtDetail.Multiline = true;
        	this.txtDetail.Name = "txtDetail";
        	this.txtDetail.ReadOnly = true;
        	this.txtDetail.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        	this.txtDetail.Size = new System.Drawing.Size(968, 224);
        	this.txtDetail.TabIndex = 2;
        	// 
        	// toolStrip1
        	// 
        	this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this._openButton,
									this._saveButton,
									this.toolStripSeparator1,
									this._startButton,
									this._stopButton,
									this._clearButton});
        	this.toolStrip1.Location = new System.Drawing.Point(0, 0);
        	this.toolStrip1.Name = "toolStrip1";
        	this.toolStrip1.Size = new System.Drawing.Size(968, 25);
        	this.toolStrip1.TabIndex = 3;
        	this.toolStrip1.Text = "toolStrip1";
        	this.toolStrip1.Visible = false;
        	this.toolStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
        	// 
        	// _openButton
        	// 
        	this._openButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        	this._openButton.Image = ((System.Drawing.Image)(resources.GetObject("_openButton.Image")));
        	this._openButton.ImageTransparentColor = System.Drawing.Color.Magenta;
        	this._openButton.Name = "_openButton";
        	this._openButton.Size = new System.Drawing.Size(23, 22);
        	this._openButton.Text = "&Open";
        	this._openButton.Click += new System.EventHandler(this._openButton_Click);
        	// 
        	// _saveButton
        	// 
        	this._saveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        	this._saveButton.Image = ((System.Drawing.Image)(resources.GetObject("_saveButton.Image")));
        	this._saveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
        	this._saveButton.Name = "_saveButton";
        	this._saveButton.Size = new System.Drawing.Size(23, 22);
        	this._saveButton.Text = "&Save";
        	this._saveButton.Click += new System.EventHandler(this._saveButton_Click);
        	// 
        	// toolStripSeparator1
        	// 
        	this.toolStripSeparator1.Name = "toolStripSeparator1";
        	this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
        	// 
        	// _startButton
        	// 
        	this._startButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.withMoreOutputToolStripMenuItem,
									this.withLessOutputToolStripMenuItem});
        	this._startButton.Image = ((System.Drawing.Image)(resources.GetObject("_startButton.Image")));
        	this._startButton.ImageTransparentColor = System.Drawing.Color.Magenta;
        	this._startButton.Name = "_startButton";
        	this._startButton.Size = new System.Drawing.Size(72, 22);
        	this._startButton.Text = "&Start...";
        	// 
        	// withMoreOutputToolStripMenuItem
        	// 
        	this.withMoreOutputToolStripMenuItem.Name = "withMoreOutputToolStripMenuItem";
        	this.withMoreOutputToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
        	this.withMoreOutputToolStripMenuItem.Text = "With &More Output";
        	this.withMoreOutputToolStripMenuItem.ToolTipText = "Starts a new trace session with the full set of traceable classes.";
        	this.withMoreOutputToolStripMenuItem.Click += new System.EventHandler(this.withMoreOutputToolStripMenuItem_Click);
        	// 
        	// withLessOutputToolStripMenuItem
        	// 
        	this.withLessOutputToolStripMenuItem.Name = "withLessOutputToolStripMenuItem";
        	this.withLessOutputToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
        	this.withLessOutputToolStripMenuItem.Text = "With &Less Output";
        	this.withLessOutputToolStripMenuItem.ToolTipText = "Starts a new trace session with the administrative set of traceable classes.";
        	this.withLessOutputToolStripMenuItem.Click += new System.EventHandler(this.withLessOutputToolStripMenuItem_Click);
        	// 
        	// _stopButton
        	// 
        	this._stopButton.Image = ((System.Drawing.Image)(resources.GetObject("_stopButton.Image")));
        	this._stopButton.ImageTransparentColor = System.Drawing.Color.Magenta;
        	this._stopButton.Name = "_stopButton";
        	this._stopButton.Size = new System.Drawing.Size(49, 22);
        	this._stopButton.Text = "Sto&p";
        	this._stopButton.Click += new System.EventHandler(this._stopButton_Click);
        	// 
        	// _clearButton
        	// 
        	this._clearButton.Image = ((System.Drawing.Image)(resources.GetObject("_clearButton.Image")));
        	this._clearButton.ImageTransparentColor = System.Drawing.Color.Magenta;
        	this._clearButton.Name = "_clearButton";
        	this._clearButton.Size = new System.Drawing.Size(52, 22);
        	this._clearButton.Text = "&Clear";
        	this._clearButton.Click += new System.EventHandler(this._clearButton_Click);
        	// 
        	// colThreadName
        	// 
        	this.colThreadName.Format = "";
        	this.colThreadName.FormatInfo = null;
        	this.colThreadName.HeaderText = "Thread Name";
        	this.colThreadName.MappingName = "ThreadName";
        	this.colThreadName.ReadOnly = true;
        	this.colThreadName.Width = 75;
        	// 
        	// DataGridTextBoxColumn3
        	// 
        	this.DataGridTextBoxColumn3.Format = "";
        	this.DataGridTextBoxColumn3.FormatInfo = null;
        	this.DataGridTextBoxColumn3.HeaderText = "Category";
        	this.DataGridTextBoxColumn3.MappingName = "Category";
        	this.DataGridTextBoxColumn3.ReadOnly = true;
        	this.DataGridTextBoxColumn3.Width = 75;
        	// 
        	// DataGridTextBoxColumn2
        	// 
        	this.DataGridTextBoxColumn2.Format = "";
        	this.DataGridTextBoxColumn2.FormatInfo = null;
        	this.DataGridTextBoxColumn2.HeaderText = "Level";
        	this.DataGridTextBoxColumn2.MappingName = "Level";
        	this.DataGridTextBoxColumn2.ReadOnly = true;
        	this.DataGridTextBoxColumn2.Width = 75;
        	// 
        	// DataGridTextBoxColumn1
        	// 
        	this.DataGridTextBoxColumn1.Format = "";
        	this.DataGridTextBoxColumn1.FormatInfo = null;
        	this.DataGridTextBoxColumn1.HeaderText = "TimeStamp";
        	this.DataGridTextBoxColumn1.MappingName = "TimeStamp";
        	this.DataGridTextBoxColumn1.ReadOnly = true;
        	this.DataGridTextBoxColumn1.Width = 125;
        	// 
        	// colThreadID
        	// 
        	this.colThreadID.Format = "";
        	this.colThreadID.FormatInfo = null;
        	this.colThreadID.HeaderText = "Thread Id";
        	this.colThreadID.MappingName = "ThreadID";
        	this.colThreadID.ReadOnly = true;
        	this.colThreadID.Width = 75;
        	// 
        	// DataGridTextBoxColumn5
        	// 
        	this.DataGridTextBoxColumn5.Format = "";
        	this.DataGridTextBoxColumn5.FormatInfo = null;
        	this.DataGridTextBoxColumn5.HeaderText = "Class Name";
        	this.DataGridTextBoxColumn5.MappingName = "Class Name";
        	this.DataGridTextBoxColumn5.ReadOnly = true;
        	this.DataGridTextBoxColumn5.Width = 75;
        	// 
        	// DataGridTextBoxColumn4
        	// 
        	this.DataGridTextBoxColumn4.Format = "";
        	this.DataGridTextBoxColumn4.FormatInfo = null;
        	this.DataGridTextBoxColumn4.HeaderText = "Message";
        	this.DataGridTextBoxColumn4.MappingName = "Message";
        	this.DataGridTextBoxColumn4.ReadOnly = true;
        	this.DataGridTextBoxColumn4.Width = 275;
        	// 
        	// ctxTraceOff
        	// 
        	this.ctxTraceOff.Index = -1;
        	this.ctxTraceOff.Text = "Off";
        	// 
        	// MenuItem5
        	// 
        	this.MenuItem5.Index = -1;
        	this.MenuItem5.Text = "-";
        	// 
        	// ctxTraceVerbose
        	// 
        	this.ctxTraceVerbose.Index = -1;
        	this.ctxTraceVerbose.Text = "Verbose";
        	// 
        	// mnuHelpAbout
        	// 
        	this.mnuHelpAbout.Index = 0;
        	this.mnuHelpAbout.Text = "About";
        	// 
        	// mnuClearAll
        	// 
        	this.mnuClearAll.Index = 0;
        	this.mnuClearAll.Text = "Clear All Trace";
        	// 
        	// mnuEdit
        	// 
        	this.mnuEdit.Index = -1;
        	this.mnuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
									this.mnuClearAll,
									this.mnuCopy,
									this.MenuItem1,
									this.MenuItem2});
        	this.mnuEdit.Text = "&Edit";
        	// 
        	// mnuCopy
        	// 
        	this.mnuCopy.Index = 1;
        	this.mnuCopy.Text = "&Copy";
        	// 
        	// MenuItem1
        	// 
        	this.MenuItem1.Index = 2;
        	this.MenuItem1.Text = "Dequeued Items";
        	// 
        	// MenuItem2
        	// 
        	this.MenuItem2.Index = 3;
        	this.MenuItem2.Text = "Send Trace Message";
        	// 
        	// mnuHelp
        	// 
        	this.mnuHelp.Index = -1;
        	this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
									this.mnuHelpAbout});
        	this.mnuHelp.Text = "&Help";
        	// 
        	// ctxTraceInfo
        	// 
        	this.ctxTraceInfo.Index = -1;
        	this.ctxTraceInfo.Text = "Info";
        	// 
        	// ctxTraceWarning
        	// 
        	this.ctxTraceWarning.Index = -1;
        	this.ctxTraceWarning.Text = "Warning";
        	// 
        	// ctxTraceError
        	// 
        	this.ctxTraceError.Index = -1;
        	this.ctxTraceError.Text = "Error";
        	// 
        	// mnuFileExit
        	// 
        	this.mnuFileExit.Index = 3;
        	this.mnuFileExit.Text = "E&xit";
        	// 
        	// mnuFile
        	// 
        	this.mnuFile.Index = -1;
        	this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
									this.mnuFileOpen,
									this.mnuFileSave,
									this.MenuItem7,
									this.mnuFileExit});
        	this.mnuFile.Text = "&File";
        	// 
        	// mnuFileOpen
        	// 
        	this.mnuFileOpen.Index = 0;
        	this.mnuFileOpen.Text = "&Open Trace File";
        	// 
        	// mnuFileSave
        	// 
        	this.mnuFileSave.Index = 1;
        	this.mnuFileSave.Text = "&Save Trace To File";
        	// 
        	// MenuItem7
        	// 
        	this.MenuItem7.Index = 2;
        	this.MenuItem7.Text = "- ";
        	// 
        	// AdminTraceViewer
        	// 
        	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.ContextualToolStrip = this.toolStrip1;
        	this.Controls.Add(this.ContentPanel);
        	this.Name = "AdminTraceViewer";
        	this.Size = new System.Drawing.Size(968, 624);
        	this.ContentPanel.ResumeLayout(false);
        	this.Panel7.ResumeLayout(false);
        	((System.ComponentModel.ISupportInitialize)(this.dgTraceMessages)).EndInit();
        	this.pnlBottom.ResumeLayout(false);
        	this.Panel6.ResumeLayout(false);
        	this.Panel6.PerformLayout();
        	this.toolStrip1.ResumeLayout(false);
        	this.toolStrip1.PerformLayout();
        	this.ResumeLayout(false);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminTraceViewer"/> class.
        /// </summary>
        public AdminTraceViewer()
            : this(null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminTraceViewer"/> class.
        /// </summary>
        /// <param name="traceNode">The trace node.</param>
        public AdminTraceViewer(TraceTreeNode traceNode)
            : base(traceNode)
        {
            // InitializeComponent must run before OnContextChanged, which dereferences the toolbar
            // buttons it creates.
            InitializeComponent();

            MainImage = Raldatro.DrareTro.Administration.Client.Properties.Resources.Trace___64x64;

            // This first refresh runs before any data is fetched, so _traceSession is null: Open
            // and Start are enabled and Stop is disabled.
            OnContextChanged();
        }

        #endregion

        /// <summary>
        /// Called when [context changed].
        /// </summary>
        protected override void OnContextChanged()
        {
            // With no session yet (parameterless constructor or before data is fetched), the view
            // is treated as not tracing.
            bool tracing = false;

            // Example: with a session whose Started is true, tracing is true, so Open and Start
            // turn off and Stop turns on.
            if (_traceSession != null) tracing = _traceSession.Started;

            // Open and Start are disabled while a session is running, so the only way out of a
            // running session is Stop.
            _openButton.Enabled = _startButton.Enabled = !tracing;
            _stopButton.Enabled = tracing;
            // Clear and Save are available whether or not a session is running.
            _clearButton.Enabled = _saveButton.Enabled = true;

            // The tracing flag is passed on so the host can react to the running state as well as
            // the local buttons.
            base.OnContextChanged(new ContextChangedEventArgs(tracing, false));
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnGetData(EventArgs e)
        {
            base.OnGetData(e);

            // The casts assume the context node is a TraceTreeNode; with any other node type, or
            // none, "as" yields null and these lines throw.
            _traceSession = (ContextNode as TraceTreeNode).TraceSession;
            // Until this runs, both fields stay null, so OnDataBind leaves the detail box unbound
            // and OnContextChanged shows the not-tracing state.
            _traceData = (ContextNode as TraceTreeNode).TraceData;
        }

        /// <summary>
        /// Perfoms databinding operations.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            // Old bindings are cleared first so rebinding after new data arrives does not add a
            // second binding for Text.
            txtDetail.DataBindings.Clear();

            // With no data, the box stays unbound, and clearing the bindings does not reset its
            // text.
            if (_traceData != null)
            {
                // The detail box follows the current row of TraceItems and shows that item's
                // Message.
                txtDetail.DataBindings.Add("Text", _traceData.TraceItems, "Message");
            }

            // The refresh follows binding so the buttons reflect the session that OnGetData just
            // cached.
            OnContextChanged();
        }

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The buttons are refreshed again on load from whatever session is cached by then.
            OnContextChanged();
        }

        /// <summary>
        /// Displays the properties dialog.
        /// </summary>
        public override void ShowPropertiesDialog()
        {
            try
            {
                // The dialog is opened for the current session, which is still null if no data has
                // been fetched; any failure is reported to the operator rather than thrown.
                using (PropertyDialog dialog = PropertyDialog.GetTraceLevelProperties(_traceSession))
                {
                    // The dialog is modal and owned by this control, so Start does not continue
                    // until it closes.
                    dialog.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to set trace properties.", ex);
            }
        }

        /// <summary>
        /// This direct cast throws InvalidCastException if the context node is another type; unlike
        /// Start, there is no try block here.
        /// </summary>
        private void Stop()
        {
            ((TraceTreeNode)ContextNode).Stop();

            // The state is re-read from the cached session's Started flag, not from the node.
            OnContextChanged();
        }

        /// <summary>
        /// Clear changes nothing that OnContextChanged reads, but the refresh keeps every action
        /// ending in the same state recompute.
        /// </summary>
        private void Clear()
        {
            ((TraceTreeNode)ContextNode).Clear();

            OnContextChanged();
        }

        /// <summary>
        /// This maps to the full class set, the same as the More Output toolbar item.
        /// </summary>
        private void mnuStartFull_Click(object sender, EventArgs e)
        {
            Start(false);
        }

        /// <summary>
        /// This maps to the limited class set, the same as the Less Output toolbar item.
        /// </summary>
        private void mnuStartLimited_Click(object sender, EventArgs e)
        {
            Start(true);
        }

        /// <summary>
        /// limited is true for the "less output" menu entry and false for the full class set.
        /// </summary>
        private void Start(bool limited)
        {
            try
            {
                ((TraceTreeNode)ContextNode).Start(limited);

                // Buttons are refreshed before the properties dialog opens, so the running state
                // is shown while the operator sets levels.
                OnContextChanged();

                // ShowPropertiesDialog reports its own failures, so only a failed Start reaches
                // this catch.
                ShowPropertiesDialog();
            }
            catch (Exception ex)
            {
                // Any failure of the node's Start lands here, and the buttons keep the state they
                // had before the attempt.
                MessageHandler.ShowError("Error occurred attempting to start trace.", ex);
            }
        }

        private void Open()
        {
            // Button state is refreshed only when Open reports true.
            if (((TraceTreeNode)ContextNode).Open())
            {
                // When Open returns false, the button state from before is left as it was.
                OnContextChanged();
            }
        }

        private void Save()
        {
            ((TraceTreeNode)ContextNode).Save();

            // The refresh re-reads Started, so saving during a running session keeps Stop enabled.
            OnContextChanged();
        }

        #region Event Handlers

        /// <summary>
        /// The toolbar handlers only forward to the private actions, which hold all the logic.
        /// </summary>
        private void _openButton_Click(object sender, EventArgs e)
        {
            Open();
        }

        private void _saveButton_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void _stopButton_Click(object sender, EventArgs e)
        {
            Stop();
        }

        private void _clearButton_Click(object sender, EventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// This is the full class set (limited is false), matching the tooltip's "full set of
        /// traceable classes".
        /// </summary>
        private void withMoreOutputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Start(false);
        }

        /// <summary>
        /// This is the limited set (limited is true), described in its tooltip as the
        /// administrative set of traceable classes.
        /// </summary>
        private void withLessOutputToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Start(true);
        }

        /// <summary>
        /// Item clicks are handled by each item's own Click handler, so this handler has nothing to
        /// do.
        /// </summary>
        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        #endregion

        /// <summary>
        /// This is null until OnGetData runs, and OnContextChanged reads null as not tracing;
        /// ShowPropertiesDialog passes it on as it is.
        /// </summary>
        AdminTrace.TraceSession _traceSession = null;
        /// <summary>
        /// Its TraceItems list is the binding source for the detail box.
        /// </summary>
        TraceItem _traceData = null;
        /// <summary>
        /// It is created hidden and handed to the base class as ContextualToolStrip, rather than
        /// being placed on the control.
        /// </summary>
        private ToolStrip toolStrip1;
        private ToolStripButton _openButton;
        private ToolStripButton _saveButton;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// A drop-down with no Click handler of its own, so a session starts only through one of
        /// its two items.
        /// </summary>
        private ToolStripDropDownButton _startButton;
        private ToolStripMenuItem withMoreOutputToolStripMenuItem;
        private ToolStripMenuItem withLessOutputToolStripMenuItem;
        private ToolStripButton _stopButton;
        private ToolStripButton _clearButton;

    	#endregion
    }
}
