using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Administration.Users;
using Xunit;

namespace AdminClient.Tests
{
    public class UsersTests : AdminTest
    {
        public UsersTests(AdminServer server) : base(server) { }

        static string[] Listed(UserList list)
        {
            // Only the items of the page shown now.
            return list.UsersListView.Items.Cast<UserListViewItem>().Select(i => i.User.JabberID.UserName).ToArray();
        }

        [Fact]
        public void UsersAreListedAPageAtATime()
        {
            // Names run from pageuser00 to pageuser29. Thirty is more than the 25 shown per page,
            // so a second page must exist.
            for (int i = 0; i < 30; i++)
                AdminServer.CreateUser("pageuser" + i.ToString("00"), "pw");
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Control display;
            Ui.Select<UsersTreeNode>(server, out display);
            var list = (UserList)display;

            string[] first = Listed(list);
            Assert.Equal(25, first.Length);
            Assert.Equal("Page 1", list.ActivePageLabel.Text);
            Assert.True(list.NextPageButton.Enabled);

            // Waits for the list to bind again after the click, so the page read next is the new
            // one.
            Ui.Rebound(list, list.NextPageButton.PerformClick);

            string[] second = Listed(list);
            Assert.Equal("Page 2", list.ActivePageLabel.Text);
            // No user appears on both pages.
            Assert.Empty(first.Intersect(second));
            Assert.Contains("pageuser29", first.Concat(second));
            // The second page is the last.
            Assert.False(list.NextPageButton.Enabled);
            Ui.Close(form);
        }
    
        static UserListViewItem Select(UserList list, string name)
        {
            // Cleared first, so this user is the only one selected.
            list.UsersListView.SelectedItems.Clear();
            UserListViewItem item = list.UsersListView.Items.Cast<UserListViewItem>().Single(i => i.User.JabberID.UserName == name);
            item.Selected = true;
            return item;
        }

        /// <summary>Clicks New on the list and answers the user dialog with the name and password.</summary>
        static void NewUser(UserList list, string name, string password)
        {
            // Armed before New is clicked, because the user dialog is modal.
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var page = Ui.Find<UserPropertyPage>(dialog);
                Ui.Named<TextBox>(page, "UserNameTextBox").Text = name;
                Ui.Named<TextBox>(page, "PasswordTextBox").Text = password;
                Ui.Named<TextBox>(page, "ConfirmTextBox").Text = password;
                dialog.OKButton.PerformClick();
            });
            Ui.Click(list.FindForm(), "&New");
        }

        [Fact]
        public void NewUserIsCreatedADuplicateRefusedAndTheUserDeleted()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Control display;
            Ui.Select<UsersTreeNode>(server, out display);
            var list = (UserList)display;

            NewUser(list, "newuser", "new-pw");

            Assert.Contains("newuser", Listed(list));
            // Logging in proves the account exists with this password; a failed login throws.
            Server.Server.Login("newuser", "new-pw").Dispose();

            var messages = new List<string>();
            // A refused duplicate shows two messages in turn.
            Ui.AnswerMessage(messages, count: 2);
            NewUser(list, "newuser", "other-pw");
            Assert.Equal(new[] { "Unable to create user: 'newuser' for reason 'User Already Exists'", "Unable to Create New User" }, messages);
            // Exactly one "newuser" is listed after the refusal.
            Assert.Single(Listed(list), "newuser");

            Select(list, "newuser");
            messages.Clear();
            Ui.AnswerMessage(messages, DialogResult.Yes);
            Ui.Click(form, "&Delete");

            Assert.Equal(new[] { "Are you sure you wish to delete the user 'newuser@localhost'?" }, messages);
            Assert.DoesNotContain("newuser", Listed(list));
            // The deleted account can no longer log in.
            Assert.ThrowsAny<Exception>(() => Server.Server.Login("newuser", "new-pw"));
            Ui.Close(form);
        }
    
        [Fact]
        public void PasswordIsResetAndARoleAddedAndRemovedInTheUsersProperties()
        {
            AdminServer.CreateUser("roleuser", "old-pw");
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Control display;
            Ui.Select<UsersTreeNode>(server, out display);
            var list = (UserList)display;
            Select(list, "roleuser");

            Ui.WhenShown<ResetPassword>(dialog =>
            {
                dialog.PasswordTextBox.Text = dialog.ConfirmTextBox.Text = "reset-pw";
                Ui.Find<Button>(dialog, b => b.Text == "&OK").PerformClick();
            });
            Ui.Click(form, "Reset &Password");
            Server.Server.Login("roleuser", "reset-pw").Dispose();

            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var user = Ui.Find<UserPropertyPage>(dialog);
                var roles = Ui.Show(Ui.Find<UserRolesPropertyPage>(dialog));
                Ui.WaitBound(roles);
                Assert.Equal("roleuser", Ui.Named<TextBox>(user, "UserNameTextBox").Text);
                var listed = Ui.Named<ListBox>(roles, "UserRolesListBox");
                Func<string[]> shown = () => listed.Items.Cast<object>().Select(r => r.ToString()).ToArray();
                Assert.Equal(new[] { "All DrareTro Users" }, shown());

                // The condition skips the properties dialog that is already open, so only the new
                // role-select dialog is answered.
                Ui.WhenShown<PropertyDialog>(select =>
                {
                    var page = Ui.Find<RoleSelectPropertyPage>(select);
                    Ui.WaitBound(page);
                    var all = Ui.Named<ListBox>(page, "RolesListBox");
                    all.SelectedItem = all.Items.Cast<object>().Single(r => r.ToString() == AdminServer.Role);
                    select.OKButton.PerformClick();
                }, d => d != dialog);
                Ui.Named<Button>(roles, "AddRoleButton").PerformClick();
                // The added role is listed before the existing one.
                Assert.Equal(new[] { AdminServer.Role, "All DrareTro Users" }, shown());
                // The server's stored roles change at once, before the properties dialog is
                // confirmed.
                Assert.Equal(new[] { AdminServer.Role }, RolesOf("roleuser"));

                var messages = new List<string>();
                Ui.AnswerMessage(messages, DialogResult.Yes);
                // Index 0 is the role just added.
                listed.SelectedIndex = 0;
                Ui.Named<Button>(roles, "RemoveRoleButton").PerformClick();
                Assert.Equal(new[] { "Are you sure you want to delete the selected roles?" }, messages);
                Assert.Equal(new[] { "All DrareTro Users" }, shown());
                Assert.Empty(RolesOf("roleuser"));
                dialog.OKButton.PerformClick();
            });
            // Blocks until the properties dialog closes; all answers are armed above.
            list.ShowPropertiesDialog();
            Ui.Close(form);
        }

        static string[] RolesOf(string user)
        {
            var jid = new Raldatro.DrareTro.Base.JabberID(user, "localhost", string.Empty);
            // Each user-role row is mapped to its role name through its RoleTypeID, with one query
            // per role.
            return Raldatro.DrareTro.Server.ServerCore.Data.XMPPUserRoles.ReadXMPPUserRolesByUserJID(jid.ToString()).Tables[0].Rows
                .Cast<System.Data.DataRow>().Select(r => Raldatro.DrareTro.Server.ServerCore.Data.Types.ReadRoleTypeByID(Convert.ToInt32(r["RoleTypeID"])).Tables[0].Rows[0]["RoleTypeName"].ToString()).ToArray();
        }
    }
}
