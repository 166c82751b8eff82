/*
 * Edits global roster settings through two checkboxes and a settings control that the factory
 * supplies. On data bind, the factory's control replaces the designer placeholder. The factory's
 * settings template is cloned into a form, the checkboxes are loaded from that form, and the
 * control is bound to the same form. Apply writes the checkbox states into that form and passes it
 * to the factory, and both apply and cancel clear the factory's template cache. The factory must
 * be set before binding, validation or apply, because each of them dereferences it.
 */
namespace Raldatro.DrareTro.Administration.Client.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Core.Extensions.Data.Forms;
	using Raldatro.DrareTro.Core.Extensions.Data.Fields;
	using Raldatro.DrareTro.Administration.ManagedRosters;
	
	public class ManagedRosterGlobalPropertyPage: PropertyControl
	{
		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.GroupBox UserManagerSettingsGroupBox;
		internal System.Windows.Forms.CheckBox EnableManagedCheckBox;
		internal System.Windows.Forms.GroupBox GeneralOptionsGroupBox;
		private Raldatro.DrareTro.Administration.ManagedRosters.ManagedRosterGlobalSettingsControlBase ManagedRosterGlobalSettingsControl;
		internal System.Windows.Forms.CheckBox EnableUnmanagedCheckBox;

		private Raldatro.DrareTro.Administration.ManagedRosters.ManagedRosterFactory _factory = null;
		/// <summary>
		/// This is the form cloned at data bind and shared with the embedded settings control, so
		/// apply saves the control's values and the checkbox states together. It stays null when
		/// the factory has no template.
		/// </summary>
		private DataForm _form = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
            this.UserManagerSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.ManagedRosterGlobalSettingsControl = new Raldatro.DrareTro.Administration.ManagedRosters.ManagedRosterGlobalSettingsControlBase();
            this.EnableManagedCheckBox = new System.Windows.Forms.CheckBox();
            this.GeneralOptionsGroupBox = new System.Windows.Forms.GroupBox();
            this.EnableUnmanagedCheckBox = new System.Windows.Forms.CheckBox();
            this.UserManagerSettingsGroupBox.SuspendLayout();
            this.GeneralOptionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // UserManagerSettingsGroupBox
            // 
            this.UserManagerSettingsGroupBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.UserManagerSettingsGroupBox.Controls.Add(this.ManagedRosterGlobalSettingsControl);
            this.UserManagerSettingsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.UserManagerSettingsGroupBox.Location = new System.Drawing.Point(16, 116);
            this.UserManagerSettingsGroupBox.Name = "UserManagerSettingsGroupBox";
            this.UserManagerSettingsGroupBox.Size = new System.Drawing.Size(296, 241);
            this.UserManagerSettingsGroupBox.TabIndex = 3;
            this.UserManagerSettingsGroupBox.TabStop = false;
            this.UserManagerSettingsGroupBox.Text = "User Manager Specific Options";
            // 
            // ManagedRosterGlobalSettingsControl
            // 
            this.ManagedRosterGlobalSettingsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ManagedRosterGlobalSettingsControl.Location = new System.Drawing.Point(3, 16);
            this.ManagedRosterGlobalSettingsControl.Name = "ManagedRosterGlobalSettingsControl";
            this.ManagedRosterGlobalSettingsControl.Size = new System.Drawing.Size(290, 222);
            this.ManagedRosterGlobalSettingsControl.TabIndex = 0;
            // 
            // EnableManagedCheckBox
            // 
            this.EnableManagedCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.EnableManagedCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.EnableManagedCheckBox.Location = new System.Drawing.Point(16, 24);
            this.EnableManagedCheckBox.Name = "EnableManagedCheckBox";
            this.EnableManagedCheckBox.Size = new System.Drawing.Size(264, 24);
            this.EnableManagedCheckBox.TabIndex = 0;
            this.EnableManagedCheckBox.Text = "Enable &Managed Rosters";
            this.EnableManagedCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // GeneralOptionsGroupBox
            // 
            this.GeneralOptionsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.GeneralOptionsGroupBox.Controls.Add(this.EnableUnmanagedCheckBox);
            this.GeneralOptionsGroupBox.Controls.Add(this.EnableManagedCheckBox);
            this.GeneralOptionsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.GeneralOptionsGroupBox.Location = new System.Drawing.Point(16, 12);
            this.GeneralOptionsGroupBox.Name = "GeneralOptionsGroupBox";
            this.GeneralOptionsGroupBox.Size = new System.Drawing.Size(296, 88);
            this.GeneralOptionsGroupBox.TabIndex = 2;
            this.GeneralOptionsGroupBox.TabStop = false;
            this.GeneralOptionsGroupBox.Text = "General Options";
            // 
            // EnableUnmanagedCheckBox
            // 
            this.EnableUnmanagedCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.EnableUnmanagedCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.EnableUnmanagedCheckBox.Location = new System.Drawing.Point(16, 56);
            this.EnableUnmanagedCheckBox.Name = "EnableUnmanagedCheckBox";
            this.EnableUnmanagedCheckBox.Size = new System.Drawing.Size(264, 24);
            this.EnableUnmanagedCheckBox.TabIndex = 1;
            this.EnableUnmanagedCheckBox.Text = "Enable &Unmanaged Rosters";
            this.EnableUnmanagedCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // ManagedRosterGlobalPropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.UserManagerSettingsGroupBox);
            this.Controls.Add(this.GeneralOptionsGroupBox);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "ManagedRosterGlobalPropertyPage";
            this.Size = new System.Drawing.Size(330, 370);
            this.UserManagerSettingsGroupBox.ResumeLayout(false);
            this.GeneralOptionsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		public ManagedRosterGlobalPropertyPage(Session connection): this(new ManagedRosterFactory(connection)) 
		{}

		public ManagedRosterGlobalPropertyPage(Raldatro.DrareTro.Administration.ManagedRosters.ManagedRosterFactory managedRosterFactory): base(PropertyTypes.ManagedRosterGlobal) 
		{
			InitializeComponent();
			this.Title = "General";
			this.ManagedRosterFactory = managedRosterFactory;
		}

		public Raldatro.DrareTro.Administration.ManagedRosters.ManagedRosterFactory ManagedRosterFactory
		{
			get
			{
				return _factory;
			}
			set
			{
				_factory = value;
			}
		}

		public override bool IsValid
		{
			get
			{
				// Make sure that we are ok with what's in the control.
				bool valid = base.IsValid;
								
				// ForceValidate runs even when the base check has already failed, so the control's
				// validation always happens.
				if (!_factory.GlobalSettingsControl.ForceValidate()) 
					valid = false;

				return valid;
			}
		}

		public override void OnApply()
		{
			// Apply writes the two checkbox fields over the form bound at load time, which
			// already holds the settings control's values; a fresh clone is used only if none was bound.
			if (_form == null)
				_form = (DataForm)_factory.GlobalSettingsTemplate.Clone();

			_factory.ClearTemplateCache();

			_form.Fields["EnableManagedRosters"].Value = EnableManagedCheckBox.Checked;
			_form.Fields["EnableUnmanagedRosters"].Value = EnableUnmanagedCheckBox.Checked;

			_factory.SetGlobalSettings(_form);
		}

		public override void OnCancel()
		{
			_factory.ClearTemplateCache();
			base.OnCancel ();
		}

		protected override void OnDataBind(EventArgs e)
		{
			base.OnDataBind (e);

			// The placeholder built in InitializeComponent is taken out and the factory's own
			// control is docked in its place. From then on, the field refers to the factory's
			// instance.
			this.UserManagerSettingsGroupBox.Controls.Remove(this.ManagedRosterGlobalSettingsControl);
			this.ManagedRosterGlobalSettingsControl = _factory.GlobalSettingsControl;
			this.ManagedRosterGlobalSettingsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.UserManagerSettingsGroupBox.Controls.Add(this.ManagedRosterGlobalSettingsControl);
			this.ManagedRosterGlobalSettingsControl.EnableApply += new ManagedRosterGlobalSettingsControlBase.EnableApplyEventHandler(this.EnableApply);
			Application.DoEvents();

			if (_factory.GlobalSettingsTemplate != null) 
			{
				_form = (DataForm)_factory.GlobalSettingsTemplate.Clone();

				// The casts require both fields to be BooleanField instances.
				this.EnableManagedCheckBox.Checked = ((BooleanField)_form.Fields["EnableManagedRosters"]).BoolValue;
				this.EnableUnmanagedCheckBox.Checked = ((BooleanField)_form.Fields["EnableUnmanagedRosters"]).BoolValue;
				
				this.ManagedRosterGlobalSettingsControl.DataBind(_form);
			}
			else 
			{
				// Without a template the whole page is disabled and _form stays null, so OnApply
				// falls back to cloning the template itself.
				this.Enabled = false;
			}
		}

		/// <summary>
		/// Both checkboxes share this handler. A toggle only enables Apply, and the form is not
		/// changed until OnApply.
		/// </summary>
		private void OnCheckChanged(object sender, EventArgs e)
		{
			EnableApply();
		}
	}
}
