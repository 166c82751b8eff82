using System;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.Extensions.Data;

namespace Raldatro.DrareTro.Administration.MultiUserChat
{
    /// <summary>
    /// Represents a Multi User Chat room
    /// </summary>
    public class MultiUserChatRoom
    {
        #region Private Attributes
        private JabberID _jid;
        private Session _connection;
        private static Type _resultFormType;
        private string _name;
        private string _description;
        private int _occupants;
        private string _lang;
        private string _subject;
        private bool _hasDetails;
        #endregion

        #region Constructors
        /// <summary>
        /// Create a new MultiUserChat room instance using information gathered from Service Discovery
        /// A call to GetDetails() is required to retrieve more complete information
        /// </summary>
        /// <param name="jid">The room's JID</param>
        /// <param name="connection">The XMPP connection to use</param>
        public MultiUserChatRoom(JabberID jid, Session connection)
        {
            _hasDetails = false;
            _jid = jid;
            _connection = connection;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Create a new MultiUserChat room instance using information gathered from one of it's results forms (usually from browsing or room creation)
        /// </summary>
        /// <param name="jid">The room's JID</param>
        /// <param name="connection">The XMPP connection to use</param>
        /// <param name="config">The DataSubmit instance containing the ResultForm from which the room is built</param>
        public static MultiUserChatRoom Create(JabberID jid, Session connection, DataSubmit config)
        {
            MultiUserChatRoom room;

            room = new MultiUserChatRoom(jid, connection);
            room._hasDetails = true;
            room._name = FieldText(config, "muc#roomconfig_roomname");
            room._description = FieldText(config, "muc#roomconfig_roomdesc");
            room._lang = FieldText(config, "muc#roomconfig_lang");
            // A configuration form carries no occupant count (a room just made has none).
            int.TryParse(FieldText(config, "muc#roominfo_occupants"), out room._occupants);
            room._subject = FieldText(config, "muc#roominfo_subject");
            return room;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Change the affiliation of a list of users in the current room
        /// </summary>
        /// <param name="newAffiliation">The new affiliation to apply</param>
        /// <param name="users">The users for which to change affiliation</param>
        public void ChangeAffiliation(MUCAffiliationEnum newAffiliation, JabberIDCollection users)
        {
            AdminItem[] oldAffiliations;
            AdminSetRequest request;
            IQResultResponse result;
            int i;

            // The current affiliate list is fetched first so that users already listed are updated
            // in place rather than added twice; a failure here throws before anything is sent.
            oldAffiliations = new AdminItem[this.GetAffiliates().Count];
            ((System.Collections.ICollection)this.GetAffiliates()).CopyTo(oldAffiliations, 0);
            request = new AdminSetRequest();
            foreach (JabberID jid in users)
            {
                // The loop index outlives the loop: it equals the array length only when no
                // existing entry matched this user.
                for (i = 0; i < oldAffiliations.Length; ++i)
                {
                    if (oldAffiliations[i].ItemJID.Equals(jid, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
                    {
                        // Marking the attribute dirty is what makes this entry qualify for the
                        // request in the second pass below.
                        oldAffiliations[i].Affiliation = newAffiliation;
                        request.Items.Add(oldAffiliations[i]);
                        break;
                    }
                }
                // No existing affiliate matched, so a fresh item carrying only the JID and new
                // affiliation is added.
                if (i >= oldAffiliations.Length)
                {
                    AdminItem newItem = new AdminItem();
                    newItem.Affiliation = newAffiliation;
                    newItem.ItemJID = jid;
                    request.Items.Add(newItem);
                }
            }
            // Only entries touched above are sent; untouched affiliates are left out of the
            // request. An empty users collection sends a request with no items.
            request.From = this._connection.ClientJID;
            request.To = this._jid;
            // Both a transport-level error and a non-result reply are reported with the same
            // localized message, and the underlying exception is not passed on.
            if (IQGetSetSendReceive(request, out result) == null)
            {
                if (result.IQType != IQTypeEnum.result)
                {
                    throw new ApplicationException(Localizer.GetString("UnableToGetChangeAffiliation"));
                }
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetChangeAffiliation"));
            }

        }

        /// <summary>
        /// Change the role of a list of users in the current room
        /// </summary>
        /// <param name="newRole">The new role to apply</param>
        /// <param name="users">The users for which to change affiliation</param>
        public void ChangeRole(MUCRoleEnum newRole, JabberIDCollection users)
        {
            AdminSetRequest adminRequest;
            IQResultResponse adminResult;
            AdminItem adminItem;

            adminRequest = new AdminSetRequest();
            adminRequest.To = _jid;

            foreach (JabberID user in users)
            {
                adminItem = new AdminItem();
                // Roles are addressed by room nickname, so each JID is expected to carry the
                // occupant's nickname as its resource part.
                adminItem.NickName = user.Resource;
                adminItem.Role = newRole;
                adminRequest.Items.Add(adminItem);
            }
            if (IQGetSetSendReceive(adminRequest, out adminResult) == null)
            {
                if (adminResult.IQType != IQTypeEnum.result)
                {
                    throw new ApplicationException(Localizer.GetString("UnableToGetChangeRole"));
                }
            }
            else
            {
                // This branch throws InvalidOperationException while a non-result reply throws
                // ApplicationException, so callers catching one type miss the other.
                throw new InvalidOperationException(Localizer.GetString("UnableToGetChangeRole"));
            }

        }

        #endregion

        /// <summary>
        /// Returns the name of the MultiUserChat room
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Destroy the current room
        /// </summary>
        /// <param name="reason">Reason as to why the room is being destryoed</param>
        /// <returns></returns>
        public void Destroy(string reason)
        {
            DestroyRoomRequest request;
            IQResultResponse result;

            request = new DestroyRoomRequest(this._jid);
            request.From = this._connection.ClientJID;
            // A null reason leaves the destroy element without a reason; an empty string is still
            // sent.
            if (reason != null)
            {
                request.DestroyReason = reason;
            }
            if (IQGetSetSendReceive(request, out result) == null)
            {
                if (result.IQType != IQTypeEnum.result)
                {
                    throw new ApplicationException(Localizer.GetString("UnableToDestroyMUCRoom"));
                }
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToDestroyMUCRoom"));
            }
        }

        /// <summary>
        /// Gets the current occupants
        /// </summary>
        /// <returns></returns>
        public AdminItemCollection GetOccupants()
        {
            AdminGetRequest adminRequest;
            AdminResultResponse adminResult;
            IQErrorException ex;

            adminRequest = new AdminGetRequest();
            adminRequest.To = _jid;
            // A single item carrying the participant role is the query filter that selects which
            // occupants the server lists.
            adminRequest.Items.Add(new AdminItem(MUCRoleEnum.Participant));
            // The reply is accepted unless its type is error, so any non-error reply returns its
            // items.
            if ((ex = IQGetSetSendReceive(adminRequest, out adminResult)) == null && adminResult.IQType != IQTypeEnum.error)
            {
                return adminResult.Items;
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetOccupants"), ex);
            }
        }

        /// <summary>
        /// Gets the current affiliates
        /// </summary>
        /// <returns></returns>
        public AdminItemCollection GetAffiliates()
        {
            AdminGetRequest adminRequest;
            AdminResultResponse adminResult;
            IQErrorException ex;

            adminRequest = new AdminGetRequest();
            adminRequest.To = _jid;
            // The owner affiliation in the query item selects which affiliates are listed.
            adminRequest.Items.Add(new AdminItem(MUCAffiliationEnum.Owner));
            if ((ex = IQGetSetSendReceive(adminRequest, out adminResult)) == null && adminResult.IQType != IQTypeEnum.error)
            {
                return adminResult.Items;
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetAffiliates"), ex);
            }
        }

        /// <summary>
        /// Retrieve room details from the server
        /// </summary>
        public void GetDetails()
        {
            DataResult roomInfo;
            DiscoveryInfoRequest discoRequest;
            DiscoveryInfoResponse discoResult;
            IQErrorException ex;

            discoRequest = new DiscoveryInfoRequest(this._jid);
            discoRequest.From = this._connection.ClientJID;
            if ((ex = IQGetSetSendReceive(discoRequest, out discoResult)) == null)
            {
                // A reply that does not carry room information is treated as a failure even though
                // the exchange itself succeeded.
                if ((roomInfo = discoResult.Extensions[typeof(DataResult)] as DataResult) != null && roomInfo.Items.Count > 0)
                {
                    // The name is not refreshed here; instances built with the constructor keep
                    // the node part of the room JID as their name.
                    if (_name == null)
                    {
                        _name = _jid.UserName;
                    }
                    _hasDetails = true;
                    DataFields info = roomInfo.Items[0].Fields;
                    this._description = Convert.ToString(info[RoomInfoFields.Description].Value);
                    this._lang = Convert.ToString(info[RoomInfoFields.Lang].Value);
                    this._subject = Convert.ToString(info[RoomInfoFields.Subject].Value);
                    this._occupants = Convert.ToInt32(info[RoomInfoFields.Occupants].Value);
                }
                else
                {
                    throw new ApplicationException(Localizer.GetString("UnableToGetMUCDetails"));
                }
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetMUCDetails"), ex);
            }
        }

        /// <summary>
        /// Retrieves the configuration of the room
        /// </summary>
        /// <returns></returns>
        public DataForm GetConfiguration()
        {
            RoomConfigurationOptionsRequest request;
            RoomConfigurationOptionsResponse result;
            DataForm config;
            IQErrorException ex;

            request = new RoomConfigurationOptionsRequest();
            request.To = this._jid;
            request.From = this._connection.ClientJID;
            if ((ex = IQGetSetSendReceive(request, out result)) == null)
            {
                config = result.DataElements;
                if (config != null)
                {
                    // we have the config form
                    return config;
                }
                else
                {
                    throw new ApplicationException(Localizer.GetString("NoConfigAvailable"));
                }
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetConfig"), ex);
            }
        }

        /// <summary>
        /// Submit a new configuration form 
        /// </summary>
        /// <param name="submitForm">The submit form containing the configuration</param>
        public void SetConfiguration(DataSubmit submitForm)
        {
            RoomConfigurationRequest request;
            IQResultResponse result;
            IQErrorException ex;

            request = new RoomConfigurationRequest(this._jid, submitForm);
            request.From = this._connection.ClientJID;
            if ((ex = IQGetSetSendReceive(request, out result)) == null)
            {
                // An explicit error reply and any other non-result type are reported with
                // different messages.
                switch (result.IQType)
                {
                    case IQTypeEnum.result:
                        break;
                    case IQTypeEnum.error:
                        throw new ApplicationException(Localizer.GetString("ErrorSubmitConfig"));
                    default:
                        throw new ApplicationException(Localizer.GetString("UnableToGetSubmitConfig"));
                }
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetSubmitConfig"), ex);
            }
        }

        private static string FieldText(DataSubmit form, string var)
        {
            DataField field = form.Fields[var];
            return field == null ? null : Convert.ToString(field.Value);
        }

        /// <summary>
        /// Sends an IQ and takes its reply as the expected result packet; any other reply, an error
        /// or none, comes back as the returned exception.
        /// </summary>
        private IQErrorException IQGetSetSendReceive<T>(Packet request, out T result) where T : Packet
        {
            Packet response = _connection.Send(request);
            result = response as T;
            return result == null ? new IQErrorException(response) : null;
        }

        #region Public Accessors

        public JabberID RoomJID
        {
            get { return _jid; }
        }
        
        public string Name
        {
            get
            {
                // Until details are known the node part of the room JID stands in for the name.
                if (_hasDetails)
                {
                    return _name;
                }
                return _jid.UserName;
            }
        }
        
        public string Description
        {
            get
            {
                if (_hasDetails)
                {
                    return _description;
                }
                // Without details the description also falls back to the JID node, so it equals
                // the name.
                return _jid.UserName;
            }
        }
        
        /// <summary>
        /// Zero until details are loaded or the room is built from a form.
        /// </summary>
        public int Occupants
        {
            get { return _occupants; }
        }
        
        public string Lang
        {
            get { return _lang; }
        }
        
        public string Subject
        {
            get { return _subject; }
        }

        public Session XMPPConnection
        {
            get
            {
                return _connection;
            }
        }

        #endregion

    }
}
