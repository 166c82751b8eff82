/*
 * Shows and edits four server packet-logging switches (messages, presence, IQ, components) through
 * a PacketLogManager kept in the base DataSource. OnDataBind copies the manager's values into the
 * check boxes and enables them according to the session's rights, with _loading keeping those
 * fills from counting as edits. A user's change to any box goes through OnCheckChanged and Dirty
 * to mark the page dirty, and OnApply writes all four values back in one call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Administration.PacketLogging;

namespace Raldatro.DrareTro.Administration.Client.Controls {
	public class LoggingPropertyPage : Raldatro.DrareTro.Administration.Client.Controls.PropertyControl {
    	internal System.Windows.Forms.Label LogMessagesLabel;
		internal System.Windows.Forms.CheckBox LogMessagesCheckBox;
		internal System.Windows.Forms.CheckBox LogPresenceCheckBox;
		internal System.Windows.Forms.CheckBox LogIQCheckBox;
		internal System.Windows.Forms.Label LogPresenceLabel;
		internal System.Windows.Forms.Label LogIQLabel;
		internal System.Windows.Forms.Label LogComponentsLabel;
        internal System.Windows.Forms.CheckBox LogComponentsCheckBox;

		/// <summary>
		/// True only inside OnDataBind; Dirty checks it so values filled in by code are not taken
		/// as user edits.
		/// </summary>
		private bool _loading = false;
		/// <summary>
		/// Set by the first user change after a load or apply; OnApply saves only while it is true.
		/// </summary>
		private bool _dirty = false;

		#region Disposed

		/// <summary>
		/// The designer container is disposed only on an explicit dispose, before the base class
		/// cleans up.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Clean up any resources being used.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.LogMessagesLabel = new System.Windows.Forms.Label();
            this.LogMessagesCheckBox = new System.Windows.Forms.CheckBox();
            this.LogPresenceCheckBox = new System.Windows.Forms.CheckBox();
            this.LogIQCheckBox = new System.Windows.Forms.CheckBox();
            this.LogPresenceLabel = new System.Windows.Forms.Label();
            this.LogIQLabel = new System.Windows.Forms.Label();
            this.LogComponentsLabel = new System.Windows.Forms.Label();
            this.LogComponentsCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // LogMessagesLabel
            // 
            this.LogMessagesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.LogMessagesLabel.Location = new System.Drawing.Point(27, 27);
            this.LogMessagesLabel.Name = "LogMessagesLabel";
            this.LogMessagesLabel.Size = new System.Drawing.Size(266, 32);
            this.LogMessagesLabel.TabIndex = 32;
            this.LogMessagesLabel.Text = "Messages sent between users will be stored in the database for archival purposes" +
                ".";
            // 
            // LogMessagesCheckBox
            // 
            this.LogMessagesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.LogMessagesCheckBox.Location = new System.Drawing.Point(3, 3);
            this.LogMessagesCheckBox.Name = "LogMessagesCheckBox";
            this.LogMessagesCheckBox.Size = new System.Drawing.Size(314, 24);
            this.LogMessagesCheckBox.TabIndex = 28;
            this.LogMessagesCheckBox.Text = "Log &Messages";
            this.LogMessagesCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // LogPresenceCheckBox
            // 
            this.LogPresenceCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.LogPresenceCheckBox.Location = new System.Drawing.Point(3, 67);
            this.LogPresenceCheckBox.Name = "LogPresenceCheckBox";
            this.LogPresenceCheckBox.Size = new System.Drawing.Size(314, 24);
            this.LogPresenceCheckBox.TabIndex = 25;
            this.LogPresenceCheckBox.Text = "Log &Presence";
            this.LogPresenceCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // LogIQCheckBox
            // 
            this.LogIQCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.LogIQCheckBox.Location = new System.Drawing.Point(3, 131);
            this.LogIQCheckBox.Name = "LogIQCheckBox";
            this.LogIQCheckBox.Size = new System.Drawing.Size(314, 24);
            this.LogIQCheckBox.TabIndex = 27;
            this.LogIQCheckBox.Text = "Log &IQ";
            this.LogIQCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // LogPresenceLabel
            // 
            this.LogPresenceLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.LogPresenceLabel.Location = new System.Drawing.Point(27, 91);
            this.LogPresenceLabel.Name = "LogPresenceLabel";
            this.LogPresenceLabel.Size = new System.Drawing.Size(266, 32);
            this.LogPresenceLabel.TabIndex = 31;
            this.LogPresenceLabel.Text = "Presence updates sent by users are stored in the database for archival purposes.";
            // 
            // LogIQLabel
            // 
            this.LogIQLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.LogIQLabel.Location = new System.Drawing.Point(27, 155);
            this.LogIQLabel.Name = "LogIQLabel";
            this.LogIQLabel.Size = new System.Drawing.Size(266, 32);
            this.LogIQLabel.TabIndex = 29;
            this.LogIQLabel.Text = "IQ stanzas, or control packets, are stored in the database for archival purposes." +
                "";
            // 
            // LogComponentsLabel
            // 
            this.LogComponentsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.LogComponentsLabel.Location = new System.Drawing.Point(27, 219);
            this.LogComponentsLabel.Name = "LogComponentsLabel";
            this.LogComponentsLabel.Size = new System.Drawing.Size(266, 32);
            this.LogComponentsLabel.TabIndex = 30;
            this.LogComponentsLabel.Text = "Data sent to components such as chatrooms is logged.";
            // 
            // LogComponentsCheckBox
            // 
            this.LogComponentsCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.LogComponentsCheckBox.Location = new System.Drawing.Point(3, 195);
            this.LogComponentsCheckBox.Name = "LogComponentsCheckBox";
            this.LogComponentsCheckBox.Size = new System.Drawing.Size(314, 24);
            this.LogComponentsCheckBox.TabIndex = 26;
            this.LogComponentsCheckBox.Text = "Log &Chatrooms and Other Components";
            this.LogComponentsCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // LoggingPropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.LogMessagesLabel);
            this.Controls.Add(this.LogMessagesCheckBox);
            this.Controls.Add(this.LogPresenceCheckBox);
            this.Controls.Add(this.LogIQCheckBox);
            this.Controls.Add(this.LogPresenceLabel);
            this.Controls.Add(this.LogIQLabel);
            this.Controls.Add(this.LogComponentsLabel);
            this.Controls.Add(this.LogComponentsCheckBox);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "LoggingPropertyPage";
            this.Size = new System.Drawing.Size(320, 360);
            this.ResumeLayout(false);

        }

		#endregion

        /// <summary>
        /// Builds a new PacketLogManager over the session and hands it to the main constructor.
        /// </summary>
        public LoggingPropertyPage(Session connection) : this(new PacketLogManager(connection)) {

        }

		/// <summary>
		/// The controls are created before DataSource is assigned, so the check boxes exist by the
		/// time the page is bound.
		/// </summary>
		public LoggingPropertyPage(PacketLogManager logManager) : base(PropertyTypes.Logging) {
			InitializeComponent();
			DataSource = logManager;
		}

		public PacketLogManager LogManager {
			get {
				// The cast throws InvalidCastException if DataSource is later set to some other
				// type.
				return (PacketLogManager)DataSource;
			}
		}

		protected override void OnDataBind(EventArgs e) {
			base.OnDataBind (e);
			// While _loading is set, the CheckedChanged events raised by filling the boxes below
			// do not mark the page dirty or enable Apply.
			_loading = true;

			try {
				// All boxes start disabled, so a session without edit rights sees them read-only.
				LogMessagesCheckBox.Enabled = 
				LogPresenceCheckBox.Enabled = 
				LogIQCheckBox.Enabled = 
				LogComponentsCheckBox.Enabled = false;

				// Without enumerate rights the boxes keep their current Checked state and are not
				// read from the server.
				if (LogManager.CanEnumeratePacketLoggingSettings) {
					LogIQCheckBox.Checked = LogManager.IQPacketLoggingEnabled;
					LogPresenceCheckBox.Checked = LogManager.PresencePacketLoggingEnabled;
					LogMessagesCheckBox.Checked = LogManager.MessagePacketLoggingEnabled;
					LogComponentsCheckBox.Checked = LogManager.ComponentPacketLoggingEnabled;
				}

				if (LogManager.CanEditPacketLoggingSettings) {
					LogMessagesCheckBox.Enabled = 
					LogPresenceCheckBox.Enabled = 
					LogIQCheckBox.Enabled = 
					LogComponentsCheckBox.Enabled = true;
				}

			}
			finally {
				// The finally block always clears _loading, even if reading a setting throws, so
				// the page never stays stuck ignoring edits. Clearing _dirty also drops any change
				// that was not applied before the reload.
				_loading = false;
				_dirty = false;
			}
		}

		/// <summary>
		/// With no pending change this returns without contacting the server. Without edit rights
		/// nothing is saved, yet _dirty is still cleared, so the change is dropped.
		/// </summary>
		public override void OnApply() {
			if (_dirty) {
				// --- save
				if (LogManager.CanEditPacketLoggingSettings) {
					// The argument order is IQ, presence, messages, components. It differs from
					// the order of the boxes on screen, so keep it matching the method's
					// parameters.
					LogManager.SetPacketLoggingSettings(LogIQCheckBox.Checked, LogPresenceCheckBox.Checked, LogMessagesCheckBox.Checked, LogComponentsCheckBox.Checked);
				}
				_dirty = false;
				// Called again after _dirty is cleared. Dirty() calls it too, so it is the shared
				// hook for the Apply state.
				EnableApply();
			}
		}

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// All four boxes share this handler, wired in InitializeComponent.
		/// </summary>
		private void OnCheckChanged(object sender, System.EventArgs e) {
			Dirty();
		}

		private void Dirty() {
			// Apply is enabled only on the first real change after a load or apply. Later changes
			// do nothing until _dirty is cleared.
			if (!_loading && !_dirty) {
				EnableApply();
				_dirty = true;
			}
		}
	}
}
