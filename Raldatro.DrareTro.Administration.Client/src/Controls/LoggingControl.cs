/*
 * Shows a paged archive of logged packets, with one row per packet in a list and one text block
 * per page on a raw XML tab. OnGetData builds a submit form from the tree node's emitter and asks
 * the node's LogManager for a PacketLogSearcher, which is kept in _packetSearcher. OnDataBind and
 * the four paging handlers then call BindSearchPage, which writes the raw text, the page label and
 * the button states, and always ends in Display. Display turns each row into a list item through
 * PacketListViewItemFactory, and each item reads DisplayFilter. The filter dialog and the
 * conversation search change the emitter or the filter and then request a new bind, and each
 * selection change re-evaluates the conversation button.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.IO;

using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Administration.PacketLogging;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Archive view that fetches one page of logged packets at a time from a PacketLogSearcher and
    /// shows it two ways: as rows in lvLoggedPackets and as text in txtRawXML. The context strip
    /// offers the search filter and the conversation search.
    /// </summary>
    public class LoggingControl : AdministrationDisplayControl, IContextNode
	{
        #region Private members
        /// <summary>
        /// Owns the ImageList and the ToolTip created in InitializeComponent. Dispose releases it,
        /// and the child controls go through the base Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Row icons are chosen by position in this list through ImageIndex, so the order of the
        /// three images in the resource matters to the row classes.
        /// </summary>
        internal System.Windows.Forms.ImageList PacketIconImages;
        /// <summary>
        /// Only one tooltip text is kept, and it is attached to the whole list control rather than
        /// to single rows. The mouse move handler replaces it as the pointer moves between rows.
        /// </summary>
        internal System.Windows.Forms.ToolTip ToolTip1;
        internal System.Windows.Forms.MenuItem menuItem3;
        internal System.Windows.Forms.MenuItem menuItem4;
        internal System.Windows.Forms.MenuItem menuItem6;
        internal System.Windows.Forms.MenuItem menuItem7;
        internal System.Windows.Forms.MenuItem menuItem9;
        internal System.Windows.Forms.MenuItem menuItem10;
        internal System.Windows.Forms.MenuItem menuItem12;
        internal System.Windows.Forms.MenuItem menuItem13;
        internal System.Windows.Forms.MenuItem menuItem14;
        internal System.Windows.Forms.Button cmdEnd;
        internal System.Windows.Forms.Button cmdPreviousPage;
        internal System.Windows.Forms.MenuItem menuItem15;
        internal System.Windows.Forms.MenuItem menuItem16;
        /// <summary>
        /// Shows "Page n of m", written by BindSearchPage.
        /// </summary>
        internal System.Windows.Forms.Label lblActivePage;
        internal System.Windows.Forms.Button cmdStart;
        /// <summary>
        /// Holds every row of the current page whatever the display filter says, because
        /// BindSearchPage writes it straight from the data table without going through the row
        /// factory.
        /// </summary>
        internal System.Windows.Forms.TextBox txtRawXML;
        internal System.Windows.Forms.TabPage tpRawXML;
        internal System.Windows.Forms.Button cmdNextPage;
        internal System.Windows.Forms.Panel Panel3;
        internal System.Windows.Forms.MenuItem menuItem17;
        internal System.Windows.Forms.MenuItem menuItem18;
        internal System.Windows.Forms.MenuItem menuItem19;
        internal System.Windows.Forms.TabControl TabControl1;
        internal System.Windows.Forms.TabPage tpUserMessages;
        /// <summary>
        /// Its rows are rebuilt from scratch by Display on every bind. Column clicks are handed to
        /// _sorter, which the constructor wires up.
        /// </summary>
        internal System.Windows.Forms.ListView lvLoggedPackets;
        internal System.Windows.Forms.ColumnHeader colSent;
        internal System.Windows.Forms.ColumnHeader colTo;
        internal System.Windows.Forms.ColumnHeader colFrom;
        internal System.Windows.Forms.ColumnHeader colType;
        internal System.Windows.Forms.ColumnHeader colThread;
        internal System.Windows.Forms.ColumnHeader colContent;
        internal System.Windows.Forms.MenuItem menuItem20;
        internal System.Windows.Forms.MenuItem menuItem21;
        internal System.Windows.Forms.MenuItem menuItem22;
        /// <summary>
        /// Starts hidden. InitializeComponent hands it to the base class as ContextualToolStrip,
        /// and the base class decides where it is shown.
        /// </summary>
        private System.Windows.Forms.ToolStrip _loggingContextStrip;
        private System.Windows.Forms.ToolStripButton filterToolStripButton;
        private System.Windows.Forms.ToolStripButton conversationToolStripButton;
        /// <summary>
        /// Null until OnGetData gets a result. BindSearchPage and Display both read its Page, and
        /// the paging handlers move it, so every view of the archive comes from this one object.
        /// </summary>
        private PacketLogSearcher _packetSearcher;
        private ListViewColumnSorter _sorter;
        /// <summary>
        /// The row whose XML tooltip was built last. The mouse move handler compares against it so
        /// that it does not rebuild the tooltip on every pixel of movement.
        /// </summary>
        private StoredPacketListViewItem _lastItem;
        /// <summary>
        /// Created once in the constructor and edited in place by the filter dialog. Every row
        /// constructor and the tooltip handler read it.
        /// </summary>
        private LoggingDisplayFilter _filter;
        #endregion

        #region Dispose
        /// <summary>
        /// Only the components container is released here. The base call disposes the controls that
        /// were added to Controls.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

        #region Component Designer generated code
        /// <summary>
        /// Wires the four paging buttons, the list's SelectedIndexChanged and MouseMove events, and
        /// the two strip buttons to the handlers further down. All paging buttons start disabled
        /// until BindSearchPage enables them for a real page.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoggingControl));
            this.PacketIconImages = new System.Windows.Forms.ImageList(this.components);
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.cmdEnd = new System.Windows.Forms.Button();
            this.cmdPreviousPage = new System.Windows.Forms.Button();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.lblActivePage = new System.Windows.Forms.Label();
            this.cmdStart = new System.Windows.Forms.Button();
            this.txtRawXML = new System.Windows.Forms.TextBox();
            this.tpRawXML = new System.Windows.Forms.TabPage();
            this.cmdNextPage = new System.Windows.Forms.Button();
            this.Panel3 = new System.Windows.Forms.Panel();
            this._loggingContextStrip = new System.Windows.Forms.ToolStrip();
            this.filterToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.conversationToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItem19 = new System.Windows.Forms.MenuItem();
            this.TabControl1 = new System.Windows.Forms.TabControl();
            this.tpUserMessages = new System.Windows.Forms.TabPage();
            this.lvLoggedPackets = new System.Windows.Forms.ListView();
            this.colSent = new System.Windows.Forms.ColumnHeader();
            this.colTo = new System.Windows.Forms.ColumnHeader();
            this.colFrom = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colThread = new System.Windows.Forms.ColumnHeader();
            this.colContent = new System.Windows.Forms.ColumnHeader();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.menuItem21 = new System.Windows.Forms.MenuItem();
            this.menuItem22 = new System.Windows.Forms.MenuItem();
            this.tpRawXML.SuspendLayout();
            this.Panel3.SuspendLayout();
            this._loggingContextStrip.SuspendLayout();
            this.TabControl1.SuspendLayout();
            this.tpUserMessages.SuspendLayout();
            this.SuspendLayout();
            // 
            // PacketIconImages
            // 
            this.PacketIconImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("PacketIconImages.ImageStream")));
            this.PacketIconImages.TransparentColor = System.Drawing.Color.Transparent;
            this.PacketIconImages.Images.SetKeyName(0, "");
            this.PacketIconImages.Images.SetKeyName(1, "");
            this.PacketIconImages.Images.SetKeyName(2, "");
            // 
            // menuItem3
            // 
            this.menuItem3.Checked = true;
            this.menuItem3.Index = 0;
            this.menuItem3.Text = "Show Resource";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = -1;
            this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem3,
            this.menuItem6});
            this.menuItem4.Text = "\'From\' JID Display";
            // 
            // menuItem6
            // 
            this.menuItem6.Checked = true;
            this.menuItem6.Index = 1;
            this.menuItem6.Text = "Show Host";
            // 
            // menuItem7
            // 
            this.menuItem7.Checked = true;
            this.menuItem7.Index = 1;
            this.menuItem7.Text = "Show Host";
            // 
            // menuItem9
            // 
            this.menuItem9.Checked = true;
            this.menuItem9.Index = 0;
            this.menuItem9.RadioCheck = true;
            this.menuItem9.Text = "Sortable Date";
            // 
            // menuItem10
            // 
            this.menuItem10.Index = -1;
            this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem9,
            this.menuItem12,
            this.menuItem13,
            this.menuItem14});
            this.menuItem10.Text = "Date Format";
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 1;
            this.menuItem12.RadioCheck = true;
            this.menuItem12.Text = "System Default";
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 2;
            this.menuItem13.RadioCheck = true;
            this.menuItem13.Text = "System Defined Short Date";
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 3;
            this.menuItem14.RadioCheck = true;
            this.menuItem14.Text = "System Defined Long Date";
            // 
            // cmdEnd
            // 
            this.cmdEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdEnd.Enabled = false;
            this.cmdEnd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdEnd.Location = new System.Drawing.Point(604, 5);
            this.cmdEnd.Name = "cmdEnd";
            this.cmdEnd.Size = new System.Drawing.Size(40, 23);
            this.cmdEnd.TabIndex = 4;
            this.cmdEnd.Text = ">|";
            this.cmdEnd.Click += new System.EventHandler(this.cmdEnd_Click);
            // 
            // cmdPreviousPage
            // 
            this.cmdPreviousPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdPreviousPage.Enabled = false;
            this.cmdPreviousPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdPreviousPage.Location = new System.Drawing.Point(118, 5);
            this.cmdPreviousPage.Name = "cmdPreviousPage";
            this.cmdPreviousPage.Size = new System.Drawing.Size(40, 23);
            this.cmdPreviousPage.TabIndex = 1;
            this.cmdPreviousPage.Text = "<<";
            this.cmdPreviousPage.Click += new System.EventHandler(this.cmdPreviousPage_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Index = -1;
            this.menuItem15.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem16,
            this.menuItem7});
            this.menuItem15.Text = "\'To\' JID Display";
            // 
            // menuItem16
            // 
            this.menuItem16.Checked = true;
            this.menuItem16.Index = 0;
            this.menuItem16.Text = "Show Resource";
            // 
            // lblActivePage
            // 
            this.lblActivePage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblActivePage.BackColor = System.Drawing.Color.Transparent;
            this.lblActivePage.Location = new System.Drawing.Point(158, 5);
            this.lblActivePage.Name = "lblActivePage";
            this.lblActivePage.Size = new System.Drawing.Size(382, 23);
            this.lblActivePage.TabIndex = 5;
            this.lblActivePage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cmdStart
            // 
            this.cmdStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdStart.Enabled = false;
            this.cmdStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdStart.Location = new System.Drawing.Point(54, 5);
            this.cmdStart.Name = "cmdStart";
            this.cmdStart.Size = new System.Drawing.Size(40, 23);
            this.cmdStart.TabIndex = 3;
            this.cmdStart.Text = "|<";
            this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
            // 
            // txtRawXML
            // 
            this.txtRawXML.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtRawXML.Location = new System.Drawing.Point(0, 0);
            this.txtRawXML.MaxLength = 0;
            this.txtRawXML.Multiline = true;
            this.txtRawXML.Name = "txtRawXML";
            this.txtRawXML.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRawXML.Size = new System.Drawing.Size(691, 387);
            this.txtRawXML.TabIndex = 0;
            // 
            // tpRawXML
            // 
            this.tpRawXML.Controls.Add(this.txtRawXML);
            this.tpRawXML.Location = new System.Drawing.Point(4, 22);
            this.tpRawXML.Name = "tpRawXML";
            this.tpRawXML.Size = new System.Drawing.Size(691, 387);
            this.tpRawXML.TabIndex = 1;
            this.tpRawXML.Text = "Raw XML";
            // 
            // cmdNextPage
            // 
            this.cmdNextPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdNextPage.Enabled = false;
            this.cmdNextPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cmdNextPage.Location = new System.Drawing.Point(540, 5);
            this.cmdNextPage.Name = "cmdNextPage";
            this.cmdNextPage.Size = new System.Drawing.Size(40, 23);
            this.cmdNextPage.TabIndex = 2;
            this.cmdNextPage.Text = ">>";
            this.cmdNextPage.Click += new System.EventHandler(this.cmdNextPage_Click);
            // 
            // Panel3
            // 
            this.Panel3.BackColor = System.Drawing.Color.Transparent;
            this.Panel3.Controls.Add(this._loggingContextStrip);
            this.Panel3.Controls.Add(this.lblActivePage);
            this.Panel3.Controls.Add(this.cmdStart);
            this.Panel3.Controls.Add(this.cmdEnd);
            this.Panel3.Controls.Add(this.cmdPreviousPage);
            this.Panel3.Controls.Add(this.cmdNextPage);
            this.Panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.Panel3.Location = new System.Drawing.Point(0, 413);
            this.Panel3.Name = "Panel3";
            this.Panel3.Size = new System.Drawing.Size(699, 31);
            this.Panel3.TabIndex = 7;
            // 
            // _loggingContextStrip
            // 
            this._loggingContextStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.filterToolStripButton,
            this.conversationToolStripButton});
            this._loggingContextStrip.Location = new System.Drawing.Point(0, 0);
            this._loggingContextStrip.Name = "_loggingContextStrip";
            this._loggingContextStrip.Size = new System.Drawing.Size(699, 25);
            this._loggingContextStrip.TabIndex = 6;
            this._loggingContextStrip.Text = "toolStrip1";
            this._loggingContextStrip.Visible = false;
            // 
            // filterToolStripButton
            // 
            this.filterToolStripButton.Image = global::Raldatro.DrareTro.Administration.Client.Properties.Resources.Filter2HS;
            this.filterToolStripButton.Name = "filterToolStripButton";
            this.filterToolStripButton.Size = new System.Drawing.Size(87, 22);
            this.filterToolStripButton.Text = "&Search Filter";
            this.filterToolStripButton.Click += new System.EventHandler(this.filterToolStripButton_Click);
            // 
            // conversationToolStripButton
            // 
            this.conversationToolStripButton.Image = global::Raldatro.DrareTro.Administration.Client.Properties.Resources.FindHS;
            this.conversationToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.conversationToolStripButton.Name = "conversationToolStripButton";
            this.conversationToolStripButton.Size = new System.Drawing.Size(120, 22);
            this.conversationToolStripButton.Text = "Show &Conversation";
            this.conversationToolStripButton.Click += new System.EventHandler(this.conversationToolStripButton_Click);
            // 
            // menuItem17
            // 
            this.menuItem17.Index = -1;
            this.menuItem17.Text = "Show XML In Tooltip";
            // 
            // menuItem18
            // 
            this.menuItem18.Index = -1;
            this.menuItem18.Text = "-";
            // 
            // menuItem19
            // 
            this.menuItem19.Checked = true;
            this.menuItem19.Index = 2;
            this.menuItem19.Text = "IQ";
            // 
            // TabControl1
            // 
            this.TabControl1.Controls.Add(this.tpUserMessages);
            this.TabControl1.Controls.Add(this.tpRawXML);
            this.TabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabControl1.Location = new System.Drawing.Point(0, 0);
            this.TabControl1.Name = "TabControl1";
            this.TabControl1.SelectedIndex = 0;
            this.TabControl1.Size = new System.Drawing.Size(699, 413);
            this.TabControl1.TabIndex = 6;
            // 
            // tpUserMessages
            // 
            this.tpUserMessages.Controls.Add(this.lvLoggedPackets);
            this.tpUserMessages.Location = new System.Drawing.Point(4, 22);
            this.tpUserMessages.Name = "tpUserMessages";
            this.tpUserMessages.Size = new System.Drawing.Size(691, 387);
            this.tpUserMessages.TabIndex = 0;
            this.tpUserMessages.Text = "Message Archive";
            // 
            // lvLoggedPackets
            // 
            this.lvLoggedPackets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSent,
            this.colTo,
            this.colFrom,
            this.colType,
            this.colThread,
            this.colContent});
            this.lvLoggedPackets.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvLoggedPackets.FullRowSelect = true;
            this.lvLoggedPackets.GridLines = true;
            this.lvLoggedPackets.HideSelection = false;
            this.lvLoggedPackets.Location = new System.Drawing.Point(0, 0);
            this.lvLoggedPackets.MultiSelect = false;
            this.lvLoggedPackets.Name = "lvLoggedPackets";
            this.lvLoggedPackets.Size = new System.Drawing.Size(691, 387);
            this.lvLoggedPackets.SmallImageList = this.PacketIconImages;
            this.lvLoggedPackets.TabIndex = 0;
            this.lvLoggedPackets.UseCompatibleStateImageBehavior = false;
            this.lvLoggedPackets.View = System.Windows.Forms.View.Details;
            this.lvLoggedPackets.SelectedIndexChanged += new System.EventHandler(this.lvLoggedPackets_SelectedIndexChanged);
            this.lvLoggedPackets.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvLoggedPackets_MouseMove);
            // 
            // colSent
            // 
            this.colSent.Text = "Sent";
            this.colSent.Width = 97;
            // 
            // colTo
            // 
            this.colTo.Text = "To";
            this.colTo.Width = 138;
            // 
            // colFrom
            // 
            this.colFrom.Text = "From";
            this.colFrom.Width = 143;
            // 
            // colType
            // 
            this.colType.Text = "Type";
            this.colType.Width = 120;
            // 
            // colThread
            // 
            this.colThread.Text = "Conversation ID";
            // 
            // colContent
            // 
            this.colContent.Text = "Content";
            this.colContent.Width = 300;
            // 
            // menuItem20
            // 
            this.menuItem20.Index = -1;
            this.menuItem20.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem21,
            this.menuItem22,
            this.menuItem19});
            this.menuItem20.Text = "Visible Packet Types";
            // 
            // menuItem21
            // 
            this.menuItem21.Checked = true;
            this.menuItem21.Index = 0;
            this.menuItem21.Text = "Message";
            // 
            // menuItem22
            // 
            this.menuItem22.Checked = true;
            this.menuItem22.Index = 1;
            this.menuItem22.Text = "Presence";
            // 
            // LoggingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextualToolStrip = this._loggingContextStrip;
            this.Controls.Add(this.TabControl1);
            this.Controls.Add(this.Panel3);
            this.Name = "LoggingControl";
            this.Size = new System.Drawing.Size(699, 444);
            this.tpRawXML.ResumeLayout(false);
            this.tpRawXML.PerformLayout();
            this.Panel3.ResumeLayout(false);
            this.Panel3.PerformLayout();
            this._loggingContextStrip.ResumeLayout(false);
            this._loggingContextStrip.PerformLayout();
            this.TabControl1.ResumeLayout(false);
            this.tpUserMessages.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Packet List View Item Classes
        /// <summary>
        /// Turns one stored XML packet into a list row. Display skips a null result.
        /// </summary>
        private class PacketListViewItemFactory
        {
            /// <summary>
            /// Matches the loaded XML against the session's factories and hands the typed packet to
            /// the private overload, which applies the display filter. Every failure becomes an
            /// UnknownListViewItem instead of an exception, so one bad row does not stop Display
            /// from building the rest of the page.
            /// </summary>
            public static StoredPacketListViewItem CreateItem(LoggingControl hostForm, DateTime sent, Session session, string xml)
            {
                Packet p = null, originalMatch = null;
                XmlDocument xDoc = new XmlDocument();
                // No external DTDs or entities are resolved while the logged XML is loaded.
                xDoc.XmlResolver = null;
                try
                {
                    // Malformed XML throws here and ends up in the catch below, so it produces an
                    // unknown row.
                    xDoc.LoadXml(xml);
                    // The message factory is tried first, then presence, then IQ, and the first
                    // match wins. If none match, the exception below is caught like a load
                    // failure, so the row becomes an UnknownListViewItem.
                    if ((p = session.MessageFactory.MatchToXML(xDoc, ref originalMatch)) == null)
                    {
                        if ((p = session.PresenceFactory.MatchToXML(xDoc, ref originalMatch)) == null)
                        {
                            if ((p = session.IQFactory.MatchToXML(xDoc, ref originalMatch)) == null)
                            {
                                throw new ArgumentException("xml");
                            }
                        }
                    }
                    // Can still return null, because the overload returns null when the filter
                    // hides the matched type.
                    return CreateItem(hostForm, sent, p, xml);
                }
                catch (Exception)
                {
                    // Also catches an exception thrown while a typed row is being built in the
                    // overload, so such a packet is shown as unknown as well.
                    return CreateInvalidItem(hostForm, sent, xml);
                }
            }

            /// <summary>
            /// Returns null when the display filter hides this packet type, so Display leaves the
            /// packet out. Packets of other types are always shown as unknown.
            /// </summary>
            private static StoredPacketListViewItem CreateItem(LoggingControl hostForm, DateTime sent, Packet p, string xml)
            {
                // Checked in the order presence, message, IQ. For example, an available presence
                // while DisplayFilter.Presences is false skips the inner branch and returns null
                // at the end.
                if (p is PresencePacket)
                {
                    if (hostForm.DisplayFilter.Presences)
                    {
                        return new PresenceListViewItem(hostForm, xml, p, sent);
                    }
                }
                else if (p is AbstractMessagePacket)
                {
                    if (hostForm.DisplayFilter.Messages)
                    {
                        return new MessageListViewItem(hostForm, xml, p, sent);
                    }
                }
                else if (p is IQPacket)
                {
                    if (hostForm.DisplayFilter.IQs)
                    {
                        return new IQListViewItem(hostForm, xml, p, sent);
                    }
                }
                else
                {
                    return CreateInvalidItem(hostForm, sent, xml);
                }
                // Reached only for a recognised type that the filter has switched off.
                return null;
            }

            private static StoredPacketListViewItem CreateInvalidItem(LoggingControl hostForm, DateTime sent, string xml)
            {
                return new UnknownListViewItem(hostForm, xml, sent);
            }
        }

        /// <summary>
        /// Cells are added in column order: Sent, To, From, Type, then the subclass fills
        /// Conversation ID and Content. Each subclass constructor adds its cells only after the
        /// base constructor has added these.
        /// </summary>
        private abstract class StoredPacketListViewItem : ListViewItem
        {
            /// <summary>
            /// Null for unknown rows. The Category overrides read Packet, and UnknownListViewItem
            /// does not override it, so its Type column shows "N/A".
            /// </summary>
            private Packet _packet;
            private DateTime _sent;
            private string _xml;
            
            public Packet Packet
            {
                get { return _packet; }
            }

            public DateTime DateOriginallySent
            {
                get { return _sent; }
            }

            public string RawXML
            {
                get { return _xml; }
            }

            /// <summary>
            /// Called from both base constructors to fill the Type column. _packet has already been
            /// assigned there, so overrides that read Packet see the packet.
            /// </summary>
            public virtual string Category
            {
                get { return "N/A"; }
            }

            /// <summary>
            /// SetToSubItem must run before SetFromSubItem, because the To column comes before
            /// From.
            /// </summary>
            public StoredPacketListViewItem(LoggingControl hostForm, string xml, Packet p, DateTime sent)
            {
                this._packet = p;
                this._sent = sent;
                this._xml = xml;
                // Text is sub-item 0, the Sent column, so it has to be set before any other cell
                // is added.
                this.SetText(hostForm);
                this.SetToSubItem(hostForm);
                this.SetFromSubItem(hostForm);
                // Lands at index 3, the Type column, after Sent, To and From.
                this.SubItems.Add(this.Category);
            }

            /// <summary>
            /// Used when the XML could not be matched to a packet. To and From show "N/A" because
            /// there is no packet to read them from.
            /// </summary>
            public StoredPacketListViewItem(LoggingControl hostForm, string xml, DateTime sent)
            {
                this._packet = null;
                this._sent = sent;
                this._xml = xml;
                this.SetText(hostForm);
                // These two cells stand for the To and From columns, which keeps the unknown row
                // on the same column layout as typed rows.
                this.SubItems.Add("N/A");
                this.SubItems.Add("N/A");
                this.SubItems.Add(this.Category);
            }

            /// <summary>
            /// When the domain is turned off, only the user name is shown, whatever the resource
            /// setting.
            /// </summary>
            private void SetFromSubItem(LoggingControl hostForm)
            {
                // For a JID with a user, a domain and a resource, both flags true show all three
                // parts, domain alone shows the bare form without the resource, and any setting
                // with the domain turned off shows only the user name.
                if (hostForm.DisplayFilter.FromJIDDomain && hostForm.DisplayFilter.FromJIDResource)
                {
                    this.SubItems.Add(_packet.From.ToString());
                }
                else if (hostForm.DisplayFilter.FromJIDDomain && !hostForm.DisplayFilter.FromJIDResource)
                {
                    this.SubItems.Add(_packet.From.ToBareString());
                }
                else
                {
                    this.SubItems.Add(_packet.From.UserName);
                }
            }

            /// <summary>
            /// Follows the same three cases as SetFromSubItem, but reads the To flags and the
            /// packet's To address.
            /// </summary>
            private void SetToSubItem(LoggingControl hostForm)
            {
                if (hostForm.DisplayFilter.ToJIDDomain && hostForm.DisplayFilter.ToJIDResource)
                {
                    this.SubItems.Add(_packet.To.ToString());
                }
                else if (hostForm.DisplayFilter.ToJIDDomain && !hostForm.DisplayFilter.ToJIDResource)
                {
                    this.SubItems.Add(_packet.To.ToBareString());
                }
                else
                {
                    this.SubItems.Add(_packet.To.UserName);
                }
            }

            private void SetText(LoggingControl hostForm)
            {
                // DateFormat is passed to DateTime.ToString, so the filter's format string decides
                // what the Sent column shows.
                this.Text = _sent.ToString(hostForm.DisplayFilter.DateFormat);
            }
        }

        /// <summary>
        /// Shows the presence kind and status in the Content column and uses the presence icon.
        /// </summary>
        private class PresenceListViewItem : StoredPacketListViewItem
        {
            /// <summary>
            /// Reports the packet's TypeOfPacket value as text for the Type column.
            /// </summary>
            public override string Category
            {
                get { return Packet.TypeOfPacket.ToString(); }
            }

            public PresenceListViewItem(LoggingControl hostForm, string xml, Packet p, DateTime sent)
                : base(hostForm, xml, p, sent)
            {
                // These fill Conversation ID at index 4 and Content at index 5, so the SubItems[5]
                // assignment below has a cell to overwrite.
                this.SubItems.Add(String.Empty);
                this.SubItems.Add(String.Empty);

                string presenceState = String.Empty;
                // Any other presence packet type gets an empty state cell.
                if (p is AvailableRequest)
                {
                    AvailableRequest ar = p as AvailableRequest;
                    // DnD is shown as "DND", and any Show value not listed here becomes "NA".
                    switch (ar.Show)
                    {
                        case AvailableRequest.ShowValuesEnum.Available:
                            presenceState = "Available";
                            break;
                        case AvailableRequest.ShowValuesEnum.Away:
                            presenceState = "Away";
                            break;
                        case AvailableRequest.ShowValuesEnum.Chat:
                            presenceState = "Chat";
                            break;
                        case AvailableRequest.ShowValuesEnum.DnD:
                            presenceState = "DND";
                            break;
                        case AvailableRequest.ShowValuesEnum.XA:
                            presenceState = "XA";
                            break;
                        default:
                            presenceState = "NA";
                            break;
                    }
                    if (!String.IsNullOrEmpty(ar.Status))
                    {
                        // For example, Away with the status "lunch" gives "Away - lunch", while an
                        // empty or null status leaves just "Away".
                        presenceState += " - " + ar.Status;
                    }
                }
                else if (p is UnavailableRequest)
                {
                    UnavailableRequest ur = p as UnavailableRequest;
                    // An unavailable presence always shows "Unavailable", with the status appended
                    // the same way as for available presences.
                    presenceState = "Unavailable";
                    if (!String.IsNullOrEmpty(ur.Status))
                    {
                        presenceState += " - " + ur.Status;
                    }
                }
                // Index 5 is Content: 0 is Sent, 1 To, 2 From, 3 Type and 4 Conversation ID.
                this.SubItems[5].Text = presenceState;
                // Icons are picked by index in PacketIconImages: 0 for a message, 1 for presence,
                // 2 for IQ.
                this.ImageIndex = 1;
            }
        }

        /// <summary>
        /// Puts the message thread under Conversation ID and the body under Content, and uses the
        /// message icon.
        /// </summary>
        private class MessageListViewItem : StoredPacketListViewItem
        {
            public override string Category
            {
                get { return Packet.TypeOfPacket.ToString(); }
            }
            
            public MessageListViewItem(LoggingControl hostForm, string xml, Packet p, DateTime sent)
                : base(hostForm, xml, p, sent)
            {
                // A message packet that is not a MessagePacket gets no Conversation ID, no Content
                // and no icon.
                if (p is MessagePacket)
                {
                    MessagePacket mp = p as MessagePacket;
                    // The thread fills index 4 and the body fills index 5, because the base
                    // constructor has already added cells 0 to 3.
                    this.AddSubItem(mp.Thread);
                    this.AddSubItem(mp.Body);
                    this.ImageIndex = 0;
                }
            }

            /// <summary>
            /// A null thread or body becomes an empty cell.
            /// </summary>
            private void AddSubItem(string item)
            {
                if (item == null)
                {
                    this.SubItems.Add(String.Empty);
                }
                else
                {
                    this.SubItems.Add(item);
                }
            }
        }

        /// <summary>
        /// IQ rows leave Conversation ID and Content empty and use the IQ icon.
        /// </summary>
        private class IQListViewItem : StoredPacketListViewItem
        {
            public override string Category
            {
                get { return Packet.TypeOfPacket.ToString(); }
            }

            public IQListViewItem(LoggingControl hostForm, string xml, Packet p, DateTime sent)
                : base(hostForm, xml, p, sent)
            {
                this.SubItems.Add(String.Empty);
                this.SubItems.Add(String.Empty);
                this.ImageIndex = 2;
            }
        }

        /// <summary>
        /// No ImageIndex is set, so unknown rows show no icon. The Type column reads "N/A" from the
        /// base Category.
        /// </summary>
        private class UnknownListViewItem : StoredPacketListViewItem
        {
            public UnknownListViewItem(LoggingControl hostForm, string xml, DateTime sent)
                : base(hostForm, xml, sent)
            {
                this.SubItems.Add(String.Empty);
                this.SubItems.Add(String.Empty);
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Allows construction with no tree node.
        /// </summary>
        public LoggingControl() : this(null)
        {
        }

        /// <summary>
        /// The tree node passed here becomes ContextNode, which the rest of the class casts to
        /// LoggingTreeNode for its Session, Emitter and LogManager.
        /// </summary>
        public LoggingControl(LoggingTreeNode logTreeNode)
            : base(logTreeNode)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // The filter must exist before OnContextChanged runs and before any row is built,
            // because rows read DisplayFilter.
            this._filter = new LoggingDisplayFilter();
            // With the sorter set on the list, a column click goes to _sorter.OnClick, which
            // decides the order of the rows.
            this._sorter = new ListViewColumnSorter();
            this.lvLoggedPackets.ListViewItemSorter = this._sorter;
            this.lvLoggedPackets.ColumnClick += new ColumnClickEventHandler(_sorter.OnClick);

            // The 64-pixel messages image is given to the base class as this view's MainImage.
            this.MainImage = global::Raldatro.DrareTro.Administration.Client.Properties.Resources.Messages___64x64;

            // Sets the initial state: nothing is selected, so the conversation button starts
            // disabled.
            this.OnContextChanged();
		}
		#endregion

        #region Properties
        /// <summary>
        /// Returns the same instance for the control's whole lifetime. The filter dialog changes it
        /// in place, so its values change without this property being set.
        /// </summary>
        public LoggingDisplayFilter DisplayFilter
        {
            get
            {
                return this._filter;
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Runs the search with the emitter's current values and moves to the first page. No search
        /// is made when there is no emitter.
        /// </summary>
        protected override void OnGetData(EventArgs e)
        {
            // The base handler runs before the search is made.
            base.OnGetData(e);
            // Assumes ContextNode is a LoggingTreeNode. A null node throws here, because this
            // method has no catch around it.
            if (((LoggingTreeNode)this.ContextNode).Emitter != null)
            {
                // The submit form is built once before the loop, so every retry sends the same
                // criteria.
                DataForm form = ((LoggingTreeNode)this.ContextNode).Emitter.DataFormWithUpdatedValues();
                DataSubmit submitForm = form.CreateSubmitForm();

                // The loop repeats until the search succeeds or the user declines the longer
                // timeout. Each accepted retry doubles the session timeout.
                bool queryAgain = true;
                while (queryAgain)
                {
                    try
                    {
                        // Search and MoveFirst share one try, so a timeout in either one repeats
                        // both. Exceptions other than a timeout leave this method.
                        this._packetSearcher = ((LoggingTreeNode)this.ContextNode).LogManager.Search(submitForm);
                        this._packetSearcher.MoveFirst();
                        queryAgain = false;
                    }
                    catch (Raldatro.DrareTro.Base.TimeoutException)
                    {
                        // If the user declines, the loop ends and _packetSearcher keeps whatever
                        // it held before the search.
                        queryAgain = this.QueryIncreaseTimeout();
                    }
                }
            }
        }

        /// <summary>
        /// Calls BindSearchPage, which reads the page the searcher currently holds.
        /// </summary>
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind (e);
            BindSearchPage();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Asks whether to double the session timeout. Returns true only when the user says yes,
        /// which tells the caller to retry.
        /// </summary>
        private bool QueryIncreaseTimeout()
        {
            // The question has to be shown on the UI thread, so calls from other threads are
            // marshalled there. Invoke returns an object, which is unboxed to bool here.
            if (this.InvokeRequired) {
                return (bool) this.Invoke(new EmptyDelegate<bool>(delegate() { return this.QueryIncreaseTimeout(); }));
            }

            try
            {
                // With no tree node or session there is nothing to lengthen, so the caller stops
                // retrying.
                if (this.ContextNode == null || ((LoggingTreeNode)this.ContextNode).Session == null)
                {
                    return false;
                }
                
                // The session belongs to the tree node, so the doubled timeout carries over to
                // later searches made through that session.
                Session session = ((LoggingTreeNode)this.ContextNode).Session;
                // The prompt shows whole seconds. For example, 30000 ms is shown as "30 seconds",
                // and answering Yes sets the timeout to 60000 ms.
                if (System.Windows.Forms.MessageBox.Show(this, String.Format("The timeout of {0} seconds has expired while searching the message archives. Do you want to increase the timeout and try again?", System.Convert.ToInt32(session.DefaultTimeoutMS / 1000)), "Message Archive Search Timeout", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Each Yes doubles the value again. For example, 30000 ms becomes 60000 ms and
                    // then 120000 ms on the next timeout.
                    session.DefaultTimeoutMS = session.DefaultTimeoutMS * 2;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Errors from showing the box or changing the timeout are reported, and false
                // stops the caller from retrying.
                MessageHandler.ShowError("Unable to increase search timeout.", ex);
                return false;
            }
        }

        /// <summary>
        /// Fills the raw XML text, the page label and the paging buttons. Its finally always calls
        /// Display, so the list is cleared even when there is no page to show.
        /// </summary>
        private void BindSearchPage()
        {
            this.UseWaitCursor = true;
            try
            {
                // An early return still runs the finally, so Display clears the list, but the raw
                // text and page label keep what they showed before.
                if (this._packetSearcher == null || this._packetSearcher.Page == null || this._packetSearcher.Page.Tables.Count == 0)
                {
                    return;
                }

                StringBuilder msg = new StringBuilder();
                DateTime sent;
                foreach (DataRow row in this._packetSearcher.Page.Tables[0].Rows)
                {
                    // Needs the DatePacketSent and PacketXML columns in the first table. Display
                    // reads the same two columns.
                    sent = System.Convert.ToDateTime(row["DatePacketSent"]);
                    // Each entry is the send date, a newline, the XML, then a blank line.
                    msg.AppendFormat("{0}{2}{1}{2}{2}", sent.ToString(), row["PacketXML"], Environment.NewLine);
                }
                this.txtRawXML.Text = msg.ToString();
                // For example, the second page of five shows "Page 2 of 5".
                this.lblActivePage.Text = String.Format("Page {0} of {1}", this._packetSearcher.CurrentPageSettings.PageNumber, this._packetSearcher.MaxPage);
                // On the last page the next and end buttons are disabled. This also happens when
                // there is only one page.
                this.cmdNextPage.Enabled = this.cmdEnd.Enabled = (this._packetSearcher.CurrentPageSettings.PageNumber == this._packetSearcher.MaxPage) ? false : true;
                // The first page is numbered 1, so previous and start stay disabled there.
                this.cmdPreviousPage.Enabled = this.cmdStart.Enabled = (this._packetSearcher.CurrentPageSettings.PageNumber > 1);
            }
            finally
            {
                this.UseWaitCursor = false;
                // Runs after the label and buttons are set, so the list is rebuilt last, even
                // after an early return or an exception.
                this.Display();
            }
        }
        /// <summary>
        /// Rebuilds every row from the current page. Changes to the filter only show up through
        /// this rebuild.
        /// </summary>
        private void Display()
        {
            this.UseWaitCursor = true;
            // BeginUpdate and EndUpdate are paired through the finally, so the list redraws once
            // even when building a row throws.
            this.lvLoggedPackets.BeginUpdate();

            try
            {
                if (this.lvLoggedPackets.Items.Count > 0)
                {
                    this.lvLoggedPackets.Items.Clear();
                }
                // Uses the same guard as BindSearchPage. When there is no page, the list simply
                // stays empty after the clear.
                if (this._packetSearcher != null && this._packetSearcher.Page != null && this._packetSearcher.Page.Tables.Count > 0)
                {
                    DateTime sent;
                    string xml;
                    StoredPacketListViewItem cacheViewItem;
                    foreach (DataRow row in this._packetSearcher.Page.Tables[0].Rows)
                    {
                        sent = System.Convert.ToDateTime(row["DatePacketSent"]);
                        xml = System.Convert.ToString(row["PacketXML"]);

                        // If the node has no Session, the factory calls throw inside CreateItem's
                        // try, so the rows come out as unknown rather than failing.
                        cacheViewItem = PacketListViewItemFactory.CreateItem(this, sent, ((LoggingTreeNode)this.ContextNode).Session, xml);
                        // Null means the display filter hid the packet, so the list can hold fewer
                        // rows than the page.
                        if (cacheViewItem != null)
                        {
                            this.lvLoggedPackets.Items.Add(cacheViewItem);
                        }
                    }
                }
                // With XML tooltips turned off, any tooltip left over from earlier is removed.
                if (!this.DisplayFilter.XmlTooltip)
                {
                    this.ToolTip1.RemoveAll();
                }
            }
            finally
            {
                // EndUpdate runs even if building a row throws, and the exception then leaves
                // Display after the list has been redrawn.
                this.lvLoggedPackets.EndUpdate();
                this.UseWaitCursor = false;
            }
        }

        #endregion

        #region Event Handlers
        
        #region Paging Button Event Handlers
        /// <summary>
        /// Each paging handler moves the searcher and then rebinds. A search timeout is offered the
        /// longer timeout, and other errors are reported rather than rethrown.
        /// </summary>
        private void cmdStart_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // Before the first search _packetSearcher is null, and the exception this raises
                // is reported by the general catch. The buttons stay disabled until BindSearchPage
                // has a page, which normally prevents this.
                this._packetSearcher.MoveFirst();
                this.BindSearchPage();
            }
            catch (Raldatro.DrareTro.Base.TimeoutException)
            {
                // On Yes the handler calls itself after the timeout has been doubled. The
                // recursion ends when the move succeeds or the user says No.
                if (this.QueryIncreaseTimeout())
                {
                    this.cmdStart_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to move to first page.", ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void cmdPreviousPage_Click(object sender, System.EventArgs e)
        {
			this.Cursor = Cursors.WaitCursor;
			try
			{
                // The Previous button is disabled on page 1 by BindSearchPage, so this move runs
                // only from page 2 or later.
                this._packetSearcher.MovePrevious();
                this.BindSearchPage();
            }
            catch (Raldatro.DrareTro.Base.TimeoutException)
            {
                if (this.QueryIncreaseTimeout())
                {
                    this.cmdStart_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to move to previous page.", ex);
            }
            finally
            {
				this.Cursor = Cursors.Default;
            }
        }

        private void cmdNextPage_Click(object sender, System.EventArgs e)
        {
			this.Cursor = Cursors.WaitCursor;
			try
			{
                // Disabled on the last page, so this move runs only when PageNumber is below
                // MaxPage.
                this._packetSearcher.MoveNext();
                this.BindSearchPage();
            }
            catch (Raldatro.DrareTro.Base.TimeoutException)
            {
                if (this.QueryIncreaseTimeout())
                {
                    this.cmdStart_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to move to next page.", ex);
            }
            finally
            {
				this.Cursor = Cursors.Default;
            }
        }

        private void cmdEnd_Click(object sender, System.EventArgs e)
        {
			this.Cursor = Cursors.WaitCursor;
			try
			{
                // Jumps straight to MaxPage, and BindSearchPage then disables the next and end
                // buttons.
                this._packetSearcher.MoveLast();
                this.BindSearchPage();
            }
            catch (Raldatro.DrareTro.Base.TimeoutException)
            {
                if (this.QueryIncreaseTimeout())
                {
                    this.cmdStart_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to move to last page.", ex);
            }
            finally
            {
				this.Cursor = Cursors.Default;
            }
        }
        #endregion

        /// <summary>
        /// Shows the hovered packet's XML, indented, as the list's tooltip.
        /// </summary>
        private void lvLoggedPackets_MouseMove(object sender, MouseEventArgs e)
        {
            // Reads the same filter instance as DisplayFilter. While XmlTooltip is off, mouse
            // moves do nothing, and Display has already removed any tooltip.
            if (this._filter.XmlTooltip)
            {
                // Returns null over empty space below the rows, and in that case the current
                // tooltip is left as it is.
                ListViewItem item = this.lvLoggedPackets.GetItemAt(e.X, e.Y);
                if (item != null)
                {
                    // A row that is not a stored packet clears the tooltip.
                    if (! (item is StoredPacketListViewItem))
                    {
                        this.ToolTip1.RemoveAll();
                        return;
                    }
                    StoredPacketListViewItem cacheViewItem = (StoredPacketListViewItem)item;
                    if (cacheViewItem.Equals(this._lastItem))
                    {    //  Don't continue showing the ToolTip if it is being displayed already.
                        return;
                    }
                    // Remembered so that moving within the same row does not rebuild the tooltip
                    // on every mouse move.
                    this._lastItem = cacheViewItem;
                    try
                    {
                        using (XmlTextReader reader = new XmlTextReader(new StringReader(cacheViewItem.RawXML)))
                        {
                            // No external DTDs or entities are resolved while the tooltip XML is
                            // read.
                            reader.XmlResolver = null;
                            using (StringWriter body = new StringWriter())
                            {
                                using (XmlTextWriter writer = new XmlTextWriter(body))
                                {
                                    writer.Formatting = Formatting.Indented;
                                    while (reader.Read())
                                    {
                                        // Copies the XML node by node into an indented writer,
                                        // which re-indents it.
                                        writer.WriteNode(reader, false);
                                    }
                                    // Set on the list as a whole, so the tooltip text changes only
                                    // when the pointer reaches a different row.
                                    this.ToolTip1.SetToolTip(this.lvLoggedPackets, body.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // If the XML cannot be read, the raw text is shown as it is.
                        this.ToolTip1.SetToolTip(this.lvLoggedPackets, cacheViewItem.RawXML);
                    }
                }
            }
        }

        #region Context Strip Event Handlers
        /// <summary>
        /// The dialog edits the emitter and _filter. The archive is searched again only when OK is
        /// pressed.
        /// </summary>
        private void filterToolStripButton_Click(object sender, EventArgs e)
        {
            // The dialog receives the tree node's emitter and _filter, and using disposes it
            // whether or not OK is pressed.
            using (PropertyDialog dialog = PropertyDialog.GetLoggingFilterProperties(((LoggingTreeNode)this.ContextNode).Emitter, this._filter, "Message Archiving Filter Properties"))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // A new bind also rebuilds the rows, so changes made only to the display
                    // filter show up without any other step.
                    this.DataBindAsync(true);
                }
            }
        }

        private void conversationToolStripButton_Click(object sender, EventArgs e)
        {
            // The conversation search runs in SearchByThreadAsync, and OnContextChanged keeps this
            // button disabled unless a single threaded message is selected.
            this.SearchByThreadAsync();
        }
        #endregion

        private void lvLoggedPackets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each change of selection re-evaluates whether the conversation button can be used.
            this.OnContextChanged();
        }

        /// <summary>
        /// Replaces the search criteria with a search for the selected message's conversation
        /// thread. Messages without a thread are ignored.
        /// </summary>
        private void SearchByThreadAsync()
        {
            try
            {
                // SelectedItems[0] throws when nothing is selected. That exception is caught and
                // reported below.
                MessageListViewItem toQuery = this.lvLoggedPackets.SelectedItems[0] as MessageListViewItem;
                // A selected row of any other type gives null here, so nothing is searched.
                if (toQuery != null)
                {
                    MessagePacket mp = toQuery.Packet as MessagePacket;
                    if (mp != null)
                    {
                        string thread = mp.Thread;
                        if (String.IsNullOrEmpty(thread))
                        {
                            return;
                        }

                        // Only the field named conversationThreadID is set. Every other criterion
                        // keeps the value it has in the criteria form.
                        Raldatro.DrareTro.Core.Extensions.Data.Forms.DataForm criteria = ((LoggingTreeNode)this.ContextNode).LogManager.GetLoggedPacketSearchCriteria;
                        foreach (Raldatro.DrareTro.Core.Extensions.Data.DataField item in criteria.Fields)
                        {
                            // The field name must match exactly, because Equals is case-sensitive.
                            // If no field has this name, the criteria stay as they are and the
                            // search runs without a thread condition.
                            if (item.Var.Equals("conversationThreadID"))
                            {
                                // The conversationThreadID field is assumed to be a
                                // TextSingleField. Otherwise the cast gives null and setting Value
                                // throws, which the catch reports.
                                TextSingleField f = item as TextSingleField;
                                f.Value = thread;
                            }
                        }
                        ((LoggingTreeNode)this.ContextNode).Emitter = new DynamicXDataEmitter(criteria);

                        // Swapping the emitter first means the next OnGetData searches by this
                        // thread.
                        DataBindAsync(true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError("Unable to execute the report.", ex);
            }
        }

        /// <summary>
        /// Opens the LogManager's properties with this control as owner. The dialog result is not
        /// used, and no new bind follows.
        /// </summary>
        public override void ShowPropertiesDialog()
        {
            using (PropertyDialog dialog = PropertyDialog.GetLoggingProperties(((LoggingTreeNode)this.ContextNode).LogManager))
            {
                dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// The conversation button is enabled only for exactly one selected MessagePacket row with
        /// a thread that is not empty, which is what SearchByThreadAsync needs.
        /// </summary>
        protected override void OnContextChanged()
        {
            bool conversationButtonEnabled = false;
            // The count check comes first, so SelectedItems[0] is read only when exactly one row
            // is selected.
            if (this.lvLoggedPackets.SelectedItems.Count == 1 && this.lvLoggedPackets.SelectedItems[0] is MessageListViewItem)
            {
                MessageListViewItem toQuery = this.lvLoggedPackets.SelectedItems[0] as MessageListViewItem;
                if (toQuery.Packet is MessagePacket)
                {
                    MessagePacket mp = toQuery.Packet as MessagePacket;
                    conversationButtonEnabled = !String.IsNullOrEmpty(mp.Thread);
                }
            }
            this.conversationToolStripButton.Enabled = conversationButtonEnabled;

            // After the button state is set, the change is passed on to the base overload that
            // takes ContextChangedEventArgs.
            this.OnContextChanged(new ContextChangedEventArgs(true));
        }
        #endregion
    }
}
