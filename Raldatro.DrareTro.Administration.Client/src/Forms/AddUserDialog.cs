using System;
using System.Drawing;
using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Administration.Users;

namespace Raldatro.DrareTro.Administration.Client.Forms
{
    /// <summary>
    /// Asks for users by name, separated by ';' or new lines (a name without '@' being on the
    /// connection's domain), checks each with the caller's rule and looks it up on the server.
    /// </summary>
    public class AddUserDialog : GradientForm
    {
        /// <summary>
        /// Returning false rejects the user. The message is shown and the dialog stays open.
        /// </summary>
        public delegate bool UserValidationMethod(JabberID user, out string message);

        private Session _connection;
        private Users.Users _usersToAdd = new Users.Users();
        internal TextBox UsersTextBox = new TextBox();

        /// <summary>
        /// This is optional. When it is null, every parsed name goes straight to the server lookup.
        /// </summary>
        public UserValidationMethod CustomUserValidationMethod;

        public AddUserDialog(Session connection)
        {
            _connection = connection;
            Text = "Add Users";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 200);
            UsersTextBox.Multiline = true;
            UsersTextBox.ScrollBars = ScrollBars.Vertical;
            UsersTextBox.SetBounds(12, 30, 336, 124);
            Button ok = new Button { Text = "&OK", Bounds = new Rectangle(192, 166, 75, 23) };
            Button cancel = new Button { Text = "&Cancel", Bounds = new Rectangle(273, 166, 75, 23), DialogResult = DialogResult.Cancel };
            ok.Click += onOkClick;
            Controls.AddRange(new Control[] {
                new Label { Text = "Users (separate names with ';'):", Bounds = new Rectangle(12, 9, 336, 18), BackColor = Color.Transparent },
                UsersTextBox, ok, cancel });
            CancelButton = cancel;
        }

        public Users.Users UsersToAdd
        {
            get { return _usersToAdd; }
        }

        private void onOkClick(object sender, EventArgs e)
        {
            UserFactory factory = new UserFactory(_connection);
            Users.Users users = new Users.Users();
            try
            {
                // Line breaks also separate names, so one name per line works. RemoveEmptyEntries
                // drops the empty piece between '\r' and '\n'.
                foreach (string name in UsersTextBox.Text.Split(new char[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Pieces made only of spaces survive the split and are skipped here.
                    if (name.Trim().Length == 0) continue;
                    // A name containing '@' is parsed as a full JID. Otherwise it gets the
                    // connection's domain and an empty resource, so "alice" becomes alice on that
                    // domain.
                    JabberID jid = name.Contains("@") ? new JabberID(name.Trim()) : new JabberID(name.Trim(), _connection.Domain, string.Empty);
                    string message;
                    if (CustomUserValidationMethod != null && !CustomUserValidationMethod(jid, out message))
                    {
                        MessageBox.Show(this, message, Text);
                        // One rejected or unknown name aborts the whole batch and keeps the dialog
                        // open, and none of the users are added.
                        return;
                    }
                    User user = factory.GetUser(jid);
                    if (user == null)
                    {
                        MessageBox.Show(this, string.Format("The user '{0}' could not be found.", jid), Text);
                        return;
                    }
                    users.Add(user);
                }
            }
            catch (Exception ex)
            {
                MessageHandler.ShowError(this, "Unable to check the users.", ex);
                return;
            }
            // UsersToAdd is replaced only after every name has passed. Empty text gives an empty
            // list and still closes with OK.
            _usersToAdd = users;
            DialogResult = DialogResult.OK;
        }
    }
}
