using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Administration.Roles;
using Raldatro.DrareTro.Server.ServerCore;
using Xunit;

namespace AdminClient.Tests
{
    public class RolesAndPoliciesTests : AdminTest
    {
        public RolesAndPoliciesTests(AdminServer server) : base(server) { }

        static string[] Names(ListBox list)
        {
            return list.Items.Cast<object>().Select(r => r.ToString()).ToArray();
        }

        static string[] RolesOfPolicy(string policy)
        {
            return SessionManager.Instance.RolesForPolicy("localhost", policy);
        }

        /// <summary>Opens the policy's properties from the Policies list and acts on its page.</summary>
        static void PolicyProperties(ServerTreeNode server, string policy, Action<PropertyDialog, PolicyPropertyPage> act)
        {
            Control display;
            Ui.Select<PolicyTreeNode>(server, out display);
            var list = (PolicyList)display;
            ListView view = Ui.Find<ListView>(list);
            view.SelectedItems.Clear();
            // Single throws when the policy is not listed.
            view.Items.Cast<PolicyList.PolicyListViewItem>().Single(i => i.Policy.Name == policy).Selected = true;
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var page = Ui.Find<PolicyPropertyPage>(dialog);
                Ui.WaitBound(page);
                act(dialog, page);
                dialog.OKButton.PerformClick();
            });
            // Properties open straight from the list, and the list is awaited to rebind.
            Ui.Rebound(list, list.ShowPropertiesDialog);
        }

        [Fact]
        public void SecurityRoleIsCreatedAndListedAsBothKindsOfRoleThenDeleted()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);

            PolicyProperties(server, "users_create", (dialog, page) =>
            {
                // Each nested handler skips the dialog already open, so only the newly shown one
                // is taken.
                Ui.WhenShown<PropertyDialog>(select =>
                {
                    var roles = Ui.Find<RoleSelectPropertyPage>(select);
                    Ui.WaitBound(roles);
                    Ui.WhenShown<PropertyDialog>(create =>
                    {
                        var role = Ui.Find<RolePropertyPage>(create);
                        role.NameTextBox.Text = "Auditors";
                        role.DescriptionTextBox.Text = "Read the archive";
                        create.OKButton.PerformClick();
                    }, d => d.Text == "Role Properties" && d != select);
                    Ui.Named<Button>(roles, "NewRoleButton").PerformClick();
                    Assert.Contains("Auditors", Names(Ui.Named<ListBox>(roles, "RolesListBox")));
                    // Cancelling the selection leaves users_create unchanged; the role already
                    // exists from the inner dialog's OK.
                    select.CancelDialogButton.PerformClick();
                }, d => d != dialog);
                Ui.Named<Button>(page, "AddGroupButton").PerformClick();
            });

            var factory = new RoleFactory(server.Session);
            Assert.Contains("Auditors", factory.GetSecurityRoles().Cast<Role>().Select(r => r.Name));
            // A new security role is also listed among the distribution roles.
            Assert.Contains("Auditors", factory.GetDistributionRoles().Cast<Role>().Select(r => r.Name));

            // Deleted so the role does not outlast the test.
            factory.DeleteRole("Auditors");

            Assert.DoesNotContain("Auditors", new RoleFactory(server.Session).GetSecurityRoles().Cast<Role>().Select(r => r.Name));
            Ui.Close(form);
        }

        [Fact]
        public void PolicysRoleIsAddedAndRemoved()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            // The policy starts without roles, and the test leaves it that way.
            Assert.Empty(RolesOfPolicy("EnableLogging"));

            PolicyProperties(server, "EnableLogging", (dialog, page) =>
            {
                Ui.WhenShown<PropertyDialog>(select =>
                {
                    var roles = Ui.Find<RoleSelectPropertyPage>(select);
                    Ui.WaitBound(roles);
                    ListBox all = Ui.Named<ListBox>(roles, "RolesListBox");
                    all.SelectedItem = all.Items.Cast<object>().Single(r => r.ToString() == AdminServer.Role);
                    select.OKButton.PerformClick();
                }, d => d != dialog);
                Ui.Named<Button>(page, "AddGroupButton").PerformClick();
                Assert.Equal(new[] { AdminServer.Role }, Names(Ui.Named<ListBox>(page, "GroupListBox")));
            });
            Assert.Equal(new[] { AdminServer.Role }, RolesOfPolicy("EnableLogging"));

            var messages = new List<string>();
            PolicyProperties(server, "EnableLogging", (dialog, page) =>
            {
                ListBox listed = Ui.Named<ListBox>(page, "GroupListBox");
                // The one role added above is the only row.
                listed.SelectedIndex = 0;
                // Yes accepts the warning about leaving the policy without roles.
                Ui.AnswerMessage(messages, DialogResult.Yes);
                Ui.Named<Button>(page, "RemoveGroupButton").PerformClick();
                Assert.Empty(listed.Items);
            });
            // Only the opening of the warning is checked.
            Assert.StartsWith("Removing all roles from this policy will dramatically change its security behavior.", messages.Single());
            Assert.Empty(RolesOfPolicy("EnableLogging"));
            Ui.Close(form);
        }
    }
}
