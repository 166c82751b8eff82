using System;
using System.Drawing;
using System.Windows.Forms;
using ChatApp.Controllers;
using ChatApp.Model;
using ComponentFactory.Krypton.Toolkit;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Presence;

namespace ChatApp
{
    /// <summary>
    /// Finds members through the web service and adds one to the contact list, or invites one by email.
    /// </summary>
    public class AddContact : KryptonForm
    {
        private readonly TextBox searchText = new TextBox();
        private readonly ComboBox searchType = new ComboBox();
        private readonly ListView results = new ListView();
        private readonly TKMessageBox tkMessageBox = new TKMessageBox();
        private readonly JabberID contactId;

        public AddContact(JabberID jabberId, bool search, string text)
        {
            contactId = jabberId;
            // For a member already on the list, the form is disposed before any layout, so the
            // caller receives a disposed, empty form.
            if (jabberId != null && AppController.Instance.Contacts[jabberId.UserName] != null)
            {
                tkMessageBox.TKShowDialog("This member is already in your contact list.", "Information");
                Dispose();
                return;
            }
            Text = "Add Contact";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(460, 320);
            searchText.Text = text;
            searchText.SetBounds(12, 12, 220, 22);
            searchType.DropDownStyle = ComboBoxStyle.DropDownList;
            searchType.Items.AddRange(new object[] { En_Search_Type.SEARCH_BY_USERNAME, En_Search_Type.SEARCH_BY_FULLNAME, En_Search_Type.SEARCH_BY_COMPANY, En_Search_Type.SEARCH_BY_PRODUCTS, En_Search_Type.SEARCH_DEFAULT });
            // Starting on the first entry keeps SelectedItem non-null. DropDownList allows no free
            // text, so the cast in Search always gets a search type.
            searchType.SelectedIndex = 0;
            searchType.SetBounds(240, 12, 130, 22);
            Button find = AddButton("Search", 376, 10);
            find.Click += delegate { Search(); };
            results.View = View.Details;
            results.FullRowSelect = true;
            results.Columns.Add("Name", 140);
            results.Columns.Add("Username", 100);
            results.Columns.Add("Company", 120);
            results.Columns.Add("Country", 80);
            results.SetBounds(12, 44, 436, 228);
            Controls.Add(searchText);
            Controls.Add(searchType);
            Controls.Add(results);
            Button invite = AddButton("Invite", 204, 284);
            invite.Click += delegate { Invite(); };
            Button add = AddButton("Add", 288, 284);
            add.Click += delegate { Add(); };
            Button cancel = AddButton("Cancel", 372, 284);
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = find;
            CancelButton = cancel;
            // Searching on Load lets the results fill only once the form is showing. An empty
            // prefill skips the search.
            if (search && !string.IsNullOrEmpty(text))
                Load += delegate { Search(); };
        }

        private Button AddButton(string text, int x, int y)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(x, y, 76, 26);
            Controls.Add(button);
            return button;
        }

        public void Search()
        {
            // Clearing first means a null result leaves an empty list rather than the previous
            // results.
            results.Items.Clear();
            MemberInfo[] members = new WebServiceController().SearchMember(searchText.Text, (En_Search_Type)searchType.SelectedItem);
            if (members == null)
                return;
            foreach (MemberInfo member in members)
            {
                ListViewItem item = new ListViewItem(new[] { member.Name, member.UserName, member.Company, member.Country });
                // The Tag carries the member so Selected can recover it from the row.
                item.Tag = member;
                results.Items.Add(item);
            }
        }

        private MemberInfo Selected()
        {
            // Only the first selected row counts. With nothing selected this is null.
            return results.SelectedItems.Count > 0 ? (MemberInfo)results.SelectedItems[0].Tag : null;
        }

        private void Invite()
        {
            MemberInfo member = Selected();
            if (member != null)
                new WebServiceController().SendInvitationEmail(member.member_id);
        }

        /// <summary>
        /// Puts the chosen member (or the one the form was opened for) on the roster and asks for their presence.
        /// </summary>
        public void Add()
        {
            MemberInfo member = Selected();
            // A selected row takes precedence over the id the form was opened with. Without
            // either, nothing is added.
            JabberID jid = member != null ? new JabberID(member.member_id + Constants.SERVER_NAME) : contactId;
            if (jid == null)
                return;
            AppController controller = AppController.Instance;
            string name = member != null ? member.Name : jid.UserName;
            // The roster item goes out before the subscription request.
            controller.SessionManager.Send(new RosterAdd(jid.BareJID, name));
            controller.BeginSend(new SubscribeRequest(jid.BareJID, controller.CurrentUser));
            // The local list is keyed by user name, so an existing entry is not added twice.
            if (controller.Contacts[jid.UserName] == null)
            {
                Contact contact = new Contact(jid.BareJID);
                contact.FullName = name;
                controller.Contacts.Add(contact);
            }
            controller.MainWindow.LoadContacts();
            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }
    }
}
