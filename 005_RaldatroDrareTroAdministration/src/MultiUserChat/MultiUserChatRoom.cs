using System;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.Message;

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
            MultiUserChatRoom retVal;

            retVal = new MultiUserChatRoom(jid, connection);
            retVal._hasDetails = true;
            retVal._name = config.GetElementValueFromTag("muc#roomconfig_roomname");
            retVal._description = config.GetElementValueFromTag("muc#roomconfig_roomdesc");
            retVal._lang = config.GetElementValueFromTag("muc#roomconfig_lang");
            // Throws if the occupants field is missing or not an integer, so the form must carry
            // muc#roominfo_occupants.
            retVal._occupants = int.Parse(config.GetElementValueFromTag("muc#roominfo_occupants"));
            retVal._subject = config.GetElementValueFromTag("muc#roominfo_subject");
            return retVal;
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
            AdminIQ request;
            AdminIQ result;
            IQErrorException ex;
            int i;

            // The current affiliate list is fetched first so that users already listed are updated
            // in place rather than added twice; a failure here throws before anything is sent.
            oldAffiliations = this.GetAffiliates().ToArray();
            request = new AdminIQ();
            foreach (JabberID jid in users)
            {
                // The loop index outlives the loop: it equals the array length only when no
                // existing entry matched this user.
                for (i = 0; i < oldAffiliations.Length; ++i)
                {
                    if (oldAffiliations[i].JID.Match(jid))
                    {
                        // Marking the attribute dirty is what makes this entry qualify for the
                        // request in the second pass below.
                        oldAffiliations[i].DirtyAttributes["affiliation"] = true;
                        oldAffiliations[i].Affiliation = newAffiliation;
                        break;
                    }
                }
                // No existing affiliate matched, so a fresh item carrying only the JID and new
                // affiliation is added.
                if (i >= oldAffiliations.Length)
                {
                    AdminItem newItem = new AdminItem();
                    newItem.Affiliation = newAffiliation;
                    newItem.JID = jid;
                    request.Items.Add(newItem);
                }
            }
            // Only entries touched above are sent; untouched affiliates are left out of the
            // request. An empty users collection sends a request with no items.
            foreach (AdminItem aff in oldAffiliations)
            {
                if (aff.DirtyAttributes.Count > 0)
                {
                    request.Items.Add(aff);
                }
            }
            request.From = this._connection.LocalJID;
            request.To = this._jid;
            // Both a transport-level error and a non-result reply are reported with the same
            // localized message, and the underlying exception is not passed on.
            if ((ex = _connection.IQGetSetSendReceive(request, out result)) == null)
            {
                if (result.IQType != IQType.result)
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
            AdminIQ adminRequest;
            AdminIQ adminResult;
            AdminItem adminItem;
            IQErrorException ex;

            adminRequest = new AdminIQ();
            adminRequest.To = _jid;

            foreach (JabberID user in users)
            {
                adminItem = new AdminItem();
                // Roles are addressed by room nickname, so each JID is expected to carry the
                // occupant's nickname as its resource part.
                adminItem.Nick = user.Resource;
                adminItem.Role = newRole;
                adminRequest.Items.Add(adminItem);
            }
            if ((ex = _connection.IQGetSetSendReceive(adminRequest, out adminResult)) == null)
            {
                if (adminResult.IQType != IQType.result)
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
            return _name;
        }

        /// <summary>
        /// Destroy the current room
        /// </summary>
        /// <param name="reason">Reason as to why the room is being destryoed</param>
        /// <returns></returns>
        public void Destroy(string reason)
        {
            AdminIQ request;
            AdminIQ result;
            IQErrorException ex;

            request = new AdminIQ();
            request.To = this._jid;
            request.From = this._connection.LocalJID;
            request.Destroy = new Destroy();
            // A null reason leaves the destroy element without a reason; an empty string is still
            // sent.
            if (reason != null)
            {
                request.Destroy.Reason = reason;
            }
            if ((ex = _connection.IQGetSetSendReceive(request, out result)) == null)
            {
                if (result.IQType != IQType.result)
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
            AdminIQ adminRequest;
            AdminIQ adminResult;
            IQErrorException retVal;

            adminRequest = new AdminIQ();
            adminRequest.To = _jid;
            // A single item carrying the participant role is the query filter that selects which
            // occupants the server lists.
            adminRequest.Items.Add(new AdminItem(MUCRoleEnum.Participant));
            // The reply is accepted unless its type is error, so any non-error reply returns its
            // items.
            if ((retVal = _connection.IQGetSetSendReceive(adminRequest, out adminResult)) == null && adminResult.IQType != IQType.error)
            {
                return adminResult.Items;
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetOccupants"), retVal);
            }
        }

        /// <summary>
        /// Gets the current affiliates
        /// </summary>
        /// <returns></returns>
        public AdminItemCollection GetAffiliates()
        {
            AdminIQ adminRequest;
            AdminIQ adminResult;
            IQErrorException retVal;

            adminRequest = new AdminIQ();
            adminRequest.To = _jid;
            // The owner affiliation in the query item selects which affiliates are listed.
            adminRequest.Items.Add(new AdminItem(MUCAffiliationEnum.Owner));
            if ((retVal = _connection.IQGetSetSendReceive(adminRequest, out adminResult)) == null && adminResult.IQType != IQType.error)
            {
                return adminResult.Items;
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetAffiliates"), retVal);
            }
        }

        /// <summary>
        /// Retrieve room details from the server
        /// </summary>
        public void GetDetails()
        {
            Raldatro.DrareTro.Core.Extensions.Disco.IQ.Info.RetrieveRoomInfo retrieveRoom;
            Raldatro.DrareTro.Core.Extensions.Disco.IQ.Info.RoomInfo roomInfo;
            DiscoIQ discoRequest;
            DiscoIQ discoResult;
            IQErrorException retVal;

            discoRequest = new DiscoIQ();
            discoRequest.To = this._jid;
            discoRequest.From = this._connection.LocalJID;
            retrieveRoom = new Raldatro.DrareTro.Core.Extensions.Disco.IQ.Info.RetrieveRoomInfo();
            discoRequest.QueryTagObject = retrieveRoom;
            if ((retVal = this._connection.IQGetSetSendReceive(discoRequest, out discoResult)) == null)
            {
                // A reply that does not carry room information is treated as a failure even though
                // the exchange itself succeeded.
                if ((roomInfo = discoResult.QueryTagObject as Raldatro.DrareTro.Core.Extensions.Disco.IQ.Info.RoomInfo) != null)
                {
                    // The name is not refreshed here, so after this call Name returns whatever
                    // _name held, which is null for instances built with the constructor.
                    _hasDetails = true;
                    this._description = roomInfo.Description;
                    this._lang = roomInfo.Lang;
                    this._subject = roomInfo.Subject;
                    this._occupants = roomInfo.Occupants;
                }
                else
                {
                    throw new ApplicationException(Localizer.GetString("UnableToGetMUCDetails"));
                }
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetMUCDetails"), retVal);
            }
        }

        /// <summary>
        /// Retrieves the configuration of the room
        /// </summary>
        /// <returns></returns>
        public DataForm GetConfiguration()
        {
            DiscoIQ request;
            DiscoIQ result;
            DataForm config;
            DataForm retVal = null;
            IQErrorException ex;

            request = new DiscoIQ();
            request.To = this._jid;
            request.From = this._connection.LocalJID;
            request.QueryTagObject = new MUCQuery(MUCOwnerQueryType.Owner);
            if ((ex = this._connection.IQGetSetSendReceive(request, out result)) == null)
            {
                config = result.QueryTagObject as DataForm;
                if (config != null)
                {
                    // we have the config form
                    // retrieve as ResultForm
                    if (DataForm.Load(config.TypeName, _connection, ref retVal))
                    {
                        return retVal;
                    }
                    else
                    {
                        return config;
                    }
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
            DiscoIQ request;
            DiscoIQ result;
            IQErrorException retVal;

            request = new DiscoIQ();
            request.To = this._jid;
            request.From = this._connection.LocalJID;
            request.QueryTagObject = submitForm;
            if ((retVal = this._connection.IQGetSetSendReceive(request, out result)) == null)
            {
                // An explicit error reply and any other non-result type are reported with
                // different messages.
                switch (result.IQType)
                {
                    case IQType.result:
                        break;
                    case IQType.error:
                        throw new ApplicationException(Localizer.GetString("ErrorSubmitConfig"));
                    default:
                        throw new ApplicationException(Localizer.GetString("UnableToGetSubmitConfig"));
                }
            }
            else
            {
                throw new ApplicationException(Localizer.GetString("UnableToGetSubmitConfig"), retVal);
            }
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
                return _jid.Node;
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
                return _jid.Node;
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
