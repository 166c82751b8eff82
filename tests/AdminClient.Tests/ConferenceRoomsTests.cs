using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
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
            var inbox = new Inbox(user, typeof(OccupantAvailableResponse));
            var nick = new JabberID(room.UserName, room.Server, name);
            user.SendAndForget(new JoinRoomRequest(nick));
            inbox.Next<OccupantAvailableResponse>(p => p.From.Equals(nick));
            DataForm form = ((RoomConfigurationOptionsResponse)user.Send(new RoomConfigurationOptionsRequest(room))).DataElements;
            form.Fields[RoomConfigurationFields.RoomName].Value = roomName;
            form.Fields[RoomConfigurationFields.Persistent].Value = true;
            Assert.IsType<IQResultResponse>(user.Send(new RoomConfigurationRequest(room, form.CreateSubmitForm())));
            return user;
        }

        static string[] Listed(MUCRoomsViewer viewer)
        {
            return viewer.lvChatRooms.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
        }

        static string[] RoomsOnTheServer(Session user)
        {
            return ((DiscoveryItemsResponse)user.Send(new DiscoveryItemsRequest(Service))).Items.Cast<DiscoveryItem>().Select(i => i.JID.ToString()).ToArray();
        }

        [Fact]
        public void RoomsAreListedPerServiceAndANewRoomIsCreatedThenDeleted()
        {
            var room = new JabberID("listed@conference.localhost");
            using (Session owner = Owner("roomowner", room, "Listed Room"))
            {
                AdministrationForm form;
                ServerTreeNode server = Ui.Connected(out form);
                Control display;
                MultiUserChatComponentTreeNode node = Ui.Select<MultiUserChatComponentTreeNode>(server, out display);
                var viewer = (MUCRoomsViewer)display;
                Assert.Equal("Conference Rooms (conference.localhost)", node.Title);
                Assert.Contains(room.ToString(), Listed(viewer));

                Ui.WhenShown<CreateChatRoom>(dialog =>
                {
                    dialog.RoomNameTextBox.Text = "adminroom";
                    Assert.Empty(MessageBoxes.During(Ui.Find<Button>(dialog, b => b.Text == "&OK").PerformClick));
                });
                Ui.Click(viewer, "&New");
                Assert.Contains("adminroom@conference.localhost", Listed(viewer));
                Assert.Contains("adminroom@conference.localhost", RoomsOnTheServer(owner));

                viewer.lvChatRooms.Items.Cast<MUCRoomListViewItem>().Single(i => i.ChatRoom.RoomJID.UserName == "adminroom").Selected = true;
                var messages = new List<string>();
                Ui.AnswerMessage(messages, DialogResult.Yes);
                Ui.Click(viewer, "&Delete");
                Assert.Equal(new[] { "Are you sure sure you want to delete the selected chat room(s)?" }, messages);
                Assert.DoesNotContain("adminroom@conference.localhost", Listed(viewer));
                // The component answers before it drops the room.
                Assert.True(Ui.Pump(() => !RoomsOnTheServer(owner).Contains("adminroom@conference.localhost"), 5));
                Ui.Close(form);
            }
        }
    }
}
