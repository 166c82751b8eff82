using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.vCard;

namespace ChatApp.Controllers
{
    public static class VCardHandler
    {
        /// <summary>
        /// Asks the server for a user's vCard; null when no answer or not a vCard came back.
        /// </summary>
        public static vCardResponse GetVCard(JabberID jid)
        {
            return AppController.Instance.SessionManager.Send(new vCardRequest(jid.BareJID)) as vCardResponse;
        }
    }
}
