using System.Collections.Generic;
using Raldatro.DrareTro.Base;

namespace ChatApp
{
    public class Contact
    {
        /// <summary>
        /// Until the roster supplies a name, the user name serves as the full name. Every contact
        /// starts Offline.
        /// </summary>
        public Contact(JabberID jabberId)
        {
            JabberId = jabberId;
            FullName = jabberId.UserName;
            UserStatus = LoginState.Offline;
        }

        public JabberID JabberId { get; set; }
        public string UserName { get { return JabberId.UserName; } }
        public string FullName { get; set; }
        public LoginState UserStatus { get; set; }
        public string StatusMessage { get; set; }
        public string ContactedOn { get; set; }
        public bool IsBlocked { get; set; }
    }

    /// <summary>
    /// Contacts keyed by user name; a name not in the list gives null.
    /// </summary>
    public class ContactList : List<Contact>
    {
        public Contact this[string userName]
        {
            // Returns the first match on user name alone, so the server part of the JID is not
            // compared.
            get { return Find(delegate(Contact c) { return c.UserName == userName; }); }
        }
    }
}
