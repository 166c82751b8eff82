using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Xunit;

namespace AdminClient.Tests
{
    public class ManagedRostersTests : AdminTest
    {
        public ManagedRostersTests(AdminServer server) : base(server) { }

        static ListView RosterView(ManagedRosterList list)
        {
            return Ui.Find<ListView>(list);
        }

        static string[] Listed(ManagedRosterList list)
        {
            return RosterView(list).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        static ManagedRosterList Rosters(ServerTreeNode server)
        {
            Control display;
            Ui.Select<ManagedRostersTreeNode>(server, out display);
            return (ManagedRosterList)display;
        }

        /// <summary>Creates a roster with the list's New button, as a user fills its properties.</summary>
        static void NewRoster(ManagedRosterList list, string displayName)
        {
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var page = Ui.Find<ManagedRosterPropertyPage>(dialog);
                Ui.WaitBound(page);
                Ui.Named<TextBox>(page, "DisplayNameTextBox").Text = displayName;
                Ui.Named<TextBox>(page, "DescriptionTextBox").Text = "A roster for " + displayName;
                dialog.OKButton.PerformClick();
            });
            Ui.Rebound(list, () => Ui.Click(list.FindForm(), "&New"));
        }

        static void Select(ManagedRosterList list, string displayName)
        {
            ListView view = RosterView(list);
            view.SelectedItems.Clear();
            view.Items.Cast<ListViewItem>().Single(i => i.Text == displayName).Selected = true;
        }

        static bool GroupExists(string jid)
        {
            return ManagedGroups.ReadManagedGroupByManagedGroupJID(jid).Tables[0].Rows.Count > 0;
        }

        [Fact]
        public void RosterIsCreatedListedAndDeleted()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            ManagedRosterList list = Rosters(server);

            NewRoster(list, "Sales Team");

            Assert.Contains("Sales Team", Listed(list));
            Assert.True(GroupExists("salesteam@localhost"));

            Select(list, "Sales Team");
            var messages = new List<string>();
            Ui.AnswerMessage(messages, DialogResult.Yes);
            Ui.Rebound(list, () => Ui.Click(form, "&Delete"));

            Assert.Equal(new[] { "Are you sure you want to delete the roster: 'Sales Team (salesteam@localhost)' ?" }, messages);
            Assert.DoesNotContain("Sales Team", Listed(list));
            Assert.False(GroupExists("salesteam@localhost"));
            Ui.Close(form);
        }
    
        [Fact]
        public void RosterTreeShowsAFailedRosterRequestAsAnError()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Rosters(server);
            var factory = server.Nodes.OfType<ManagedRostersTreeNode>().Single().ManagedRosterFactory;
            using (var window = new Form())
            {
                var tree = new RosterTreeView();
                window.Controls.Add(tree);
                window.Show();
                var messages = new List<string>();
                Ui.AnswerMessage(messages);

                // A bind with no roster fails at once; the bind after it still runs.
                Assert.Throws<NullReferenceException>(() => tree.DataBindAsync(null));

                // The server answers a roster request to an address that is no managed roster with an error.
                tree.DataBindAsync(new Raldatro.DrareTro.Administration.ManagedRosters.ManagedRoster(factory, new Raldatro.DrareTro.Base.JabberID("nosuchroster@localhost")));

                Assert.True(Ui.Pump(() => messages.Count > 0));
                Assert.Equal(new[] { "Unable to get the roster." }, messages);
            }
            Ui.Close(form);
        }

        [Fact]
        public void RosterPermissionsReadAfterAPermissionCheckAreTheServers()
        {
            using (var admin = Server.Server.Login(AdminServer.Admin, AdminServer.Password, "permissions"))
            {
                var factory = new Raldatro.DrareTro.Administration.ManagedRosters.ManagedRosterFactory(admin);
                factory.CheckPermissions();
                Assert.True(factory.CanCreateManagedRosters && factory.CanModifyManagedRosters && factory.CanDeleteManagedRosters);
            }
        }

        /// <summary>Answers the Add Users dialog with the user's name.</summary>
        static void AddUser(string name)
        {
            Ui.WhenShown<AddUserDialog>(dialog =>
            {
                dialog.UsersTextBox.Text = name;
                Ui.Find<Button>(dialog, b => b.Text == "&OK").PerformClick();
            });
        }

        /// <summary>Answers the role choice with the role checked.</summary>
        static void AddRole(string role)
        {
            Ui.WhenShown<Form>(dialog =>
            {
                var roles = Ui.Find<CheckedListBox>(dialog);
                roles.SetItemChecked(roles.Items.Cast<object>().ToList().FindIndex(r => r.ToString() == role), true);
                Ui.Find<Button>(dialog, b => b.Text == "OK").PerformClick();
            }, f => f.Text == "Add Member Roles" || f.Text == "Add Owner Roles");
        }

        /// <summary>The rows' text in the Roster tab's list view, as the user reads them.</summary>
        static string[] Members(ManagedRosterMembersViewer viewer)
        {
            return viewer.ManagedRosterMembersListView.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n).ToArray();
        }

        /// <summary>The rows' text in the Subscribers list, as the user reads them.</summary>
        static string[] Owners(ManagedRosterOwnersViewer viewer)
        {
            return viewer.ManagedRosterOwnersListView.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n).ToArray();
        }

        /// <summary>The group's members and owners as the server keeps them.</summary>
        static string[] Stored(string jid)
        {
            DataSet tree = ManagedGroups.ReadManagedGroupTreeByManagedGroupJID(jid);
            return tree.Tables["ManagedGroupMembers"].Rows.Cast<DataRow>().Select(r => "member " + r["ContainedInternalUserJID"] + r["ContainedRoleName"])
                .Concat(tree.Tables["ManagedGroupOwners"].Rows.Cast<DataRow>().Select(r => "owner " + r["OwnerUserJID"] + r["OwnerRoleName"])).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void MembersAndOwnersAreAddedAndRemoved()
        {
            AdminServer.CreateUser("memberone", "pw");
            AdminServer.CreateUser("ownerone", "pw");
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            ManagedRosterList list = Rosters(server);
            NewRoster(list, "Support");
            Select(list, "Support");

            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var members = Ui.Show(Ui.Find<ManagedRosterMembersPropertyPage>(dialog));
                var viewer = Ui.Find<ManagedRosterMembersViewer>(members);
                Ui.WaitBound(members);
                Ui.WaitBound(viewer);
                AddUser("memberone");
                Ui.OpenMenu(Ui.Named<Button>(members, "AddButton"));
                Ui.Rebound(viewer, () => Ui.Click(members, "Add &User(s)"));
                AddRole(AdminServer.Role);
                Ui.OpenMenu(Ui.Named<Button>(members, "AddButton"));
                Ui.Rebound(viewer, () => Ui.Click(members, "Add &Role(s)"));
                Assert.Equal(new[] { AdminServer.Role, "memberone" }, Members(viewer));

                var owners = Ui.Show(Ui.Find<ManagedRosterOwnersPropertyPage>(dialog));
                var ownersViewer = Ui.Find<ManagedRosterOwnersViewer>(owners);
                Ui.WaitBound(ownersViewer);
                AddUser("ownerone");
                Ui.OpenMenu(Ui.Named<Button>(owners, "AddButton"));
                Ui.Rebound(ownersViewer, () => Ui.Click(owners, "Add User(s)"));
                AddRole(AdminServer.Role);
                Ui.OpenMenu(Ui.Named<Button>(owners, "AddButton"));
                Ui.Rebound(ownersViewer, () => Ui.Click(owners, "Add Role(s)"));
                Assert.Equal(new[] { AdminServer.Role, "ownerone" }, Owners(ownersViewer));
                Assert.Equal(new[] { "member " + AdminServer.Role, "member memberone@localhost", "owner " + AdminServer.Role, "owner ownerone@localhost" }, Stored("support@localhost"));

                foreach (ListViewItem item in ownersViewer.ManagedRosterOwnersListView.Items)
                    item.Selected = item.Text == "ownerone";
                Ui.Rebound(ownersViewer, Ui.Named<Button>(owners, "RemoveButton").PerformClick);
                Assert.Equal(new[] { AdminServer.Role }, Owners(ownersViewer));

                Ui.Show(members);
                Ui.Named<RadioButton>(viewer, "_listViewRadio").Checked = true;
                foreach (ListViewItem item in viewer.ManagedRosterMembersListView.Items)
                    item.Selected = item.Text == AdminServer.Role;
                Ui.Rebound(viewer, Ui.Named<Button>(members, "RemoveButton").PerformClick);
                Assert.Equal(new[] { "memberone" }, Members(viewer));
                Assert.Equal(new[] { "member memberone@localhost", "owner " + AdminServer.Role }, Stored("support@localhost"));
                dialog.OKButton.PerformClick();
            });
            Ui.OpenMenu(Ui.Named<ListView>(list, "_managedRostersList"));
            Ui.Click(list, "P&roperties");
            Ui.Close(form);
        }
    
        /// <summary>Sets the global managed roster settings through the Managed Roster Groups node's properties.</summary>
        static void GlobalSettings(ServerTreeNode server, bool unmanaged)
        {
            // The page pumps its window's messages while it binds, so it is acted on once bound.
            Ui.WhenShown<PropertyDialog>(dialog =>
            {
                var page = Ui.Find<ManagedRosterGlobalPropertyPage>(dialog);
                Assert.True(page.EnableManagedCheckBox.Checked);
                Assert.Equal(!unmanaged, page.EnableUnmanagedCheckBox.Checked);
                page.EnableUnmanagedCheckBox.Checked = unmanaged;
                dialog.OKButton.PerformClick();
            }, ready: dialog => Ui.Bound(Ui.Find<ManagedRosterGlobalPropertyPage>(dialog)));
            Ui.MenuItem(server.Nodes.OfType<ManagedRostersTreeNode>().Single(), "P&roperties").PerformClick();
        }

        [Fact]
        public void GlobalSettingsAreChangedAndWrittenToTheConfiguration()
        {
            AdministrationForm form;
            ServerTreeNode server = Ui.Connected(out form);
            Rosters(server);

            GlobalSettings(server, false);

            Assert.False(Raldatro.DrareTro.Server.ServerCore.SessionManager.Instance.GetDomainProperties("localhost").AllowUnManagedRosters);
            Assert.Contains("allowunmanagedrosters=\"False\"", System.IO.File.ReadAllText("Configuration.xml"));

            GlobalSettings(server, true);

            Assert.True(Raldatro.DrareTro.Server.ServerCore.SessionManager.Instance.GetDomainProperties("localhost").AllowUnManagedRosters);
            Ui.Close(form);
        }
    
        [Fact]
        public void BroadcastReachesTheRostersMembers()
        {
            AdminServer.CreateUser("listener", "pw");
            using (var listener = Server.Server.Login("listener", "pw"))
            {
                var inbox = new Inbox(listener, typeof(Raldatro.DrareTro.Core.Message.MessagePacket));
                listener.SendAndForget(new Raldatro.DrareTro.Core.Presence.AvailableRequest());
                AdministrationForm form;
                ServerTreeNode server = Ui.Connected(out form);
                ManagedRosterList list = Rosters(server);
                NewRoster(list, "Announcements");
                Select(list, "Announcements");
                Ui.WhenShown<PropertyDialog>(dialog =>
                {
                    var members = Ui.Show(Ui.Find<ManagedRosterMembersPropertyPage>(dialog));
                    var viewer = Ui.Find<ManagedRosterMembersViewer>(members);
                    Ui.WaitBound(viewer);
                    AddUser("listener");
                    Ui.OpenMenu(Ui.Named<Button>(members, "AddButton"));
                    Ui.Rebound(viewer, () => Ui.Click(members, "Add &User(s)"));
                    dialog.OKButton.PerformClick();
                });
                Ui.OpenMenu(Ui.Named<ListView>(list, "_managedRostersList"));
                Ui.Click(list, "P&roperties");

                Ui.WhenShown<PropertyDialog>(dialog =>
                {
                    var page = Ui.Find<BroadcastMessagePropertyPage>(dialog);
                    Ui.Named<RichTextBox>(page, "SubjectRichTextBox").Text = "Notice";
                    Ui.Named<RichTextBox>(page, "MessageRichTextBox").Text = "The server restarts at noon.";
                    dialog.OKButton.PerformClick();
                });
                Ui.Click(form, "&Broadcast");

                var message = inbox.Next<Raldatro.DrareTro.Core.Message.MessagePacket>(m => m.Body == "The server restarts at noon.");
                Assert.Equal("Notice", message.Subject);
                Ui.Close(form);
            }
        }

        [Fact]
        public void BroadcastFromAUserWithoutTheBroadcastPolicyIsRefused()
        {
            var sm = Raldatro.DrareTro.Server.ServerCore.SessionManager.Instance;
            var group = new Raldatro.DrareTro.Base.JabberID("notices@localhost");
            // The group and its member, made as the admin gateway's create commands make them.
            ManagedGroups.CreateManagedGroup(group.ToString(), "Notices", "localhost", "Notices", true, false, false);
            int id = Convert.ToInt32(ManagedGroups.ReadManagedGroupByManagedGroupJID(group.ToString()).Tables[0].Rows[0]["ManagedGroupID"]);
            ManagedRosterCache.AddNewEmptyRosterIDToCache(id, group, "Notices", true, false, false, sm);
            ManagedGroups.CreateManagedGroupMember(101, id, "hearer", AdminServer.CreateUser("hearer", "pw").ToString(), "", "", "");
            ManagedRosterCache.AddInteralUsertoCache(new Raldatro.DrareTro.Base.JabberID("hearer@localhost"), id, "hearer", sm, "localhost");
            AdminServer.CreateUser("nobody", "pw");
            using (var hearer = Server.Server.Login("hearer", "pw"))
            using (var nobody = Server.Server.Login("nobody", "pw"))
            using (var admin = Server.Server.Login(AdminServer.Admin, AdminServer.Password, "broadcaster"))
            {
                var heard = new Inbox(hearer, typeof(MessagePacket));
                var online = new Inbox(hearer, typeof(Raldatro.DrareTro.Core.Presence.AvailableRequest));
                hearer.SendAndForget(new Raldatro.DrareTro.Core.Presence.AvailableRequest());
                online.Next<Raldatro.DrareTro.Core.Presence.AvailableRequest>(p => true);
                admin.SendAndForget(new MessagePacket(group) { Body = "from the administrator" });
                heard.Next<MessagePacket>(m => m.Body == "from the administrator");

                // A message carries no error back: the refused broadcast just never arrives.
                nobody.SendAndForget(new MessagePacket(group) { Body = "from a user" });
                Assert.Throws<TimeoutException>(() => heard.Next<MessagePacket>(m => m.Body == "from a user"));
            }
        }
    }
}
