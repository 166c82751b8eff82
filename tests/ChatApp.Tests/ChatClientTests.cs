using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using ChatApp.Controllers;
using ChatApp.DLL;
using ChatApp.Model;
using ChatApp.Utils;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.FileTransfer;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.IQ.vCard;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Xunit;

namespace ChatApp.Tests
{
    /// <summary>
    /// The chat client run in the test's process behind the checks, its windows driven as a user does, against the
    /// server started behind the checks and the members web service stand-in (see ChatFixture).
    /// </summary>
    public class ChatClientTests : IClassFixture<ChatFixture>, IDisposable
    {
        readonly ChatFixture chat;

        public ChatClientTests(ChatFixture chat)
        {
            this.chat = chat;
        }

        /// <summary>The user closes the conversations a test left open.</summary>
        public void Dispose()
        {
            // ToList copies the open windows first, since closing one removes it from
            // Application.OpenForms and the live collection would change during the loop.
            foreach (MessagingWindow window in Application.OpenForms.OfType<MessagingWindow>().ToList())
                window.Close();
        }

        static MainWindow Main
        {
            get { return AppController.Instance.MainWindow; }
        }

        /// <summary>The group (Online, Away, Busy, Offline) the contact is listed under.</summary>
        string Group(string user)
        {
            TreeNode node = Node(chat.Ids[user]);
            // Null while the contact is not in the tree yet, so the polling conditions keep
            // waiting instead of throwing; a found contact sits under a group node, so its Parent
            // is set.
            return node == null ? null : node.Parent.Text;
        }

        static TreeNode Node(string id)
        {
            // Only the second level (group, then contact) is searched, and SingleOrDefault throws
            // if the same contact is listed under two groups at once.
            return Main.ContactTree.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).SingleOrDefault(n => ((Contact)n.Tag).UserName == id);
        }

        /// <summary>Selects the contact in the list and picks an entry of its context menu.</summary>
        MessagingWindow OpenChat(string user)
        {
            Main.ContactTree.SelectedNode = Node(chat.Ids[user]);
            Ui.ClickMenu(Main.ContactTree.ContextMenuStrip, "Send Message");
            // The window comes from the controller's table keyed by the contact's full JID, so the
            // test gets the window the client registered for that contact.
            return (MessagingWindow)AppController.Instance.ActiveChatUsers[chat.Jid(user).FullJabberID];
        }

        static void Say(MessagingWindow window, string text)
        {
            Ui.Type(window.tbMessages, text);
            Ui.PressEnter(window.tbMessages);
        }

        /// <summary>Signs out from the main window's menu; the login window that opens is handled by the user.</summary>
        static void SignOutAndIn(Action<LoginWindow> user)
        {
            // The handler is set up before the click so it is in place when the login window
            // appears as a result of signing out.
            Ui.WhenShown(user);
            Ui.ClickMenu(Main.MainMenuStrip, "Sign Out");
        }

        [Fact]
        public void LoginCachesTheMemberIdRemembersThePasswordAndRefusesAWrongOne()
        {
            using (BehindTheChecks.Pass())
            {
                // First start (the fixture): the member id was looked up at the web service and cached, and the
                // password, hashed as the client hashes it, is the one the server holds.
                Assert.Equal(chat.Ids["alice"], new UserCredentialsDLL().GetId("alice"));
                Assert.Equal(chat.Jid("alice"), AppController.Instance.CurrentUser);
                // The remembered password setting holds the plain password under 3DES, not its
                // hash, so decrypting it must give back the text used at the first login.
                Assert.Equal("alice-pw", Cryptography.Decrypt3DESString((string)Ui.Settings["Password"]));

                SignOutAndIn(login =>
                {
                    Assert.Equal("alice", Ui.Find<TextBox>(login, "UserNameTextBox").Text);
                    // The password box is filled with the stored setting as it is, still
                    // encrypted, not with the plain password.
                    Assert.Equal(Ui.Settings["Password"], Ui.Find<TextBox>(login, "PasswordTextBox").Text);
                    Ui.Find<Button>(login, "LoginButton").PerformClick();
                });
                Assert.True(Main.Visible);
                Assert.True(AppController.Instance.SessionManager.IsAuthenticated);

                // The count is taken before the failed attempt, so the wait below passes only on a
                // message box shown by this attempt.
                int boxes = chat.Boxes.Count;
                SignOutAndIn(login =>
                {
                    Ui.Type(Ui.Find<TextBox>(login, "PasswordTextBox"), "wrong");
                    Ui.Find<Button>(login, "LoginButton").PerformClick();
                    Assert.True(Ui.Pump(() => chat.Boxes.Count > boxes));
                    Assert.Equal("Unable to Login: not-authorized", chat.Boxes.Last());
                    // A refused login leaves no session manager; the retry in the same window must
                    // build a new one.
                    Assert.Null(AppController.Instance.SessionManager);

                    Ui.Type(Ui.Find<TextBox>(login, "PasswordTextBox"), "alice-pw");
                    Ui.Find<Button>(login, "LoginButton").PerformClick();
                });
                Assert.True(AppController.Instance.SessionManager.IsAuthenticated);
            }
        }

        [Fact]
        public void ContactListShowsTheContactsPresence()
        {
            using (BehindTheChecks.Pass())
            {
                User dave = chat.Contact("dave");
                // Adding the contact makes the client ask the user to allow it; the fixture
                // records that prompt's text.
                Assert.Contains(chat.Ids["dave"] + " wants to add you to the contact list. Allow?", chat.Boxes);
                Assert.True(Ui.Pump(() => Group("dave") == "Online"));

                // SendAndForget does not wait for an answer, so the group change is polled for.
                dave.Session.SendAndForget(new AvailableRequest(AvailableRequest.ShowValuesEnum.Away, "at lunch"));
                Assert.True(Ui.Pump(() => Group("dave") == "Away"));
                // The status text follows the contact's id in the node label after " - ".
                Assert.Equal(chat.Ids["dave"] + " - at lunch", Node(chat.Ids["dave"]).Text);

                // Going offline and then available again checks that the contact moves back out of
                // Offline, not only into it.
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

                // The answer goes back to the From of the received message; its Subject is the
                // display name the history shows for the sender.
                MessagePacket answer = new MessagePacket(got.From, bob.Session.ClientJID, "hi alice :)");
                answer.Subject = "Bob Jones";
                answer.Type = "chat";
                bob.Session.SendAndForget(answer);
                // The history entry appears some time after the send, so it is polled for first;
                // Last takes the newest match if earlier tests left similar lines.
                Assert.True(Ui.Pump(() => new MessageHistoryDLL().GetMessageHistory(chat.Jid("bob")).Any(h => h.Message.Contains("hi alice"))));
                string shown = new MessageHistoryDLL().GetMessageHistory(chat.Jid("bob")).Last(h => h.Message.Contains("hi alice")).Message;
                // The ":)" in the body is stored as the emoticon image.
                Assert.Contains("smile-face.gif", shown);
                Assert.Contains("Bob Jones", shown);
            }
        }

        [Fact]
        public void AwayUserRepliesAutomatically()
        {
            using (BehindTheChecks.Pass())
            {
                User bob = chat.Contact("bob");
                ComboBox status = Main.Controls.OfType<ComboBox>().Single();
                // The preferences handler is set up before the menu click that opens the dialog.
                Ui.WhenShown<preference>(p =>
                {
                    p.Controls.OfType<CheckBox>().Single(c => c.Text == "Reply automatically when I am").Checked = true;
                    // The automatic reply is set for Away, which matches the status chosen below.
                    p.Controls.OfType<ComboBox>().Single().SelectedItem = LoginState.Away;
                    Ui.Type(p.Controls.OfType<TextBox>().First(), "Back in ten minutes");
                    ((Button)p.AcceptButton).PerformClick();
                });
                Ui.ClickMenu(Main.MainMenuStrip, "Preferences...");
                try
                {
                    Ui.Choose(status, LoginState.Away);
                    bob.Session.SendAndForget(new ChatMessagePacket(chat.Jid("alice"), "are you there?"));
                    MessagePacket reply = bob.Next();

                    Assert.Equal("Back in ten minutes", reply.Body);
                    Assert.Equal(chat.Jid("alice"), reply.From);
                }
                finally
                {
                    // Reset in finally so a failed assertion does not leave the automatic reply on
                    // and the status Away for later tests that share the fixture's signed-in
                    // client.
                    Ui.Settings["AutoReply"] = false;
                    Ui.Choose(status, LoginState.Online);
                }
            }
        }

        [Fact]
        public void ContactDetailsComeFromTheContactsVCard()
        {
            using (BehindTheChecks.Pass())
            {
                User bob = chat.Contact("bob");
                vCardUpdateRequest update = new vCardUpdateRequest();
                update.VCard.FirstName = "Bob Jones";
                update.VCard.Company = "Initech";
                update.VCard.Country = "France";
                update.VCard.Membership = "1";
                // Send, unlike SendAndForget, returns the server's answer, so the card is stored
                // before the details window asks for it.
                bob.Session.Send(update);
                string[] shown = null;
                Ui.WhenShown<ContactDetails>(d =>
                {
                    // The labels are read inside the handler, before the window is closed.
                    shown = new[] { "lblTitle", "lblVCardName", "lblVCardCompany", "lblVCardCountry", "lblVCardIndustry", "lblVCardMembership" }.Select(n => Ui.Find<Label>(d, n).Text).ToArray();
                    d.Close();
                });

                Main.ContactTree.SelectedNode = Node(chat.Ids["bob"]);
                Ui.ClickMenu(Main.ContactTree.ContextMenuStrip, "Details");

                // Skip(1) leaves out the title, which only has to contain the name; the industry
                // was never set, so its label keeps the default text as the form spells it;
                // membership "1" shows as the member label.
                Assert.Equal(new[] { "Bob Jones", "Initech", "France", "Not Specifed", "Gold Key Member" }, shown.Skip(1));
                Assert.Contains("Bob Jones", shown[0]);
            }
        }

        [Fact]
        public void MessageHistoryIsWrittenAndReadBackAndCleared()
        {
            using (BehindTheChecks.Pass())
            {
                User carol = chat.Contact("carol");
                Say(OpenChat("carol"), "see you at 5");
                carol.Next();
                carol.Session.SendAndForget(new ChatMessagePacket(chat.Jid("alice"), "ok, at 5") { Subject = "Carol" });
                Assert.True(Ui.Pump(() => new MessageHistoryDLL().GetMessageHistory(chat.Jid("carol")).Count >= 2));

                Main.ContactTree.SelectedNode = Node(chat.Ids["carol"]);
                Ui.ClickMenu(Main.ContactTree.ContextMenuStrip, "Message History");
                frmMessageHistory history = Application.OpenForms.OfType<frmMessageHistory>().Single();
                Ui.Pump(() => history.HistoryText.Length > 0);
                // Non-breaking spaces are turned into plain ones so EndsWith matches, and lines
                // are split on the platform newline.
                string[] lines = history.HistoryText.Replace('\u00A0', ' ').Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                // The user's own messages are shown under "Me" and the contact's under the Subject
                // name.
                Assert.Contains(lines, l => l.EndsWith("Me: see you at 5"));
                Assert.Contains(lines, l => l.EndsWith("Carol: ok, at 5"));
                history.Controls.OfType<Button>().Single(b => b.Text == "Clear").PerformClick();
                // Clear empties the stored history, not only the text shown.
                Assert.Empty(new MessageHistoryDLL().GetMessageHistory(chat.Jid("carol")));
                history.Close();
            }
        }

        [Fact]
        public void GroupConversationGoesThroughTheMulticastService()
        {
            using (BehindTheChecks.Pass())
            {
                User bob = chat.Contact("bob"), carol = chat.Contact("carol");
                MessagingWindow window = OpenChat("bob");
                Ui.WhenShown<Invite>(invite =>
                {
                    // The invite list shows contacts by full name, so the index is found by item
                    // text; FindIndex gives -1 if the name is missing, and SetItemChecked then
                    // throws.
                    string name = AppController.Instance.Contacts[chat.Ids["carol"]].FullName;
                    invite.ContactsList.SetItemChecked(invite.ContactsList.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == name), true);
                    ((Button)invite.AcceptButton).PerformClick();
                });
                Ui.ClickTool(window, "tsInviteContacts");

                // Each invited contact first gets a notice; reading it here lets Next below return
                // the conversation message.
                foreach (User user in new[] { bob, carol })
                    Assert.EndsWith("have been added in to this conversation by alice", user.Next().Body);
                Say(window, "hello both");
                foreach (User user in new[] { bob, carol })
                {
                    MessagePacket got = user.Next();
                    Assert.Equal("hello both", got.Body);
                    Assert.Equal(chat.Jid("alice"), got.From);
                    // Every copy carries the conversation's thread id, and the CC list names the
                    // other participant followed by ";".
                    Assert.Equal(window.MessageThreadID, got.Thread);
                    Assert.Contains(chat.Ids["carol"] + ";", got.AccountCCList);
                }
            }
        }

        [Fact]
        public void MemberFoundThroughTheWebServiceIsInvitedAndAdded()
        {
            using (BehindTheChecks.Pass())
            {
                // Signed in but not yet a contact, so the add dialog has to find this user through
                // the web service.
                User erin = chat.Online("erin");
                Ui.WhenShown<AddContact>(add =>
                {
                    Ui.Type(add.Controls.OfType<TextBox>().Single(), "erin");
                    ((Button)add.AcceptButton).PerformClick();
                    ListView found = add.Controls.OfType<ListView>().Single();
                    // The single result row holds name, user name, company and country, in that
                    // order.
                    Assert.Equal(new[] { "Erin Green", "erin", "Hooli", "US" }, found.Items.Cast<ListViewItem>().Single().SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));
                    found.Items[0].Selected = true;
                    add.Controls.OfType<Button>().Single(b => b.Text == "Invite").PerformClick();
                    add.Controls.OfType<Button>().Single(b => b.Text == "Add").PerformClick();
                });
                Ui.ClickMenu(Main.MainMenuStrip, "Add Contact...");

                // The invitation is recorded in the members store with the sender's and the
                // invitee's member ids.
                Assert.Contains("from=\"" + chat.Ids["alice"] + "\" to=\"" + chat.Ids["erin"] + "\"", System.IO.File.ReadAllText(chat.Store));
                Assert.True(Ui.Pump(() => erin.AskedBy.Contains(chat.Jid("alice").BareJID)));
                Assert.Equal("Erin Green", Node(chat.Ids["erin"]).Text);
                RosterItem item = ((RosterResponse)AppController.Instance.SessionManager.Send(new RosterRequest())).Items.Item(chat.Jid("erin").BareJID);
                Assert.Equal("Erin Green", item.Name);
                // The name is checked at once, while the subscription is polled until it reads
                // "to".
                Assert.True(Ui.Pump(() => ((RosterResponse)AppController.Instance.SessionManager.Send(new RosterRequest())).Items.Item(chat.Jid("erin").BareJID).Subscription == "to"));
            }
        }

        /// <summary>
        /// The client keeps the blocked contacts in the user's privacy list (XEP-0016) and sends it to the server, which
        /// has no privacy lists: it neither keeps the list nor holds the blocked contact's messages back (README).
        /// </summary>
        [Fact]
        public void BlockAndAllowChangeThePrivacyListAndTheContactsMarks()
        {
            using (BehindTheChecks.Pass())
            {
                chat.Contact("bob");
                string name = AppController.Instance.Contacts[chat.Ids["bob"]].FullName;
                Main.ContactTree.SelectedNode = Node(chat.Ids["bob"]);
                Ui.ClickMenu(Main.ContactTree.ContextMenuStrip, "Block / Allow");

                Assert.Equal(name + " (blocked)", Node(chat.Ids["bob"]).Text);
                TKPrivacyListItem denied = AppController.Instance.PrivacyList.Items.Single();
                Assert.Equal(En_Privacy_List_Action.DENY, denied.Action);
                Assert.Equal(chat.Jid("bob").BareJID, denied.Value);
                MessagingWindow window = OpenChat("bob");
                Assert.False(window.tbMessages.Enabled);

                Ui.ClickTool(window, "tsBtnAllow");
                Assert.True(window.tbMessages.Enabled);
                Assert.Empty(AppController.Instance.PrivacyList.Items);
                Assert.Equal(name, Node(chat.Ids["bob"]).Text);
            }
        }

        [Fact]
        public void FileDroppedOnTheConversationReachesTheOtherClient()
        {
            using (BehindTheChecks.Pass())
            {
                User bob = chat.Contact("bob");
                BlockingCollection<FileTransferRequest> offers = new BlockingCollection<FileTransferRequest>();
                bob.Session.AddHandler(typeof(FileTransferRequest), p => offers.Add((FileTransferRequest)p));
                // The seeded Random gives the same content on every run; 20000 bytes span chunk
                // ids 0 to 2 at 8164 bytes a chunk, the last one 3672 bytes.
                byte[] content = new byte[20000];
                new Random(7).NextBytes(content);
                // A unique temp name keeps runs apart; the offer carries only the file name.
                string path = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".bin");
                File.WriteAllBytes(path, content);
                MessagingWindow window = OpenChat("bob");

                DataObject drop = new DataObject(DataFormats.FileDrop, new[] { path });
                // OnDragDrop is protected, so it is called through reflection to run the window's
                // drop handling without a real drag.
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window.tbMessages, new object[] { new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link) });
                FileTransferRequest offer = null;
                Assert.True(Ui.Pump(() => offers.TryTake(out offer)));
                Assert.Equal(Path.GetFileName(path), offer.FileName);
                Assert.Equal(content.Length, offer.FileSize);

                // Bob's client: accepts, takes the chunks over UDP and confirms at the end of the session.
                byte[] received = new byte[content.Length];
                using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, ChatFixture.Port + 2)))
                {
                    // With a 50 ms timeout Receive throws SocketException when nothing arrives, so
                    // that round returns false and Pump keeps the UI running.
                    udp.Client.ReceiveTimeout = 50;
                    FileTransferResponse accept = new FileTransferResponse(offer.From);
                    accept.SessionId = offer.SessionId;
                    accept.MessageType = En_Message_Type.FILE_TRANSFER_ACCEPTED;
                    accept.IPAddress = "127.0.0.1";
                    accept.IPPort = ChatFixture.Port + 2;
                    bob.Session.SendAndForget(accept);
                    MessageProcessor wire = new MessageProcessor();
                    Assert.True(Ui.Pump(() =>
                    {
                        IPEndPoint from = null;
                        byte[] data;
                        try { data = udp.Receive(ref from); }
                        catch (SocketException) { return false; }
                        MessagePacketInfo packet = wire.Deserialize(data);
                        if (packet.EnRequestType == En_Message_Type.ChunkTransfer)
                            Array.Copy(packet.Data, 0, received, packet.Id * 8164, packet.Data.Length);
                        // The transfer counts as done only at EndSession; the confirmation goes to
                        // the sender's address taken from the offer.
                        if (packet.EnRequestType != En_Message_Type.EndSession)
                            return false;
                        byte[] verified = wire.Serialize(new MessagePacketInfo(packet.Id, null, offer.SessionId, En_Message_Type.TransferVerified));
                        udp.Send(verified, verified.Length, new IPEndPoint(IPAddress.Parse(offer.IpAddress), offer.Port));
                        return true;
                    }));
                }

                Assert.Equal(content, received);
                ListViewItem row = FileTransferWindow.getInstance().Transfers.Items[offer.SessionId.ToString()];
                Assert.True(Ui.Pump(() => row.SubItems[2].Text == "Completed"), row.SubItems[2].Text);
                File.Delete(path);
            }
        }

        /// <summary>
        /// An update newer than the client's version 7 (not required): at login the update manager fetches the update
        /// list and marks the update for the next start in the registry. Its files are kept under Windows paths
        /// (StartupPath + @"\Updater\Temp\..."), which are not inside that folder on this machine, so none is
        /// downloaded (README).
        /// </summary>
        [Fact]
        public void UpdateCheckMarksANewerVersionForTheNextStart()
        {
            using (BehindTheChecks.Pass())
            {
                chat.EditMembers(doc =>
                {
                    // Version 8 is newer than the client's 7; the finally restores 7 and removes
                    // the update element so later logins see no update.
                    doc.Root.SetAttributeValue("latestVersion", 8);
                    doc.Root.Add(new XElement("update", new XElement("file", new XAttribute("url", "localhost:26603/"), new XAttribute("name", "TordaVel.exe"))));
                });
                try
                {
                    SignOutAndIn(login => Ui.Find<Button>(login, "LoginButton").PerformClick());

                    Assert.True(Ui.Pump(() => UpdateMark() == "true"));
                    Assert.True(AppController.Instance.SessionManager.IsAuthenticated);
                }
                finally
                {
                    chat.EditMembers(doc =>
                    {
                        doc.Root.SetAttributeValue("latestVersion", 7);
                        doc.Root.Element("update").Remove();
                    });
                    // With false, DeleteSubKeyTree does not throw when the key was never written.
                    Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\RalviRel", false);
                }
            }
        }

        static string UpdateMark()
        {
            // Null while the key does not exist, so the poll keeps waiting.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RalviRel\TordaVel"))
                return key == null ? null : key.GetValue("TordaVelUpdate") as string;
        }
    }
}
