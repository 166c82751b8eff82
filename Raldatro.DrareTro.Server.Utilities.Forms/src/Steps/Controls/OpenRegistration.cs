/*
 * Wizard step for three registration choices: open registration, user password change, and
 * redirecting registrations to another server whose name is checked as a domain. PreIntialize
 * loads the controls from InstallOptions.Configuration, the CheckedChanged handlers keep dependent
 * controls enabled or visible to match, and FillContext writes the four values back.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.Utilities.Install;
using Raldatro.CoreLib.StringPrep;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	public class OpenRegistration : InstallStepControl
	{
        private IContainer components;

		protected internal System.Windows.Forms.Label RedirectServerLabel;
		internal System.Windows.Forms.Label Label1;
		internal System.Windows.Forms.Label Label2;
		public TextBox RedirectServerName;
		internal System.Windows.Forms.Panel Panel3;
        public System.Windows.Forms.RadioButton RedirectYes;
        public System.Windows.Forms.RadioButton RedirectNo;
		internal System.Windows.Forms.Panel Panel2;
        public System.Windows.Forms.RadioButton ChangePasswordYes;
        public System.Windows.Forms.RadioButton ChangePasswordNo;
		internal System.Windows.Forms.Panel Panel4;
        public System.Windows.Forms.RadioButton OpenRegistrationNo;
        public System.Windows.Forms.RadioButton OpenRegistrationYes;
		protected internal System.Windows.Forms.Label Label3;

		public OpenRegistration()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            PrimaryHeading = "Open Registration";
            SecondaryHeading = "Configure Registration Options";

            // Validating can cancel to keep focus in the box on a bad name; Validated runs only
            // after a successful validation and clears the error.
            RedirectServerName.Validating += new CancelEventHandler(redirectServerName_Validating);
            RedirectServerName.Validated += new EventHandler(redirectServerName_Validated);
            // Only the Yes button is subscribed: checking No in the same panel unchecks Yes, which
            // raises this event too, so one handler covers both states.
            OpenRegistrationYes.CheckedChanged += new EventHandler(OpenRegistrationYes_CheckedChanged);
            RedirectYes.CheckedChanged += new EventHandler(RedirectYes_CheckedChanged);
            RedirectNo.CheckedChanged += new EventHandler(RedirectNo_CheckedChanged);
		}

        #region Event Handlers

        private void redirectServerName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // An empty or whitespace-only name passes, so the box may be left blank; only
            // non-blank text goes through the domain check.
            if (RedirectServerName.Text.Trim().Equals(String.Empty))
                return;

            try
            {
                // The normalized result is discarded; the call is used only for the
                // StringPrepException it throws on an invalid domain.
                JabberID.NormalizeDomain(RedirectServerName.Text);
            }
            catch (StringPrepException)
            {
                e.Cancel = true;
                RedirectServerName.Select(0, RedirectServerName.Text.Length);
                InstallStepErrorProvider.SetError(RedirectServerName, "Invalid Server Name");
            }
        }

        private void redirectServerName_Validated(object sender, EventArgs e)
        {
            InstallStepErrorProvider.SetError(RedirectServerName, String.Empty);
        }

        private void OpenRegistrationYes_CheckedChanged(object sender, EventArgs e)
        {
            // The password-change group is enabled only while open registration is on, and the
            // redirect group only while it is off.
            ChangePasswordYes.Enabled = OpenRegistrationYes.Checked;
            ChangePasswordNo.Enabled = OpenRegistrationYes.Checked;
            
            RedirectYes.Enabled = !OpenRegistrationYes.Checked;
            RedirectNo.Enabled = !OpenRegistrationYes.Checked;
        }

        private void RedirectYes_CheckedChanged(object sender, EventArgs e)
        {
            RedirectServerLabel.Visible = RedirectYes.Checked;
            RedirectServerName.Visible = RedirectYes.Checked;
            // Enabled is set only here; the No handler changes visibility alone, and this handler
            // also fires when Yes becomes unchecked.
            RedirectServerName.Enabled = RedirectYes.Checked;
        }

        private void RedirectNo_CheckedChanged(object sender, EventArgs e)
        {
            RedirectServerLabel.Visible = RedirectYes.Checked;
            RedirectServerName.Visible = RedirectYes.Checked;
        }

        #endregion

        #region InstallStepControl Members   

        public override void PreIntialize(InstallOptions options)
        {
            // Only the DrareTro user manager lets these options be turned on; any other manager
            // forces both to No and disables the Yes buttons.
            if (options.Configuration.UserManager == UserManagerEnum.DrareTro)
            {
                OpenRegistrationYes.Enabled = true;
                ChangePasswordYes.Enabled = true;

                // Setting Checked raises CheckedChanged only when the value changes, so the
                // handler above re-derives the password and redirect enabled states only on a real
                // change.
                OpenRegistrationYes.Checked = options.Configuration.OpenRegistration;
                OpenRegistrationNo.Checked = !options.Configuration.OpenRegistration;
                ChangePasswordYes.Checked = options.Configuration.OpenRegistrationChangePassword;
                ChangePasswordNo.Checked = !options.Configuration.OpenRegistrationChangePassword;
            }
            else
            {
                OpenRegistrationYes.Checked = false;
                OpenRegistrationNo.Checked = true;
                ChangePasswordYes.Checked = false;
                ChangePasswordNo.Checked = true;

                OpenRegistrationYes.Enabled = false;
                ChangePasswordYes.Enabled = false;
            }

            // Only RedirectYes is assigned; setting it true unchecks RedirectNo in the same panel
            // and runs RedirectYes_CheckedChanged, which shows and enables the name box.
            RedirectYes.Checked = options.Configuration.OpenRegistrationRedirect;
            RedirectServerName.Text = options.Configuration.OpenRegistrationRedirectTarget;
        }


        /// <summary>
        /// Copies the control states straight back; the redirect target is stored even when
        /// redirect is off, and disabled buttons still give their checked state.
        /// </summary>
        public override void FillContext(InstallOptions options)
        {
            options.Configuration.OpenRegistration = OpenRegistrationYes.Checked;
            options.Configuration.OpenRegistrationChangePassword = ChangePasswordYes.Checked;
            options.Configuration.OpenRegistrationRedirect = RedirectYes.Checked;
            options.Configuration.OpenRegistrationRedirectTarget = RedirectServerName.Text;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Generated Windows Forms Designer Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.RedirectServerLabel = new System.Windows.Forms.Label();
			this.Label1 = new System.Windows.Forms.Label();
			this.Label2 = new System.Windows.Forms.Label();
			this.RedirectServerName = new System.Windows.Forms.TextBox();
			this.Panel3 = new System.Windows.Forms.Panel();
			this.RedirectYes = new System.Windows.Forms.RadioButton();
			this.RedirectNo = new System.Windows.Forms.RadioButton();
			this.Panel2 = new System.Windows.Forms.Panel();
			this.ChangePasswordYes = new System.Windows.Forms.RadioButton();
			this.ChangePasswordNo = new System.Windows.Forms.RadioButton();
			this.Panel4 = new System.Windows.Forms.Panel();
			this.OpenRegistrationNo = new System.Windows.Forms.RadioButton();
			this.OpenRegistrationYes = new System.Windows.Forms.RadioButton();
			this.Label3 = new System.Windows.Forms.Label();
			this.Panel3.SuspendLayout();
			this.Panel2.SuspendLayout();
			this.Panel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// RedirectServerLabel
			// 
			this.RedirectServerLabel.AutoSize = true;
			this.RedirectServerLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.RedirectServerLabel.Location = new System.Drawing.Point(39, 218);
			this.RedirectServerLabel.Name = "RedirectServerLabel";
			this.RedirectServerLabel.Size = new System.Drawing.Size(426, 13);
			this.RedirectServerLabel.TabIndex = 30;
			this.RedirectServerLabel.Text = "Please enter the address of the destination XMPP server that will handle the regi" +
				"strations.";
			// 
			// Label1
			// 
			this.Label1.AutoSize = true;
			this.Label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Label1.Location = new System.Drawing.Point(39, 10);
			this.Label1.Name = "Label1";
			this.Label1.Size = new System.Drawing.Size(300, 13);
			this.Label1.TabIndex = 32;
			this.Label1.Text = "Should DrareTro Server allow open registration for new users?";
			// 
			// Label2
			// 
			this.Label2.AutoSize = true;
			this.Label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Label2.Location = new System.Drawing.Point(39, 74);
			this.Label2.Name = "Label2";
			this.Label2.Size = new System.Drawing.Size(308, 13);
			this.Label2.TabIndex = 29;
			this.Label2.Text = "Should DrareTro Server allow users to change their passwords?";
			// 
			// RedirectServerName
			// 
			this.RedirectServerName.Enabled = false;
			this.RedirectServerName.Location = new System.Drawing.Point(71, 234);
			this.RedirectServerName.Name = "RedirectServerName";
			this.RedirectServerName.Size = new System.Drawing.Size(160, 20);
			this.RedirectServerName.TabIndex = 31;
			this.RedirectServerName.Text = "jabber.org";
			// 
			// Panel3
			// 
			this.Panel3.Controls.Add(this.RedirectYes);
			this.Panel3.Controls.Add(this.RedirectNo);
			this.Panel3.Location = new System.Drawing.Point(47, 170);
			this.Panel3.Name = "Panel3";
			this.Panel3.Size = new System.Drawing.Size(304, 40);
			this.Panel3.TabIndex = 35;
			// 
			// RedirectYes
			// 
			this.RedirectYes.Enabled = false;
			this.RedirectYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.RedirectYes.Location = new System.Drawing.Point(24, 8);
			this.RedirectYes.Name = "RedirectYes";
			this.RedirectYes.Size = new System.Drawing.Size(48, 24);
			this.RedirectYes.TabIndex = 1;
			this.RedirectYes.Text = "Yes";
			// 
			// RedirectNo
			// 
			this.RedirectNo.Checked = true;
			this.RedirectNo.Enabled = false;
			this.RedirectNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.RedirectNo.Location = new System.Drawing.Point(112, 8);
			this.RedirectNo.Name = "RedirectNo";
			this.RedirectNo.Size = new System.Drawing.Size(48, 24);
			this.RedirectNo.TabIndex = 0;
			this.RedirectNo.TabStop = true;
			this.RedirectNo.Text = "No";
			// 
			// Panel2
			// 
			this.Panel2.Controls.Add(this.ChangePasswordYes);
			this.Panel2.Controls.Add(this.ChangePasswordNo);
			this.Panel2.Location = new System.Drawing.Point(47, 90);
			this.Panel2.Name = "Panel2";
			this.Panel2.Size = new System.Drawing.Size(304, 40);
			this.Panel2.TabIndex = 34;
			// 
			// ChangePasswordYes
			// 
			this.ChangePasswordYes.Checked = true;
			this.ChangePasswordYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ChangePasswordYes.Location = new System.Drawing.Point(24, 8);
			this.ChangePasswordYes.Name = "ChangePasswordYes";
			this.ChangePasswordYes.Size = new System.Drawing.Size(48, 24);
			this.ChangePasswordYes.TabIndex = 1;
			this.ChangePasswordYes.TabStop = true;
			this.ChangePasswordYes.Text = "Yes";
			// 
			// ChangePasswordNo
			// 
			this.ChangePasswordNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ChangePasswordNo.Location = new System.Drawing.Point(112, 8);
			this.ChangePasswordNo.Name = "ChangePasswordNo";
			this.ChangePasswordNo.Size = new System.Drawing.Size(48, 24);
			this.ChangePasswordNo.TabIndex = 0;
			this.ChangePasswordNo.Text = "No";
			// 
			// Panel4
			// 
			this.Panel4.Controls.Add(this.OpenRegistrationNo);
			this.Panel4.Controls.Add(this.OpenRegistrationYes);
			this.Panel4.Location = new System.Drawing.Point(47, 26);
			this.Panel4.Name = "Panel4";
			this.Panel4.Size = new System.Drawing.Size(304, 40);
			this.Panel4.TabIndex = 33;
			// 
			// OpenRegistrationNo
			// 
			this.OpenRegistrationNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OpenRegistrationNo.Location = new System.Drawing.Point(112, 8);
			this.OpenRegistrationNo.Name = "OpenRegistrationNo";
			this.OpenRegistrationNo.Size = new System.Drawing.Size(56, 24);
			this.OpenRegistrationNo.TabIndex = 8;
			this.OpenRegistrationNo.Text = "No";
			// 
			// OpenRegistrationYes
			// 
			this.OpenRegistrationYes.Checked = true;
			this.OpenRegistrationYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OpenRegistrationYes.Location = new System.Drawing.Point(24, 8);
			this.OpenRegistrationYes.Name = "OpenRegistrationYes";
			this.OpenRegistrationYes.Size = new System.Drawing.Size(56, 24);
			this.OpenRegistrationYes.TabIndex = 7;
			this.OpenRegistrationYes.TabStop = true;
			this.OpenRegistrationYes.Text = "Yes";
			// 
			// Label3
			// 
			this.Label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Label3.Location = new System.Drawing.Point(39, 138);
			this.Label3.Name = "Label3";
			this.Label3.Size = new System.Drawing.Size(408, 32);
			this.Label3.TabIndex = 28;
			this.Label3.Text = "Should DrareTro Server redirect registration requests to a server that supports op" +
				"en registration?";
			// 
			// OpenRegistration
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.RedirectServerLabel);
			this.Controls.Add(this.Label1);
			this.Controls.Add(this.Label2);
			this.Controls.Add(this.RedirectServerName);
			this.Controls.Add(this.Panel3);
			this.Controls.Add(this.Panel2);
			this.Controls.Add(this.Panel4);
			this.Controls.Add(this.Label3);
			this.Name = "OpenRegistration";
			this.Size = new System.Drawing.Size(504, 264);
			this.Panel3.ResumeLayout(false);
			this.Panel2.ResumeLayout(false);
			this.Panel4.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion
    }
}
