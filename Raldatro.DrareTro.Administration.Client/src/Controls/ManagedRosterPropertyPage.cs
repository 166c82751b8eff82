/*
 * Edits an existing managed roster or creates a new one. The roster constructor binds a roster and
 * locks the group name; the factory constructor starts unbound with the group name editable.
 * OnDataBind copies roster values into the controls and enables editing only when the factory
 * allows changes and the global template's EnableManagedRosters field is true. IsValid checks that
 * the group name forms a bare JID on the connection's domain. OnApply either writes the controls
 * back and saves, or creates a roster through the factory and binds to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Administration.ManagedRosters;

namespace Raldatro.DrareTro.Administration.Client.Controls
{
	/// <summary>
	/// Property page for the general settings of a managed roster.
	/// </summary>
	public class ManagedRosterPropertyPage : PropertyControl
	{
 		/// <summary>
 		/// Taken from the bound roster or from the factory constructor; it supplies the domain, the
 		/// permission check, the global template and roster creation.
 		/// </summary>
 		private ManagedRosterFactory _rosterFactory = null;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.TextBox DisplayNameTextBox;
		internal System.Windows.Forms.Label DisplayNameLabel;
		internal System.Windows.Forms.Label GroupNameLabel;
		internal System.Windows.Forms.TextBox GroupNameTextBox;
		internal System.Windows.Forms.Label DomainLabel;
		internal System.Windows.Forms.Label DescriptionLabel;
		internal System.Windows.Forms.TextBox DescriptionTextBox;
		internal System.Windows.Forms.CheckBox PrioritizedCheckBox;
		internal System.Windows.Forms.CheckBox BroadcastOfflineCheckBox;
		internal System.Windows.Forms.CheckBox BroadcastEnabledCheckBox;
		internal System.Windows.Forms.Label TitleLabel;
		internal System.Windows.Forms.PictureBox RosterPictureBox;
		internal System.Windows.Forms.ToolTip RosterToolTip;
		internal System.Windows.Forms.ErrorProvider RosterErrorProvider;
		
		/// <summary>
		/// Constructs a property page
		/// </summary>
		public ManagedRosterPropertyPage( ManagedRosterFactory factory) : this((ManagedRoster) null)
		{
			this.Title = "General";
			// Set only after the chained constructor has run with a null roster.
			_rosterFactory = factory;
			this.GroupNameTextBox.Enabled = true;
		}// ctor
		
		/// <summary>
		/// Constructs a property page
		/// </summary>
		public ManagedRosterPropertyPage( ManagedRoster roster ) :
            base(PropertyControl.PropertyTypes.ManagedRoster)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.Title = "General";
			this.DataSource = roster;
			if(roster!=null)
			{
				this._rosterFactory = roster.ManagedRosterFactory;
				// Locking the group name also stops DisplayNameTextBox_TextChanged from rewriting
				// it, so an existing roster keeps its name.
				this.GroupNameTextBox.Enabled = false;
			}
			this.DisplayNameTextBox.Select();
			this.DisplayNameTextBox.SelectAll();
		}// ctor

		/// <summary>
		/// Now bound Object, can be null if not bound.
		/// </summary>
		public ManagedRoster ManagedRoster
		{
			get
			{
				// A DataSource of any other type makes the cast below throw.
				if(DataSource == null)
					return null;
				else
					return (ManagedRoster) DataSource;
			}
		}

		/// <summary>
		/// Gets fired when this control is bound to something
		/// </summary>
		protected override void OnDataBind(EventArgs e)
		{
			base.OnDataBind (e);
			if(ManagedRoster != null)
			{
				this.TitleLabel.Text = ManagedRoster.DisplayName;
				this.DisplayNameTextBox.Text = ManagedRoster.DisplayName;
				this.GroupNameTextBox.Text = ManagedRoster.Name.UserName;
				this.DescriptionTextBox.Text = ManagedRoster.Description;
				this.BroadcastEnabledCheckBox.Checked = ManagedRoster.BroadcastEnabled;
				this.BroadcastOfflineCheckBox.Checked = ManagedRoster.BroadcastOffline;
				this.PrioritizedCheckBox.Checked = ManagedRoster.PrioritizedGroup;
				this.DisplayNameTextBox.Select();
				this.DisplayNameTextBox.SelectAll();
			}

			// The EnableManagedRosters field must be a BooleanField, or the cast below throws.
			DataForm f = (DataForm)_rosterFactory.GlobalSettingsTemplate.Clone();
			// The chained assignment gives all five controls one value: editable only if the
			// factory permits modification and the global setting is true.
			this.BroadcastEnabledCheckBox.Enabled = 
				this.BroadcastOfflineCheckBox.Enabled = 
				this.PrioritizedCheckBox.Enabled =
				this.DescriptionTextBox.Enabled = 
				this.DisplayNameTextBox.Enabled = 
				this._rosterFactory.CanModifyManagedRosters && 
				((BooleanField)f.Fields["EnableManagedRosters"]).BoolValue;
			// Runs after the blanket enable so it can narrow the offline and prioritized boxes.
			SetChecks();
			SetLabelText();
		}

		private void SetLabelText()
		{
			if(ManagedRoster != null)
			{
				DomainLabel.Text = string.Format("{0}@{1}",this.GroupNameTextBox.Text,this._rosterFactory.XMPPConnection.Domain);
			}
			else
			{
				// An unbound page keeps this text while the group name is typed, because
				// ManagedRoster stays null until OnApply.
				DomainLabel.Text = "Create a New Roster";
			}
		}

		public override bool IsValid
		{
			get
			{
				bool __rtn = base.IsValid;
				JabberID jid = null;
				try
				{
					// The JID is built even when the base check has already failed.
					jid = new JabberID(GroupNameTextBox.Text, _rosterFactory.XMPPConnection.Domain, string.Empty);
				}
				catch (Exception)
				{
					this.RosterErrorProvider.SetError(GroupNameTextBox, "Invalid JID Format - mus be 'user@example.com'");
					__rtn = false;
				}
				// The short-circuit matters, because jid is still null when the constructor threw.
				// A bare JID has no resource part.
				if (__rtn && !jid.IsBareJID())
				{
					this.RosterErrorProvider.SetError(GroupNameTextBox, "Invalid JID Format - must be 'user@example.com'");
					__rtn = false;
				}
				return __rtn;
			}
		}

		public override void OnApply()
		{
			try
			{
				// Bound pages update and save. Otherwise a new roster is created and assigned to
				// DataSource, so later applies take the update path.
				if(ManagedRoster != null)
				{
					this.ManagedRoster.DisplayName = this.DisplayNameTextBox.Text;
							
					JabberID jid = new JabberID(this.GroupNameTextBox.Text, 
						this._rosterFactory.XMPPConnection.Domain, string.Empty);
					this.ManagedRoster.Name = jid;
					this.ManagedRoster.Description = this.DescriptionTextBox.Text;
					this.ManagedRoster.BroadcastEnabled = this.BroadcastEnabledCheckBox.Checked;
					this.ManagedRoster.BroadcastOffline = this.BroadcastOfflineCheckBox.Checked;
					this.ManagedRoster.PrioritizedGroup = this.PrioritizedCheckBox.Checked;
					this.ManagedRoster.Save();
				}
				else
				{
					JabberID jid = new JabberID(this.GroupNameTextBox.Text, 
						this._rosterFactory.XMPPConnection.Domain, string.Empty);
					DataSource = _rosterFactory.CreateManagedRoster(jid, this.DisplayNameTextBox.Text, this.DescriptionTextBox.Text, 
						this.BroadcastEnabledCheckBox.Checked, this.BroadcastOfflineCheckBox.Checked, this.PrioritizedCheckBox.Checked);
				}
			}
			catch(Exception ex)
			{
				// Every failure, including a bad JID, is reported here and not rethrown, so the
				// caller is not told that the save failed.
				MessageHandler.ShowError("Unable to save.", ex);
			}
		}

		private void txtGroupID_TextChanged(object sender, System.EventArgs e)
		{
			SetLabelText();
		}


		private void chkBroadcastEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			SetChecks();
		}

		/// <summary>
		/// Does nothing when unbound or when editing is not permitted. Otherwise the offline and
		/// prioritized boxes are enabled only while Broadcast Enabled is checked. Their checked
		/// values are kept, and OnApply saves them either way.
		/// </summary>
		private void SetChecks()
		{
			if(ManagedRoster != null)
			{
				DataForm f = (DataForm)ManagedRoster.ManagedRosterFactory.GlobalSettingsTemplate.Clone();
				if (ManagedRoster.ManagedRosterFactory.CanModifyManagedRosters && 
					((BooleanField)f.Fields["EnableManagedRosters"]).BoolValue)
				{
					this.PrioritizedCheckBox.Enabled = 
						this.BroadcastOfflineCheckBox.Enabled = this.BroadcastEnabledCheckBox.Checked;
				}
			}
		}

		private void DisplayNameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// A disabled group box means an existing roster, whose name must not follow display
			// name edits.
			if (!GroupNameTextBox.Enabled)
				return;

			// Example: "Sales Team's" becomes "salesteams". The characters " & ' / : < > @ and
			// spaces are removed, then the text is lowercased with the current culture.
			string _tempGroupName = this.DisplayNameTextBox.Text;
			_tempGroupName = _tempGroupName.Replace("\"", string.Empty);
			_tempGroupName = _tempGroupName.Replace("&", string.Empty);
			_tempGroupName = _tempGroupName.Replace("'", string.Empty);
			_tempGroupName = _tempGroupName.Replace("/", string.Empty);
			_tempGroupName = _tempGroupName.Replace(":", string.Empty);
			_tempGroupName = _tempGroupName.Replace("<", string.Empty);
			_tempGroupName = _tempGroupName.Replace(">", string.Empty);
			_tempGroupName = _tempGroupName.Replace("@", string.Empty);
			_tempGroupName = _tempGroupName.Replace(" ", string.Empty); 
			_tempGroupName = _tempGroupName.ToLower();
			// Setting the text fires txtGroupID_TextChanged, which refreshes DomainLabel.
			this.GroupNameTextBox.Text = _tempGroupName;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The container owns the tooltip and error provider created in
				// InitializeComponent.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Forms Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManagedRosterPropertyPage));
			this.DisplayNameTextBox = new System.Windows.Forms.TextBox();
			this.DisplayNameLabel = new System.Windows.Forms.Label();
			this.GroupNameLabel = new System.Windows.Forms.Label();
			this.GroupNameTextBox = new System.Windows.Forms.TextBox();
			this.DomainLabel = new System.Windows.Forms.Label();
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.DescriptionTextBox = new System.Windows.Forms.TextBox();
			this.PrioritizedCheckBox = new System.Windows.Forms.CheckBox();
			this.BroadcastOfflineCheckBox = new System.Windows.Forms.CheckBox();
			this.BroadcastEnabledCheckBox = new System.Windows.Forms.CheckBox();
			this.TitleLabel = new System.Windows.Forms.Label();
			this.RosterPictureBox = new System.Windows.Forms.PictureBox();
			this.RosterToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.RosterErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.RosterPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.RosterErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// DisplayNameTextBox
			// 
			this.DisplayNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.DisplayNameTextBox.Location = new System.Drawing.Point(12, 104);
			this.DisplayNameTextBox.Name = "DisplayNameTextBox";
			this.DisplayNameTextBox.Size = new System.Drawing.Size(304, 20);
			this.DisplayNameTextBox.TabIndex = 12;
			this.DisplayNameTextBox.TextChanged += new System.EventHandler(this.DisplayNameTextBox_TextChanged);
			// 
			// DisplayNameLabel
			// 
			this.DisplayNameLabel.AutoSize = true;
			this.DisplayNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.DisplayNameLabel.Location = new System.Drawing.Point(12, 88);
			this.DisplayNameLabel.Name = "DisplayNameLabel";
			this.DisplayNameLabel.Size = new System.Drawing.Size(72, 13);
			this.DisplayNameLabel.TabIndex = 11;
			this.DisplayNameLabel.Text = "&Display Name";
			// 
			// GroupNameLabel
			// 
			this.GroupNameLabel.AutoSize = true;
			this.GroupNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.GroupNameLabel.Location = new System.Drawing.Point(12, 131);
			this.GroupNameLabel.Name = "GroupNameLabel";
			this.GroupNameLabel.Size = new System.Drawing.Size(67, 13);
			this.GroupNameLabel.TabIndex = 8;
			this.GroupNameLabel.Text = "&Group Name";
			// 
			// GroupNameTextBox
			// 
			this.GroupNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.GroupNameTextBox.Location = new System.Drawing.Point(12, 147);
			this.GroupNameTextBox.Name = "GroupNameTextBox";
			this.GroupNameTextBox.Size = new System.Drawing.Size(304, 20);
			this.GroupNameTextBox.TabIndex = 10;
			this.GroupNameTextBox.TextChanged += new System.EventHandler(this.txtGroupID_TextChanged);
			// 
			// DomainLabel
			// 
			this.DomainLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DomainLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.DomainLabel.Location = new System.Drawing.Point(82, 34);
			this.DomainLabel.Name = "DomainLabel";
			this.DomainLabel.Size = new System.Drawing.Size(234, 16);
			this.DomainLabel.TabIndex = 9;
			this.DomainLabel.Text = "@domain";
			this.DomainLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// DescriptionLabel
			// 
			this.DescriptionLabel.AutoSize = true;
			this.DescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.DescriptionLabel.Location = new System.Drawing.Point(12, 179);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.Size = new System.Drawing.Size(60, 13);
			this.DescriptionLabel.TabIndex = 13;
			this.DescriptionLabel.Text = "D&escription";
			// 
			// DescriptionTextBox
			// 
			this.DescriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.DescriptionTextBox.Location = new System.Drawing.Point(12, 195);
			this.DescriptionTextBox.Multiline = true;
			this.DescriptionTextBox.Name = "DescriptionTextBox";
			this.DescriptionTextBox.Size = new System.Drawing.Size(304, 72);
			this.DescriptionTextBox.TabIndex = 14;
			// 
			// PrioritizedCheckBox
			// 
			this.PrioritizedCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.PrioritizedCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.PrioritizedCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.PrioritizedCheckBox.Location = new System.Drawing.Point(12, 330);
			this.PrioritizedCheckBox.Name = "PrioritizedCheckBox";
			this.PrioritizedCheckBox.Size = new System.Drawing.Size(304, 24);
			this.PrioritizedCheckBox.TabIndex = 17;
			this.PrioritizedCheckBox.Text = "Broadcast Messages to Highest &Priority User Only";
			// 
			// BroadcastOfflineCheckBox
			// 
			this.BroadcastOfflineCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.BroadcastOfflineCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.BroadcastOfflineCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.BroadcastOfflineCheckBox.Location = new System.Drawing.Point(12, 306);
			this.BroadcastOfflineCheckBox.Name = "BroadcastOfflineCheckBox";
			this.BroadcastOfflineCheckBox.Size = new System.Drawing.Size(304, 24);
			this.BroadcastOfflineCheckBox.TabIndex = 16;
			this.BroadcastOfflineCheckBox.Text = "Broadcast Messages to Off&line Users";
			// 
			// BroadcastEnabledCheckBox
			// 
			this.BroadcastEnabledCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.BroadcastEnabledCheckBox.Checked = true;
			this.BroadcastEnabledCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.BroadcastEnabledCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.BroadcastEnabledCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.BroadcastEnabledCheckBox.Location = new System.Drawing.Point(12, 282);
			this.BroadcastEnabledCheckBox.Name = "BroadcastEnabledCheckBox";
			this.BroadcastEnabledCheckBox.Size = new System.Drawing.Size(304, 24);
			this.BroadcastEnabledCheckBox.TabIndex = 15;
			this.BroadcastEnabledCheckBox.Text = "Message Broadcast &Enabled";
			this.BroadcastEnabledCheckBox.CheckedChanged += new System.EventHandler(this.chkBroadcastEnabled_CheckedChanged);
			// 
			// TitleLabel
			// 
			this.TitleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.TitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.TitleLabel.Location = new System.Drawing.Point(82, 10);
			this.TitleLabel.Name = "TitleLabel";
			this.TitleLabel.Size = new System.Drawing.Size(234, 24);
			this.TitleLabel.TabIndex = 18;
			this.TitleLabel.Text = "Managed Roster Group";
			this.TitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// RosterPictureBox
			// 
			this.RosterPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("RosterPictureBox.Image")));
			this.RosterPictureBox.Location = new System.Drawing.Point(12, 10);
			this.RosterPictureBox.Name = "RosterPictureBox";
			this.RosterPictureBox.Size = new System.Drawing.Size(64, 64);
			this.RosterPictureBox.TabIndex = 19;
			this.RosterPictureBox.TabStop = false;
			// 
			// RosterErrorProvider
			// 
			this.RosterErrorProvider.ContainerControl = this;
			// 
			// ManagedRosterPropertyPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.TitleLabel);
			this.Controls.Add(this.RosterPictureBox);
			this.Controls.Add(this.PrioritizedCheckBox);
			this.Controls.Add(this.BroadcastOfflineCheckBox);
			this.Controls.Add(this.BroadcastEnabledCheckBox);
			this.Controls.Add(this.DisplayNameTextBox);
			this.Controls.Add(this.DisplayNameLabel);
			this.Controls.Add(this.GroupNameLabel);
			this.Controls.Add(this.GroupNameTextBox);
			this.Controls.Add(this.DomainLabel);
			this.Controls.Add(this.DescriptionLabel);
			this.Controls.Add(this.DescriptionTextBox);
			this.MinimumSize = new System.Drawing.Size(0, 0);
			this.Name = "ManagedRosterPropertyPage";
			this.Size = new System.Drawing.Size(330, 360);
			((System.ComponentModel.ISupportInitialize)(this.RosterPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RosterErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
