using System;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ChatApp
{
    /// <summary>
    /// Last step of the first start: the member's user name and password, used for the first login.
    /// </summary>
    public class Finish : KryptonForm
    {
        private readonly TextBox userName = new TextBox();
        private readonly TextBox password = new TextBox();

        public Finish()
        {
            Text = "TordaVel Setup";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 130);
            Label userLabel = new Label();
            userLabel.Text = "Username/Email";
            userLabel.SetBounds(12, 15, 100, 20);
            userName.SetBounds(120, 12, 188, 22);
            Label passwordLabel = new Label();
            passwordLabel.Text = "Password";
            passwordLabel.SetBounds(12, 47, 100, 20);
            password.SetBounds(120, 44, 188, 22);
            password.UseSystemPasswordChar = true;
            Button finish = new Button();
            finish.Text = "Finish";
            finish.SetBounds(232, 92, 76, 26);
            finish.Click += finish_Click;
            Controls.AddRange(new Control[] { userLabel, userName, passwordLabel, password, finish });
            // Enter presses Finish.
            AcceptButton = finish;
        }

        private void finish_Click(object sender, EventArgs e)
        {
            // The user name is trimmed. The password is kept exactly as typed, since spaces may
            // belong to it.
            AppController.Instance.Username = userName.Text.Trim();
            AppController.Instance.Password = password.Text;
            // Setting DialogResult closes the dialog and hands OK to whoever showed it.
            DialogResult = DialogResult.OK;
        }
    }
}
