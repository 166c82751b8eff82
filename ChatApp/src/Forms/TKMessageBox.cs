using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ChatApp
{
    /// <summary>
    /// The client's message box, in the client's own window style.
    /// </summary>
    public class TKMessageBox
    {
        public DialogResult TKShowDialog(string message, string caption)
        {
            return TKShowDialog(message, caption, MessageBoxButtons.OK);
        }

        /// <summary>
        /// With modal false the box is shown and the call returns at once with None.
        /// </summary>
        public DialogResult TKShowDialog(string message, string caption, bool modal)
        {
            // The modal path always shows OK only.
            if (modal)
                return TKShowDialog(message, caption);
            Build(message, caption, MessageBoxButtons.OK).Show();
            return DialogResult.None;
        }

        public DialogResult TKShowDialog(string message, string caption, MessageBoxButtons buttons)
        {
            // A form shown with ShowDialog is not disposed when it closes, so using disposes it
            // here.
            using (Form form = Build(message, caption, buttons))
                return form.ShowDialog();
        }

        private static Form Build(string message, string caption, MessageBoxButtons buttons)
        {
            KryptonForm form = new KryptonForm();
            form.Name = "TKMessageBox";
            form.Text = caption;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MaximizeBox = form.MinimizeBox = false;
            form.ClientSize = new Size(340, 130);
            Label label = new Label();
            label.Text = message;
            label.SetBounds(12, 12, 316, 70);
            form.Controls.Add(label);
            // OKCancel and YesNo get two buttons. Any other value gets a single OK.
            DialogResult[] results = buttons == MessageBoxButtons.OKCancel ? new[] { DialogResult.OK, DialogResult.Cancel }
                : buttons == MessageBoxButtons.YesNo ? new[] { DialogResult.Yes, DialogResult.No } : new[] { DialogResult.OK };
            for (int i = 0; i < results.Length; i++)
            {
                Button button = new Button();
                button.Text = results[i].ToString();
                button.DialogResult = results[i];
                // Buttons are right-aligned: the last one sits at x 252 and each earlier one 84
                // further left. Two buttons sit at 168 and 252.
                button.SetBounds(252 - 84 * (results.Length - 1 - i), 94, 76, 26);
                form.Controls.Add(button);
                // Enter presses the first button. CancelButton is overwritten on each pass, so Esc
                // presses the last one; a lone OK button gets both.
                if (i == 0)
                    form.AcceptButton = button;
                form.CancelButton = button;
            }
            return form;
        }
    }
}
