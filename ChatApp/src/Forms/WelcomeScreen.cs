using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ChatApp
{
    /// <summary>
    /// First start: greets the user; Next answers Yes, Cancel No.
    /// </summary>
    public class WelcomeScreen : KryptonForm
    {
        public WelcomeScreen()
        {
            Text = "Welcome to TordaVel";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 150);
            Label label = new Label();
            label.Text = "Welcome to TordaVel, the instant messenger of the RalviRel members. Click Next to set up your account.";
            label.SetBounds(12, 12, 336, 80);
            Button next = new Button();
            next.Text = "Next";
            // The caller reads Yes to go on and No to stop.
            next.DialogResult = DialogResult.Yes;
            next.SetBounds(188, 112, 76, 26);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.No;
            cancel.SetBounds(272, 112, 76, 26);
            Controls.AddRange(new Control[] { label, next, cancel });
            AcceptButton = next;
            // Esc answers No, the same as Cancel.
            CancelButton = cancel;
        }
    }
}
