using System;
using System.Drawing;
using System.Windows.Forms;

namespace Raldatro.DrareTro.Administration.Client.Forms
{
    /// <summary>
    /// Asks for a new password twice; OK closes only when both entries match.
    /// </summary>
    public class ResetPassword : GradientForm
    {
        /// <summary>
        /// Both boxes are internal for the tests assembly.
        /// </summary>
        internal TextBox PasswordTextBox = new TextBox();
        internal TextBox ConfirmTextBox = new TextBox();

        public ResetPassword()
        {
            Text = "Set Password";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 120);
            // Both entries are masked.
            PasswordTextBox.UseSystemPasswordChar = ConfirmTextBox.UseSystemPasswordChar = true;
            PasswordTextBox.SetBounds(120, 12, 168, 20);
            ConfirmTextBox.SetBounds(120, 42, 168, 20);
            Button ok = new Button { Text = "&OK", Bounds = new Rectangle(132, 84, 75, 23) };
            Button cancel = new Button { Text = "&Cancel", Bounds = new Rectangle(213, 84, 75, 23), DialogResult = DialogResult.Cancel };
            ok.Click += onOkClick;
            Controls.AddRange(new Control[] {
                new Label { Text = "New password:", Bounds = new Rectangle(12, 15, 105, 20), BackColor = Color.Transparent },
                new Label { Text = "Confirm password:", Bounds = new Rectangle(12, 45, 105, 20), BackColor = Color.Transparent },
                PasswordTextBox, ConfirmTextBox, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Holds whatever was typed, even after Cancel; read it only after OK.
        /// </summary>
        public string Password
        {
            get { return PasswordTextBox.Text; }
        }

        private void onOkClick(object sender, EventArgs e)
        {
            // The comparison is exact and case-sensitive; two empty entries match and are
            // accepted.
            if (PasswordTextBox.Text != ConfirmTextBox.Text)
            {
                MessageBox.Show(this, "The passwords do not match.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }
    }
}
