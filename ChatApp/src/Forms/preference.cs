using System;
using System.Drawing;
using System.Windows.Forms;
using ChatApp.Controllers;
using ChatApp.Properties;
using ComponentFactory.Krypton.Toolkit;

namespace ChatApp
{
    /// <summary>
    /// The user's preferences: sign-in, auto-reply, translation and proxy settings.
    /// </summary>
    public class preference : KryptonForm
    {
        private readonly CheckBox autoLogin = new CheckBox();
        private readonly CheckBox remember = new CheckBox();
        private readonly CheckBox autoReply = new CheckBox();
        private readonly ComboBox autoReplyStatus = new ComboBox();
        private readonly TextBox autoReplyMessage = new TextBox();
        private readonly CheckBox translation = new CheckBox();
        private readonly TextBox proxyServer = new TextBox();
        private readonly TextBox proxyPort = new TextBox();
        private readonly TextBox proxyUser = new TextBox();
        private readonly TextBox proxyPassword = new TextBox();
        private readonly TKMessageBox tkMessageBox = new TKMessageBox();

        public preference()
        {
            Text = "Preferences";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 330);
            Settings s = Settings.Default;
            // y is the top of the next row; each helper moves it down 28.
            int y = 10;
            AddCheck(autoLogin, "Sign in automatically", s.IsAutomaticLogin, ref y);
            AddCheck(remember, "Remember password", s.RememberPassword, ref y);
            AddCheck(autoReply, "Reply automatically when I am", s.AutoReply, ref y);
            autoReplyStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            autoReplyStatus.Items.AddRange(new object[] { LoginState.Online, LoginState.Away, LoginState.Busy });
            // The saved value is clamped to the three entries, so -1 selects Online and 5 selects
            // Busy. Offline is never offered.
            autoReplyStatus.SelectedIndex = Math.Min(Math.Max(s.AutoReplyStatus, 0), 2);
            // y - 28 puts the combo box beside the auto-reply checkbox just added.
            autoReplyStatus.SetBounds(220, y - 28, 120, 22);
            autoReplyMessage.Text = s.AutoReplyMessage;
            AddRow("Reply", autoReplyMessage, ref y);
            AddCheck(translation, "Translate received messages automatically", s.AutomaticTranslation, ref y);
            proxyServer.Text = s.ProxyServer;
            AddRow("Proxy server", proxyServer, ref y);
            proxyPort.Text = s.ProxyPort;
            AddRow("Proxy port", proxyPort, ref y);
            proxyUser.Text = s.ProxyUsername;
            AddRow("Proxy user", proxyUser, ref y);
            proxyPassword.Text = s.ProxyPassword;
            proxyPassword.UseSystemPasswordChar = true;
            AddRow("Proxy password", proxyPassword, ref y);
            Button test = AddButton("Test proxy", 12, y + 10);
            test.Click += test_Click;
            Button save = AddButton("Save", 180, y + 10);
            save.Click += save_Click;
            Button cancel = AddButton("Cancel", 264, y + 10);
            cancel.DialogResult = DialogResult.Cancel;
            // Added on its own because no helper places it.
            Controls.Add(autoReplyStatus);
            AcceptButton = save;
            CancelButton = cancel;
        }

        private void AddCheck(CheckBox box, string text, bool value, ref int y)
        {
            box.Text = text;
            box.Checked = value;
            box.SetBounds(12, y, 200, 22);
            Controls.Add(box);
            y += 28;
        }

        private void AddRow(string text, TextBox box, ref int y)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(12, y + 3, 100, 20);
            box.SetBounds(120, y, 220, 22);
            Controls.Add(label);
            Controls.Add(box);
            y += 28;
        }

        private Button AddButton(string text, int x, int y)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(x, y, 76, 26);
            Controls.Add(button);
            return button;
        }

        private void test_Click(object sender, EventArgs e)
        {
            // Tests the values as typed, not the saved ones.
            bool ok = new WebServiceController().TestProxyConnectivity(proxyServer.Text, proxyPort.Text, proxyUser.Text, proxyPassword.Text);
            tkMessageBox.TKShowDialog(ok ? "The connection works." : "Unable to connect through this proxy.", "Proxy");
        }

        private void save_Click(object sender, EventArgs e)
        {
            Settings s = Settings.Default;
            s.IsAutomaticLogin = autoLogin.Checked;
            s.RememberPassword = remember.Checked;
            s.AutoReply = autoReply.Checked;
            // This stores the enum value, but loading reads it back as a list index. The two agree
            // only while Online, Away and Busy are 0, 1 and 2.
            s.AutoReplyStatus = (int)(LoginState)autoReplyStatus.SelectedItem;
            s.AutoReplyMessage = autoReplyMessage.Text;
            s.AutomaticTranslation = translation.Checked;
            s.ProxyServer = proxyServer.Text;
            s.ProxyPort = proxyPort.Text;
            s.ProxyUsername = proxyUser.Text;
            s.ProxyPassword = proxyPassword.Text;
            // Settings are written only here, so Cancel leaves everything saved before unchanged.
            s.Save();
            DialogResult = DialogResult.OK;
        }
    }
}
