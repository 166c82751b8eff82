/*
 * Builds the data forms used to request voice in a multi-user chat room and to approve such a
 * request, sharing the field names held as constants.
 */
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Core.MultiUserChat
{
    public class VoiceRequestFields
    {
        /// <summary>
        /// Field variable names shared by both forms; FormType is the value placed in the FORM_TYPE
        /// field.
        /// </summary>
        public const string Allow = "muc#request_allow";
        public const string FormType = "http://jabber.org/protocol/muc#request";
        public const string RequestedRole = "muc#role";
        public const string RoomNick = "muc#roomnick";
        public const string User = "muc#jid";

        #region Constructors

        /// <summary>
        /// All members are static
        /// </summary>
        private VoiceRequestFields()
        {
        }

        #endregion

        #region Public Methods

        public static DataForm BuildVoiceRequestApprovalForm()
        {
            // Returns a new form on each call, so callers can fill User and RoomNick without
            // affecting other forms; Requested role defaults to participant, and Grant voice
            // starts false.
            DataForm d = new DataForm
                             {
                                 Title = "Voice request",
                                 Instructions =
                                     "To approve this request for voice, select \"Grant voice to this person\" checkbox and click OK. To skip this request, click the cancel button."
                             };
            d.Fields.Add(new HiddenField(string.Empty, "FORM_TYPE", false, FormType));
            d.Fields.Add(new TextSingleField("Requested role", RequestedRole, false, "participant"));
            d.Fields.Add(new TextSingleField("User ID", User, false, string.Empty));
            d.Fields.Add(new TextSingleField("Room Nickname", RoomNick, false, string.Empty));
            d.Fields.Add(new BooleanField("Grant voice", Allow, false, false));
            return d;
        }

        public static DataSubmit BuildVoiceRequestForm()
        {
            // The request form carries only FORM_TYPE, as an untyped field rather than a hidden
            // one, and the requested role participant.
            var d = new DataSubmit();
            d.Fields.Add(new UntypedDataField(string.Empty, "FORM_TYPE", false, FormType));
            d.Fields.Add(new TextSingleField("Requested role", RequestedRole, false, "participant"));
            return d;
        }

        #endregion
    }
}
