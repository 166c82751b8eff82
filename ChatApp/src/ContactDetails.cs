/*
 * Shows a read-only dialog with one contact's vCard details. The constructor stores the Jabber ID,
 * and the Load handler fetches the vCard for its bare JID and fills the value labels laid out by
 * InitializeComponent. The OK button closes the form, and resizing stretches the title label to
 * the form's width. Any exception during loading is logged and swallowed, so the dialog still
 * opens with whatever labels were filled before the failure.
 */
using System;
using System.Windows.Forms;
using Raldatro.DrareTro.Base;
using ChatApp.Controllers;

namespace ChatApp
{
    public partial class ContactDetails : ComponentFactory.Krypton.Toolkit.KryptonForm
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ContactDetails));
        /// <summary>
        /// Set by the constructor and read by Load through BareJID. A null value makes Load throw
        /// inside its try block, where the error is only logged.
        /// </summary>
        private JabberID m_remoteUser;
        public JabberID RemoteUser
        {
            get { return m_remoteUser; }
            set { m_remoteUser = value; }
        }

        public ContactDetails(JabberID remoteUser)
        {
            InitializeComponent();
            this.RemoteUser = remoteUser;
        }

        private void ContactDetails_Resize(object sender, EventArgs e)
        {
            lblTitle.Width = this.Width;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ContactDetails_Load(object sender, EventArgs e)
        {
            try
            {
                Raldatro.DrareTro.Core.IQ.vCard.vCardResponse vCardResponse = VCardHandler.GetVCard(this.RemoteUser.BareJID);
                if (vCardResponse != null && vCardResponse.VCard != null)
                {
                    lblVCardName.Text = vCardResponse.VCard.FirstName;
                    lblVCardCompany.Text = vCardResponse.VCard.Company;
                    lblVCardCountry.Text = vCardResponse.VCard.Country;
                    // A null or empty industry falls back to fixed text. Name, company and country
                    // are shown as returned, so they may be blank.
                    lblVCardIndustry.Text = !String.IsNullOrEmpty(vCardResponse.VCard.Industry) ? vCardResponse.VCard.Industry : "Not Specifed";
                    string sMembership = "Free Member";
                    // IsDefined guards the cast, so an integer outside the enum keeps the default
                    // text, as does a defined member other than GK or SK. A value Convert cannot
                    // turn into an integer throws into the catch, which leaves the membership
                    // label unset.
                    if (Enum.IsDefined(typeof(ChatApp.Controllers.En_Membership_Type), Convert.ToInt32(vCardResponse.VCard.Membership)))
                    {
                        switch ((ChatApp.Controllers.En_Membership_Type)Convert.ToInt32(vCardResponse.VCard.Membership))
                        {
                            case ChatApp.Controllers.En_Membership_Type.GK:
                                {
                                    sMembership = "Gold Key Member";
                                }
                                break;
                            case ChatApp.Controllers.En_Membership_Type.SK:
                                {
                                    sMembership = "Silver Key Member";
                                }
                                break;
                        }
                    }
                    lblVCardMembership.Text = sMembership;

                    // The designer gives lblTitle text with a {0} placeholder, which is filled
                    // here with the first name. This works only while the placeholder is still in
                    // the label's text.
                    lblTitle.Text = string.Format(lblTitle.Text , vCardResponse.VCard.FirstName);
                }
                else
                {
                    // Reached when no response or no vCard came back, so the detail labels stay
                    // empty and the title text replaces the placeholder.
                    lblTitle.Text = "This user has not joined TordaVel.";
                }
            }
            catch (Exception ex)
            {
                // Message, stack trace and inner exception are logged as three separate entries.
                log.Error("Exception: " + ex.Message);
                log.Error("Exception: " + ex.StackTrace);
                log.Error("Exception: " + ex.InnerException);
            }
        }
    }
}
