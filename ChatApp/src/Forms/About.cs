using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ChatApp
{
    public class About : KryptonForm
    {
        public About()
        {
            Text = "About TordaVel";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 120);
            Label label = new Label();
            label.Text = "TordaVel Messenger\nVersion " + Application.ProductVersion + "\n\u00a9 RalviRel";
            label.SetBounds(12, 12, 276, 60);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(212, 82, 76, 26);
            Controls.AddRange(new Control[] { label, ok });
            // OK serves as both accept and cancel button, so Enter and Escape each close the
            // dialog with DialogResult.OK.
            AcceptButton = CancelButton = ok;
        }
    }
}
