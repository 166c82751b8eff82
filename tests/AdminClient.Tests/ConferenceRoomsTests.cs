using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Client.Controls;
using Raldatro.DrareTro.Administration.Client.Forms;
using Raldatro.DrareTro.Administration.Client.Tree;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Xunit;

namespace AdminClient.Tests
{
    public class ConferenceRoomsTests : AdminTest
    {
        public ConferenceRoomsTests(AdminServer server) : base(server) { }

        static readonly JabberID Service = new JabberID("conference.localhost");

        /// <summary>A user logged in with 004's client session, available, who has entered a room of its own making.</summary>
        Session Owner(string name, JabberID room, string roomName)
        {
            AdminServer.CreateUser(name, "pw");
            Session user = Server.Server.Login(name, "pw");
            // The inbox is made before the join is sent, so it is already in place when the
            // occupant's presence comes back.
            var inbox = new Inbox(user, typeof(OccupantAvailableResponse));
            var nick = new JabberID(room.UserName, room.Server, name);
            user.SendAndForget(new JoinRoomRequest(nick));
            // Configuration is asked for only after the user's own presence returns, so the room
            // exists by then.
            inbox.Next<OccupantAvailableResponse>(p => p.From.Equals(nick));
            DataForm form = ((RoomConfigurationOptionsResponse)user.Send(new RoomConfigurationOptionsRequest(room))).DataElements;
            form.Fields[RoomConfigurationFields.RoomName].Value = roomName;
            // Persistent, so the room outlives its occupants leaving and stays listed for the
            // admin client.
            form.Fields[RoomConfigurationFields.Persistent].Value = true;
            Assert.IsType<IQResultResponse>(user.Send(new RoomConfigurationRequest(room, form.CreateSubmitForm())));
            return user;
        }

        static string[] Listed(MUCRoomsViewer viewer)
        {
            // The second column holds the room JID as text, which is what the tests compare
            // against.
            return viewer.lvChatRooms.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
        }

        static string[] RoomsOnTheServer(Session user)
        {
            // A disco items request to the conference service lists its rooms, so this reads the
            // server's view rather than the UI's.
            return ((DiscoveryItemsResponse)user.Send(new DiscoveryItemsRequest(Service))).Items.Cast<DiscoveryItem>().Select(i => i.JID.ToString()).ToArray();
        }

        [Fact]
        public void RoomsAreListedPerServiceAndANewRoomIsCreatedThenDeleted()
        {
            var room = new JabberID("listed@conference.localhost");
            // The owner session is disposed when the test ends, leaving the room.
            using (Session owner = Owner("roomowner", room, "Listed Room"))
            {
                AdministrationForm form;
                ServerTreeNode server = Ui.Connected(out form);
                Control display;
                MultiUserChatComponentTreeNode node = Ui.Select<MultiUserChatComponentTreeNode>(server, out display);
                var viewer = (MUCRoomsViewer)display;
                Assert.Equal("Conference Rooms (conference.localhost)", node.Title);
                Assert.Contains(room.ToString(), Listed(viewer));

                // The handler is registered before the click below that opens the dialog; it fills
                // in the name and expects no message box while confirming.
                Ui.WhenShown<CreateChatRoom>(dialog =>
                {
                    dialog.RoomNameTextBox.Text = "adminroom";
                    Assert.Empty(MessageBoxes.During(Ui.Find<Button>(dialog, b => b.Text == "&OK").PerformClick));
                });
                Ui.Click(form, "&New");
                Assert.Contains("adminroom@conference.localhost", Listed(viewer));
                Assert.Contains("adminroom@conference.localhost", RoomsOnTheServer(owner));

                // Delete acts on the selected items, so exactly the new room is selected.
                viewer.lvChatRooms.Items.Cast<MUCRoomListViewItem>().Single(i => i.ChatRoom.RoomJID.UserName == "adminroom").Selected = true;
                var messages = new List<string>();
                // Set up before the click so the confirmation is answered with Yes and its text is
                // recorded.
                Ui.AnswerMessage(messages, DialogResult.Yes);
                Ui.Click(form, "&Delete");
                Assert.Equal(new[] { "Are you sure sure you want to delete the selected chat room(s)?" }, messages);
                Assert.DoesNotContain("adminroom@conference.localhost", Listed(viewer));
                // The component answers before it drops the room.
                Assert.True(Ui.Pump(() => !RoomsOnTheServer(owner).Contains("adminroom@conference.localhost"), 5));
                Ui.Close(form);
            }
        }

        /// <summary>Opens the conference rooms of the component in the admin client.</summary>
        static MUCRoomsViewer Rooms(out AdministrationForm form)
        {
            ServerTreeNode server = Ui.Connected(out form);
            Control display;
            Ui.Select<MultiUserChatComponentTreeNode>(server, out display);
            return (MUCRoomsViewer)display;
        }

        static TextSingleFieldTextBox FieldBox(Control dialog, string var)
        {
            return Ui.Find<TextSingleFieldTextBox>(dialog, b => b.DataSource.Var == var);
        }

        [Fact]
        public void DefaultRoomSettingsAreSavedAndReadBack()
        {
            AdministrationForm form;
            MUCRoomsViewer viewer = Rooms(out form);
            Ui.WhenShown<XDataRichDialog>(dialog =>
            {
                FieldBox(dialog, RoomConfigurationFields.RoomDescription).Text = "Set by the administrator";
                Ui.Find<Button>(dialog, b => b.Text == "&OK").PerformClick();
            });
            // The first opening saves a description and the second opens the settings again to
            // read back what the server kept.
            Ui.Click(form, "Default &Room");
            string read = null;
            Ui.WhenShown<XDataRichDialog>(dialog =>
            {
                read = FieldBox(dialog, RoomConfigurationFields.RoomDescription).Text;
                // Cancel, so reading the settings back writes nothing.
                dialog.DialogResult = DialogResult.Cancel;
            });
            Ui.Click(form, "Default &Room");
            Assert.Equal("Set by the administrator", read);
            Ui.Close(form);
        }

        [Fact]
        public void ARoomsOccupantsAndAffiliatesAreListedAndChanged()
        {
            var room = new JabberID("props@conference.localhost");
            using (Session owner = Owner("propsowner", room, "Props Room"))
            {
                AdminServer.CreateUser("propsguest", "pw");
                Session guest = Server.Server.Login("propsguest", "pw");
                // As in Owner, the inbox exists before the join so the guest's presence is caught.
                var inbox = new Inbox(guest, typeof(OccupantAvailableResponse));
                var nick = new JabberID(room.UserName, room.Server, "guestnick");
                guest.SendAndForget(new JoinRoomRequest(nick));
                inbox.Next<OccupantAvailableResponse>(p => p.From.Equals(nick));

                AdministrationForm form;
                MUCRoomsViewer viewer = Rooms(out form);
                viewer.lvChatRooms.Items.Cast<MUCRoomListViewItem>().Single(i => i.ChatRoom.RoomJID.Equals(room)).Selected = true;
                Ui.WhenShown<PropertyDialog>(dialog =>
                {
                    var occupants = Ui.Find<MUCOccupantEditor>(dialog);
                    var affiliates = Ui.Find<MUCAffiliateEditor>(dialog);
                    // The lists are read only after both editors report they are bound.
                    Ui.WaitBound(occupants);
                    Ui.WaitBound(affiliates);
                    Func<string[]> shownOccupants = () => occupants.OccupantsListView.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                    Assert.Equal(new[] { "guestnick" }, shownOccupants());
                    Assert.Equal(new[] { "propsowner@localhost" }, affiliates.AffiliatesListView.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());

                    Ui.Show(occupants).OccupantsListView.Items[0].Selected = true;
                    var occupantsPage = Ui.Find<MUCOccupantPropertyPage>(dialog);
                    Ui.OpenMenu(Ui.Named<Button>(occupantsPage, "_roleButton"));
                    // Rebound waits for the occupant list to reload after the role change.
                    Ui.Rebound(occupants, () => Ui.Click(occupantsPage, "&Visitor"));
                    // The guest's own session sees the new role as presence from its nick.
                    Assert.Equal(MUCRoleEnum.Visitor, inbox.Next<OccupantAvailableResponse>(p => p.From.Equals(nick)).Role);
                    Assert.Empty(shownOccupants());

                    // Registered before the menu click below that opens the add dialog.
                    Ui.WhenShown<AddUserDialog>(add =>
                    {
                        add.UsersTextBox.Text = "propsguest";
                        Ui.Find<Button>(add, b => b.Text == "&OK").PerformClick();
                    });
                    var affiliatesPage = Ui.Show(Ui.Find<MUCAffiliatePropertyPage>(dialog));
                    Ui.OpenMenu(Ui.Named<Button>(affiliatesPage, "_addButton"));
                    Ui.Rebound(affiliates, () => Ui.Click(affiliatesPage, "As &Member"));
                    // The member list is checked through the owner's session, so this is the
                    // server's state rather than the list view.
                    var members = (AdminResultResponse)owner.Send(new AdminGetRequest { To = room, Items = { new AdminItem(MUCAffiliationEnum.Member) } });
                    Assert.Equal(new[] { "propsguest@localhost" }, members.Items.Cast<AdminItem>().Select(i => i.ItemJID.ToString()).ToArray());
                    // Cancel closes the dialog; the changes were already sent from the pages.
                    dialog.DialogResult = DialogResult.Cancel;
                });
                // Opens the PropertyDialog whose handler above runs the checks, for the room
                // selected just before.
                viewer.ShowPropertiesDialog();
                // The guest session isn't under a using, so it is disposed here.
                guest.Dispose();
                Ui.Close(form);
            }
        }
    }
}
