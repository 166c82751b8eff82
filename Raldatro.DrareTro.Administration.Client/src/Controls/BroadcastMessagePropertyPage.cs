/*
 * Lets an administrator compose a broadcast message to one managed roster and send it over the
 * roster factory's XMPP connection. The constructor stores the roster. OnDataBind fills the To
 * line from it, and OnApply builds a headline or standard packet from the text boxes and sends it.
 * Send failures are shown to the user. The two radio buttons share one handler that enables the
 * subject box only for standard messages. A non-empty message body is required both by IsValid and
 * by the message box's Validating event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Raldatro.DrareTro.Administration.Client;
using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Core.Message;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
    /// <summary>
    /// Summary description for BroadcastMessagePropertyPage.
    /// </summary>
    public class BroadcastMessagePropertyPage : PropertyControl
    {
        #region Controls
        private System.Windows.Forms.RichTextBox SubjectRichTextBox;
        private System.Windows.Forms.RichTextBox MessageRichTextBox;
        private System.Windows.Forms.RadioButton StandardRadioButton;
        private System.Windows.Forms.RadioButton HeadlineRadioButton;
        private System.Windows.Forms.Label MessageTypeLabel;
        private System.Windows.Forms.Label SubjectLabel;
        private System.Windows.Forms.Label MessageLabel;
        internal System.Windows.Forms.PictureBox MessagePictureBox;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider BroadcastErrorProvider;
        private System.Windows.Forms.Label ToLabel;
        private System.Windows.Forms.TextBox ToTextBox;
        #endregion

        #region Private Properties

        /// <summary>
        /// Set only by the constructor and read by OnDataBind and OnApply for the name, display
        /// name and connection, so it must be non-null before the page is bound.
        /// </summary>
        private ManagedRoster _managedRoster;

        #endregion


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The error provider was created inside this container, so disposing the container
            // also disposes it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Constructors & Destructors

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BroadcastMessagePropertyPage));
            this.SubjectRichTextBox = new System.Windows.Forms.RichTextBox();
            this.MessageRichTextBox = new System.Windows.Forms.RichTextBox();
            this.StandardRadioButton = new System.Windows.Forms.RadioButton();
            this.HeadlineRadioButton = new System.Windows.Forms.RadioButton();
            this.MessageTypeLabel = new System.Windows.Forms.Label();
            this.SubjectLabel = new System.Windows.Forms.Label();
            this.MessageLabel = new System.Windows.Forms.Label();
            this.MessagePictureBox = new System.Windows.Forms.PictureBox();
            this.BroadcastErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.ToLabel = new System.Windows.Forms.Label();
            this.ToTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.MessagePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BroadcastErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // SubjectRichTextBox
            // 
            this.SubjectRichTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SubjectRichTextBox.Location = new System.Drawing.Point(16, 132);
            this.SubjectRichTextBox.Name = "SubjectRichTextBox";
            this.SubjectRichTextBox.Size = new System.Drawing.Size(354, 22);
            this.SubjectRichTextBox.TabIndex = 0;
            this.SubjectRichTextBox.Text = "";
            // 
            // MessageRichTextBox
            // 
            this.MessageRichTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.MessageRichTextBox.Location = new System.Drawing.Point(16, 183);
            this.MessageRichTextBox.Name = "MessageRichTextBox";
            this.MessageRichTextBox.Size = new System.Drawing.Size(354, 185);
            this.MessageRichTextBox.TabIndex = 1;
            this.MessageRichTextBox.Text = "";
            this.MessageRichTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.MessageRichTextBox_Validating);
            // 
            // StandardRadioButton
            // 
            this.StandardRadioButton.AutoSize = true;
            this.StandardRadioButton.Checked = true;
            this.StandardRadioButton.Location = new System.Drawing.Point(186, 30);
            this.StandardRadioButton.Name = "StandardRadioButton";
            this.StandardRadioButton.Size = new System.Drawing.Size(68, 17);
            this.StandardRadioButton.TabIndex = 2;
            this.StandardRadioButton.TabStop = true;
            this.StandardRadioButton.Text = "&Standard";
            this.StandardRadioButton.UseVisualStyleBackColor = true;
            this.StandardRadioButton.CheckedChanged += new System.EventHandler(this.StandardRadioButton_CheckedChanged);
            // 
            // HeadlineRadioButton
            // 
            this.HeadlineRadioButton.AutoSize = true;
            this.HeadlineRadioButton.Location = new System.Drawing.Point(283, 30);
            this.HeadlineRadioButton.Name = "HeadlineRadioButton";
            this.HeadlineRadioButton.Size = new System.Drawing.Size(67, 17);
            this.HeadlineRadioButton.TabIndex = 3;
            this.HeadlineRadioButton.Text = "&Headline";
            this.HeadlineRadioButton.UseVisualStyleBackColor = true;
            this.HeadlineRadioButton.CheckedChanged += new System.EventHandler(this.HeadlineRadioButton_CheckedChanged);
            // 
            // MessageTypeLabel
            // 
            this.MessageTypeLabel.AutoSize = true;
            this.MessageTypeLabel.Location = new System.Drawing.Point(78, 30);
            this.MessageTypeLabel.Name = "MessageTypeLabel";
            this.MessageTypeLabel.Size = new System.Drawing.Size(80, 13);
            this.MessageTypeLabel.TabIndex = 4;
            this.MessageTypeLabel.Text = "Message Type:";
            // 
            // SubjectLabel
            // 
            this.SubjectLabel.AutoSize = true;
            this.SubjectLabel.Location = new System.Drawing.Point(13, 116);
            this.SubjectLabel.Name = "SubjectLabel";
            this.SubjectLabel.Size = new System.Drawing.Size(46, 13);
            this.SubjectLabel.TabIndex = 5;
            this.SubjectLabel.Text = "Subject:";
            // 
            // MessageLabel
            // 
            this.MessageLabel.AutoSize = true;
            this.MessageLabel.Location = new System.Drawing.Point(13, 167);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(53, 13);
            this.MessageLabel.TabIndex = 6;
            this.MessageLabel.Text = "Message:";
            // 
            // MessagePictureBox
            // 
            this.MessagePictureBox.Image = ((System.Drawing.Image)(resources.GetObject("MessagePictureBox.Image")));
            this.MessagePictureBox.Location = new System.Drawing.Point(16, 13);
            this.MessagePictureBox.Name = "MessagePictureBox";
            this.MessagePictureBox.Size = new System.Drawing.Size(48, 48);
            this.MessagePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.MessagePictureBox.TabIndex = 19;
            this.MessagePictureBox.TabStop = false;
            // 
            // BroadcastErrorProvider
            // 
            this.BroadcastErrorProvider.ContainerControl = this;
            // 
            // ToLabel
            // 
            this.ToLabel.AutoSize = true;
            this.ToLabel.Location = new System.Drawing.Point(13, 75);
            this.ToLabel.Name = "ToLabel";
            this.ToLabel.Size = new System.Drawing.Size(23, 13);
            this.ToLabel.TabIndex = 20;
            this.ToLabel.Text = "To:";
            // 
            // ToTextBox
            // 
            this.ToTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.ToTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ToTextBox.Location = new System.Drawing.Point(16, 91);
            this.ToTextBox.Name = "ToTextBox";
            this.ToTextBox.Size = new System.Drawing.Size(335, 13);
            this.ToTextBox.TabIndex = 21;
            // 
            // BroadcastMessagePropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ToTextBox);
            this.Controls.Add(this.ToLabel);
            this.Controls.Add(this.MessagePictureBox);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.SubjectLabel);
            this.Controls.Add(this.MessageTypeLabel);
            this.Controls.Add(this.HeadlineRadioButton);
            this.Controls.Add(this.StandardRadioButton);
            this.Controls.Add(this.MessageRichTextBox);
            this.Controls.Add(this.SubjectRichTextBox);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "BroadcastMessagePropertyPage";
            this.Size = new System.Drawing.Size(382, 380);
            ((System.ComponentModel.ISupportInitialize)(this.MessagePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BroadcastErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Windows Form Designer Code

        /// <summary>
        /// Constructs a BroadcastMessagePropertyPage
        /// </summary>
        /// <param name="managedRoster"></param>
        public BroadcastMessagePropertyPage(ManagedRoster managedRoster)
            : base(PropertyTypes.ManagedRoster)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            _managedRoster = managedRoster;
        }
        #endregion

        #region Overrides

        /// <see cref="Raldatro.DrareTro.Administration.Client.PropertyControl.OnDataBind"/>
        protected override void OnDataBind(EventArgs e)
        {
            base.OnDataBind(e);

            // For a roster with DisplayName "Sales Team" and Name "sales", this shows "Sales Team
            // (sales)".
            ToTextBox.Text = String.Format("{0} ({1})", _managedRoster.DisplayName, _managedRoster.Name);
        }

        /// <see cref="Raldatro.DrareTro.Administration.Client.PropertyControl.OnApply"/>
        public override void OnApply()
        {
            try
            {
                // Create a message
                MessagePacket msg;

                // A headline packet takes only the roster name and body, so any subject typed
                // before switching to Headline is not sent. A standard packet carries both subject
                // and body.
                if (HeadlineRadioButton.Checked)
                    msg = new HeadlineMessagePacket(this._managedRoster.Name,
                        MessageRichTextBox.Text);
                else
                    msg = new MessagePacket(this._managedRoster.Name,
                        SubjectRichTextBox.Text, MessageRichTextBox.Text);

                // And send it.
                this._managedRoster.ManagedRosterFactory.XMPPConnection.Send(msg);
            }
            catch (Exception e)
            {
                // Any exception from building or sending the packet is reported here instead of
                // reaching the caller of OnApply.
                MessageHandler.ShowError(@"Unable to send broadcast message. You may not have the correct permissions.", e);
            }
        }

        #endregion

        #region Event Handlers

        private void StandardRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            setEnable();
        }


        private void HeadlineRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            setEnable();
        }

        /// <summary>
        /// Keeps the subject box enabled exactly when Headline is unchecked, matching OnApply,
        /// which ignores the subject for headlines.
        /// </summary>
        private void setEnable()
        {
            if (HeadlineRadioButton.Checked)
            {
                SubjectRichTextBox.Enabled = false;
            }
            else
            {
                SubjectRichTextBox.Enabled = true;
            }
        }
        #endregion

        #region Validation
        /// <see cref="Raldatro.DrareTro.Administration.Client.PropertyControl.IsValid"/>
        public override bool IsValid
        {
            get
            {
                // Starting from the base result keeps the base checks. An empty body can turn the
                // result false, but a non-empty body never turns a false base result true.
                bool res = base.IsValid;

                if (string.IsNullOrEmpty(this.MessageRichTextBox.Text))
                {
                    res = false;
                    this.BroadcastErrorProvider.SetError(
                        this.MessageRichTextBox,
                        "Message cannot be empty.");
                }
                return res;
            }
        }
        #endregion

        private void MessageRichTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(this.MessageRichTextBox.Text))
            {
                // Cancelling keeps focus in the message box until text is entered, enforcing the
                // same rule as IsValid while the user is still typing.
                e.Cancel = true;
                this.BroadcastErrorProvider.SetError(
                    this.MessageRichTextBox,
                    "Message cannot be empty.");
            }
        }
    }
}
