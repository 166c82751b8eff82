/*
 * Represents an available presence that carries the multi-user chat user extension. It matches
 * incoming presence by that extension and exposes the actor, affiliation, item JID, nickname,
 * reason, role and status code through the attached MUCUserNamespaceProperties.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Presence;

namespace Raldatro.DrareTro.Core.MultiUserChat.Presence {
    public class OccupantAvailableResponse : AvailableRequest, IMUCUserNamespace {
        public OccupantAvailableResponse() {
            // MUCProperties finds this extension by type, so every forwarding property depends on
            // this call; without it they would dereference null.
            AddExtension(new MUCUserNamespaceProperties());
        }

        public OccupantAvailableResponse(AvailableRequest originalPresence)
            : this() {
            // Loads the whole document the original payload belongs to and copies the socket id,
            // so the new packet mirrors the received one.
            LoadXML(originalPresence.Payload.OwnerDocument);
            SocketID = originalPresence.SocketID;
        }

        public override Packet CreateInstance() {
            return new OccupantAvailableResponse();
        }

        public override bool MatchesXML(XmlDocument XML) {
            // Matches any presence with an x child in the muc#user namespace, whatever its type
            // attribute.
            if (XMLNodeUtilities.GetElement(XML["presence"], "x", "http://jabber.org/protocol/muc#user") == null) {
                return false;
            }
            return true;
        }

        #region IMUCUserNamespace Members

        public JabberID ActorJID {
            get { return MUCProperties.ActorJID; }
            set { MUCProperties.ActorJID = value; }
        }

        public MUCAffiliationEnum Affiliation {
            get { return MUCProperties.Affiliation; }
            set { MUCProperties.Affiliation = value; }
        }

        public JabberID ItemJID {
            get { return MUCProperties.ItemJID; }
            set { MUCProperties.ItemJID = value; }
        }

        public MUCUserNamespaceProperties MUCProperties {
            // The as cast yields null if the extension is missing or is of another type.
            get { return Extensions[typeof (MUCUserNamespaceProperties)] as MUCUserNamespaceProperties; }
        }

        public string NickName {
            get { return MUCProperties.NickName; }
            set { MUCProperties.NickName = value; }
        }

        public string Reason {
            get { return MUCProperties.Reason; }
            set { MUCProperties.Reason = value; }
        }

        public MUCRoleEnum Role {
            get { return MUCProperties.Role; }
            set { MUCProperties.Role = value; }
        }

        public MUCStatusEnum StatusCode {
            get { return MUCProperties.StatusCode; }
            set { MUCProperties.StatusCode = value; }
        }

        public override XmlDocument XMLSkeleton {
            get { return XMLSkeletons.Presence; }
        }

        #endregion
    }
}
