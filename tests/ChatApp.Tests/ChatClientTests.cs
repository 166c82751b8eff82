using System;
using System.Linq;
using System.Windows.Forms;
using ChatApp.DLL;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

namespace ChatApp.Tests
{
    /// <summary>
    /// The chat client run in the test's process behind the checks, its windows driven as a user does, against the
    /// server started behind the checks and the members web service stand-in (see ChatFixture).
    /// </summary>
    public class ChatClientTests : IClassFixture<ChatFixture>
    {
        readonly ChatFixture chat;

        public ChatClientTests(ChatFixture chat)
        {
            this.chat = chat;
        }

        static MainWindow Main
        {
            get { return AppController.Instance.MainWindow; }
        }

        /// <summary>The group (Online, Away, Busy, Offline) the contact is listed under.</summary>
        string Group(string user)
        {
            TreeNode node = Node(chat.Ids[user]);
            return node == null ? null : node.Parent.Text;
        }

        static TreeNode Node(string id)
        {
            return Main.ContactTree.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).SingleOrDefault(n => ((Contact)n.Tag).UserName == id);
        }

        /// <summary>Selects the contact in the list and picks an entry of its context menu.</summary>
        MessagingWindow OpenChat(string user)
        {
            Main.ContactTree.SelectedNode = Node(chat.Ids[user]);
            Ui.ClickMenu(Main.ContactTree.ContextMenuStrip, "Send Message");
            return (MessagingWindow)AppController.Instance.ActiveChatUsers[chat.Jid(user).FullJabberID];
        }

        static void Say(MessagingWindow window, string text)
        {
            Ui.Type(window.tbMessages, text);
            Ui.PressEnter(window.tbMessages);
        }

        [Fact]
        public void ContactListShowsTheContactsPresence()
        {
            using (BehindTheChecks.Pass())
            {
                User dave = chat.Contact("dave");
                Assert.Contains(chat.Ids["dave"] + " wants to add you to the contact list. Allow?", chat.Boxes);
                Assert.True(Ui.Pump(() => Group("dave") == "Online"));

                dave.Session.SendAndForget(new AvailableRequest(AvailableRequest.ShowValuesEnum.Away, "at lunch"));
                Assert.True(Ui.Pump(() => Group("dave") == "Away"));
                Assert.Equal(chat.Ids["dave"] + " - at lunch", Node(chat.Ids["dave"]).Text);

                dave.Session.SendAndForget(new UnavailableRequest());
                Assert.True(Ui.Pump(() => Group("dave") == "Offline"));
                dave.Session.SendAndForget(new AvailableRequest());
                Assert.True(Ui.Pump(() => Group("dave") == "Online"));
            }
        }

        [Fact]
        public void TypedMessageReachesTheContactAndTheAnswerIsShownWithItsEmoticon()
        {
            using (BehindTheChecks.Pass())
            {
                User bob = chat.Contact("bob");
                MessagingWindow window = OpenChat("bob");

                Say(window, "hello bob");
                MessagePacket got = bob.Next();
                Assert.Equal("hello bob", got.Body);
                Assert.Equal(chat.Jid("alice"), got.From);

                MessagePacket answer = new MessagePacket(got.From, bob.Session.ClientJID, "hi alice :)");
                answer.Subject = "Bob Jones";
                answer.Type = "chat";
                bob.Session.SendAndForget(answer);
                Assert.True(Ui.Pump(() => new MessageHistoryDLL().GetMessageHistory(chat.Jid("bob")).Any(h => h.Message.Contains("hi alice"))));
                string shown = new MessageHistoryDLL().GetMessageHistory(chat.Jid("bob")).Last(h => h.Message.Contains("hi alice")).Message;
                Assert.Contains("smile-face.gif", shown);
                Assert.Contains("Bob Jones", shown);
            }
        }
    }
}
