using System;
using System.Drawing;
using System.Windows.Forms;
using ChatApp.Controllers;
using ChatApp.Model;
using ChatApp.Properties;
using ComponentFactory.Krypton.Toolkit;
using Raldatro.DrareTro.Base;

namespace ChatApp
{
    /// <summary>
    /// The contact list: contacts grouped by state, the user's own state, and the menus of the client.
    /// </summary>
    public class MainWindow : KryptonForm
    {
        public delegate void VisitorArrived();
        public delegate void VisitorLeft();
        public event VisitorArrived OnVisitorArrived;
        public event VisitorLeft OnVisitorLeft;

        public LanguageInfo languages;
        private readonly TreeView contactTree = new TreeView();
        private readonly ComboBox status = new ComboBox();
        private readonly Label userLabel = new Label();
        private readonly TKMessageBox tkMessageBox = new TKMessageBox();

        public MainWindow()
        {
            Text = "TordaVel";
            Name = "MainWindow";
            ClientSize = new Size(260, 480);
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("TordaVel");
            // These dialogs are modal; the file transfer window is not.
            file.DropDownItems.Add("Add Contact...", null, delegate { new AddContact(null, false, string.Empty).ShowDialog(); });
            file.DropDownItems.Add("Preferences...", null, delegate { new preference().ShowDialog(); });
            file.DropDownItems.Add("File Transfers", null, delegate { FileTransferWindow.getInstance().Show(); });
            file.DropDownItems.Add("About", null, delegate { new About().ShowDialog(); });
            file.DropDownItems.Add("Sign Out", null, delegate { SignOut(); });
            file.DropDownItems.Add("Exit", null, delegate { AppController.Instance.ExitApplication(); });
            menu.Items.Add(file);
            userLabel.SetBounds(8, 30, 244, 20);
            userLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            status.DropDownStyle = ComboBoxStyle.DropDownList;
            status.Items.AddRange(new object[] { LoginState.Online, LoginState.Away, LoginState.Busy, LoginState.Offline });
            status.SetBounds(8, 52, 244, 22);
            status.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // SelectionChangeCommitted fires only on the user's own choice. Setting SelectedItem
            // in LoadContacts therefore does not send presence again.
            status.SelectionChangeCommitted += delegate { SetStatus((LoginState)status.SelectedItem); };
            contactTree.SetBounds(8, 80, 244, 392);
            contactTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            contactTree.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { OpenChat(e.Node.Tag as Contact); };
            ContextMenuStrip contactMenu = new ContextMenuStrip();
            contactMenu.Items.Add("Send Message", null, delegate { OpenChat(SelectedContact); });
            contactMenu.Items.Add("Details", null, delegate { if (SelectedContact != null) new ContactDetails(SelectedContact.JabberId).ShowDialog(); });
            contactMenu.Items.Add("Message History", null, delegate { ShowHistory(SelectedContact); });
            contactMenu.Items.Add("Block / Allow", null, delegate { ToggleBlock(SelectedContact); });
            contactTree.ContextMenuStrip = contactMenu;
            Controls.Add(contactTree);
            Controls.Add(status);
            Controls.Add(userLabel);
            Controls.Add(menu);
            MainMenuStrip = menu;
            Load += MainWindow_Load;
            // Closing the contact list logs the user out.
            FormClosed += delegate { AppController.Instance.Logout(); };
        }

        public Contact SelectedContact
        {
            get { return contactTree.SelectedNode == null ? null : contactTree.SelectedNode.Tag as Contact; }
        }

        public TreeView ContactTree
        {
            get { return contactTree; }
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {
            // If login does not succeed the window closes. The close is deferred until Load has
            // returned.
            if (!AppController.Instance.ShowLogin(false))
                BeginInvoke(new MethodInvoker(Close));
        }

        /// <summary>
        /// Rebuilds the tree from the contacts, one group per state.
        /// </summary>
        public void LoadContacts()
        {
            AppController controller = AppController.Instance;
            userLabel.Text = controller.Vcard == null ? string.Empty : controller.Vcard.FirstName;
            status.SelectedItem = controller.DefaultLoginStatus;
            // Repainting is held off while the whole tree is rebuilt.
            contactTree.BeginUpdate();
            contactTree.Nodes.Clear();
            // Group nodes are keyed by state name. Every contact's state must be one of these
            // four, because its group is looked up by that name.
            foreach (LoginState state in new[] { LoginState.Online, LoginState.Away, LoginState.Busy, LoginState.Offline })
                contactTree.Nodes.Add(state.ToString(), state.ToString());
            foreach (Contact contact in controller.Contacts)
            {
                TreeNode node = contactTree.Nodes[contact.UserStatus.ToString()].Nodes.Add(contact.UserName, NodeText(contact));
                node.Tag = contact;
            }
            contactTree.ExpandAll();
            contactTree.EndUpdate();
        }

        private static string NodeText(Contact contact)
        {
            return contact.FullName + (contact.IsBlocked ? " (blocked)" : string.Empty) + (string.IsNullOrEmpty(contact.StatusMessage) ? string.Empty : " - " + contact.StatusMessage);
        }

        /// <summary>
        /// The jid is not used; the whole tree is rebuilt.
        /// </summary>
        public void UpdateContactTreeView(JabberID jid)
        {
            LoadContacts();
        }

        public void OpenCategory(string category)
        {
            // Only the top-level group nodes are searched.
            TreeNode[] nodes = contactTree.Nodes.Find(category, false);
            if (nodes.Length > 0)
            {
                nodes[0].Expand();
                contactTree.SelectedNode = nodes[0];
            }
        }

        public void MainWindow_OnVisitorArrived()
        {
            if (OnVisitorArrived != null)
                OnVisitorArrived();
        }

        public void MainWindow_OnVisitorLeft()
        {
            if (OnVisitorLeft != null)
                OnVisitorLeft();
        }

        /// <summary>
        /// Opens (or brings up) the conversation with a contact, at the resource the clients sign in with.
        /// </summary>
        public MessagingWindow OpenChat(Contact contact)
        {
            if (contact == null)
                return null;
            // Chats always go to the bare JID plus the configured resource, whatever resource the
            // contact is known by.
            MessagingWindow window = AppController.Instance.GetMessageWindow(new JabberID(contact.JabberId.ToBareString() + "/" + Settings.Default.Resource));
            window.Show();
            window.Activate();
            return window;
        }

        public void SetStatus(LoginState state)
        {
            AppController.Instance.DefaultLoginStatus = state;
            AppController.Instance.SendCurrentPresence(state);
        }

        private void ShowHistory(Contact contact)
        {
            if (contact == null)
                return;
            frmMessageHistory history = new frmMessageHistory();
            history.RemoteUser = contact.JabberId;
            history.FullName = contact.FullName;
            history.Show();
        }

        private void ToggleBlock(Contact contact)
        {
            if (contact == null)
                return;
            PrivacyListController controller = new PrivacyListController();
            // The local flag is flipped after the request is sent, and the tree is rebuilt so "
            // (blocked)" shows or goes.
            if (contact.IsBlocked)
                controller.UnBlockContact(contact.JabberId);
            else
                controller.BlockContact(contact.JabberId);
            contact.IsBlocked = !contact.IsBlocked;
            LoadContacts();
        }

        private void SignOut()
        {
            AppController.Instance.Logout();
            Hide();
            // After signing out the login is shown again. If it is not completed, the window
            // closes.
            if (AppController.Instance.ShowLogin(false))
                Show();
            else
                Close();
        }
    }
}
