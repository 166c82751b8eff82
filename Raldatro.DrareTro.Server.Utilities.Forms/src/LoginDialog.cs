using System.Windows.Forms;
using Raldatro.DrareTro.Server.Utilities.Commands;

namespace Raldatro.DrareTro.Server.Utilities.Forms
{
	/// <summary>
	/// Asks for a user name and password.
	/// </summary>
	public class LoginDialog : Form, ILoginDialog
	{
		private readonly TextBox txtUsername = new TextBox { Left = 100, Top = 12, Width = 180 };
		private readonly TextBox txtPassword = new TextBox { Left = 100, Top = 40, Width = 180, PasswordChar = '*' };

		public LoginDialog()
		{
			Text = "Login";
			ClientSize = new System.Drawing.Size(296, 104);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			// Each button's DialogResult closes the form with that result. AcceptButton and
			// CancelButton tie Enter and Escape to them.
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 124, Top = 70 };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 205, Top = 70 };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] {
				new Label { Text = "User name:", Left = 8, Top = 15, AutoSize = true }, txtUsername,
				new Label { Text = "Password:", Left = 8, Top = 43, AutoSize = true }, txtPassword, ok, cancel });
		}

		public string Username
		{
			get { return txtUsername.Text; }
			set { txtUsername.Text = value; }
		}

		public string Password
		{
			get { return txtPassword.Text; }
			set { txtPassword.Text = value; }
		}

		/// <summary>
		/// Explicit implementation, so Form.ShowDialog stays as it is. The WinForms result is
		/// mapped to the toolkit's result type.
		/// </summary>
		UserMessageResult IDialog.ShowDialog()
		{
			return WinformsToolkit.ConvertDialogResult(ShowDialog());
		}
	}
}
