using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ChatApp.Model;
using ComponentFactory.Krypton.Toolkit;
using Raldatro.DrareTro.Base;

namespace ChatApp
{
    /// <summary>
    /// Picks online contacts to bring into a conversation.
    /// </summary>
    public class Invite : KryptonForm
    {
        private readonly CheckedListBox contacts = new CheckedListBox();
        private readonly List<AccountCcInfo> newAccountCCList = new List<AccountCcInfo>();

        public Invite(List<AccountCcInfo> accountCCList, JabberID remoteUser)
        {
            Text = "Invite to Conversation";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(280, 300);
            contacts.CheckOnClick = true;
            contacts.SetBounds(12, 12, 256, 240);
            foreach (Contact contact in AppController.Instance.Contacts)
            {
                // Lists only contacts who are not offline, are not the remote user and are not
                // already in the conversation. Matching is by user name.
                if (contact.UserStatus != LoginState.Offline && contact.UserName != remoteUser.UserName && !accountCCList.Exists(delegate(AccountCcInfo a) { return a.Userid == contact.UserName; }))
                    contacts.Items.Add(new ContactItem(contact));
            }
            Button ok = new Button();
            ok.Text = "Invite";
            ok.SetBounds(108, 264, 76, 26);
            ok.Click += ok_Click;
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(192, 264, 76, 26);
            Controls.AddRange(new Control[] { contacts, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public List<AccountCcInfo> NewAccountCCList
        {
            get { return newAccountCCList; }
        }

        public CheckedListBox ContactsList
        {
            get { return contacts; }
        }

        private void ok_Click(object sender, EventArgs e)
        {
            foreach (ContactItem item in contacts.CheckedItems)
            {
                AccountCcInfo info = new AccountCcInfo();
                info.Userid = item.Contact.UserName;
                info.Username = item.Contact.FullName;
                newAccountCCList.Add(info);
            }
            // With nothing checked the caller gets Cancel. OK therefore always means at least one
            // new member. Setting DialogResult also closes the form.
            DialogResult = newAccountCCList.Count > 0 ? DialogResult.OK : DialogResult.Cancel;
        }

        private class ContactItem
        {
            public readonly Contact Contact;

            public ContactItem(Contact contact)
            {
                Contact = contact;
            }

            /// <summary>
            /// CheckedListBox shows this text for each entry.
            /// </summary>
            public override string ToString()
            {
                return Contact.FullName;
            }
        }
    }
}
