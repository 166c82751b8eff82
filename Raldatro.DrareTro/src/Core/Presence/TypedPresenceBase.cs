using System;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Presence {

    /// <summary>
    /// Base class of IMPP Presence that has a 'type' attribute.
    /// </summary>
    /// <remarks>Refer to http://www.ietf.org/rfc/rfc3921.txt Appendix D</remarks>
    public abstract class TypedPresenceBase : PresencePacket {
        /// <summary>
        /// Number of waiting inquiries; it is serialized as the "count" element and read back as 0
        /// when that element is absent or empty.
        /// </summary>
        private int _inquiryCount;
        private bool _isInquiryAlert;
        /// <summary>
        /// Fixed at construction. When true, a presence with no 'type' attribute matches, and the
        /// 'type' written out and the PresenceType read back are both blank.
        /// </summary>
        private readonly bool _noTypeAttributeIsAMatch;
        private string _presenceType;
        private string _status;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypedPresenceBase"/> class.
        /// </summary>
        /// <param name="presenceType">Type of the presence.</param>
        public TypedPresenceBase(string presenceType)
            : this(presenceType, false) {}

        public TypedPresenceBase(string presenceType, bool matchIfNoTypeAttribute) : base() {
            _status = string.Empty;

            // An empty type is rejected as well as null, because MatchesXML compares the incoming
            // 'type' attribute against this value.
            if (string.IsNullOrEmpty(presenceType)) {
                throw new ArgumentNullException("presenceTypes");
            }

            _presenceType = presenceType;
            _noTypeAttributeIsAMatch = matchIfNoTypeAttribute;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TypedPresenceBase"/> class.
        /// </summary>
        /// <param name="presenceType">The type of this presence packet</param>
        /// <param name="id">Unique, opaque string that identifies this packet.</param>
        /// <param name="socketId">The socket this packet is sent on (or received from)</param>
        public TypedPresenceBase(string presenceType, string id, long socketId) : this(presenceType, false) {
            ID = id;
            SocketID = socketId;
        }

        public override void GetProperties(XmlNode properties) {
            base.GetProperties(properties);

            // A type matched by absence is written as an empty 'type' attribute, not as the type
            // name given to the constructor.
            if (_noTypeAttributeIsAMatch) {
                XMLNodeUtilities.SetAttribute(properties["presence"], "type", string.Empty);
            }
            else {
                XMLNodeUtilities.SetAttribute(properties["presence"], "type", _presenceType);
            }

            if (!string.IsNullOrEmpty(_status)) {
                XMLNodeUtilities.SetElementText(properties["presence"], "status", _status);
            }

            // The alert flag and count are always written, even when false and zero, so
            // SetProperties on the same node restores them exactly.
            XMLNodeUtilities.SetElementText(properties["presence"], "alert", _isInquiryAlert.ToString());
            XMLNodeUtilities.SetElementText(properties["presence"], "count", _inquiryCount.ToString());
        }

        public override bool MatchesXML(XmlDocument XML) {
            XmlElement root = XML.DocumentElement;

            if (!root.Name.Equals("presence")) {
                return false;
            }

            bool hasAttribute = root.HasAttribute("type");

            // The absence test comes first: a packet that matches by absence accepts an untyped
            // presence, and still accepts one whose 'type' equals the stored value.
            if (_noTypeAttributeIsAMatch && !hasAttribute) {
                return true;
            }

            if (!hasAttribute) {
                return false;
            }

            return root.GetAttribute("type").Equals(_presenceType);
        }

        public override void SetProperties(XmlNode properties) {
            base.SetProperties(properties);

            if (_noTypeAttributeIsAMatch) {
                // PresenceType becomes null after parsing when absence is the match rule, whatever
                // the incoming XML carried.
                _presenceType = null;
            }
            else {
                _presenceType = properties["presence"].GetAttribute("type");
            }

            if (properties["presence"]["status"] != null) {
                _status = properties["presence"]["status"].InnerText.ToString();
            }

            if ((properties["presence"]["alert"] != null)
                    && !string.IsNullOrEmpty(properties["presence"]["alert"].InnerText)) {
                // Convert.ToBoolean accepts only "True" or "False" in any letter case; other text
                // throws a FormatException out of SetProperties.
                _isInquiryAlert = Convert.ToBoolean(properties["presence"]["alert"].InnerText.ToString());
            }
            else {
                _isInquiryAlert = false;
            }

            if ((properties["presence"]["count"] != null)
                    && !string.IsNullOrEmpty(properties["presence"]["count"].InnerText)) {
                // Non-numeric or overflowing text throws here rather than falling back to 0.
                _inquiryCount = Convert.ToInt32(properties["presence"]["count"].InnerText.ToString());
            }
            else {
                _inquiryCount = 0;
            }
        }

        public int InquiryCount {
            get { return _inquiryCount; }
            set { _inquiryCount = value; }
        }

        /// <summary>
        /// Gets or sets if this presence packet in an Inquiry Alert.
        /// </summary>
        /// <value>A Inquiry Count greater than 0 indicates that there are
        /// packets waiting to be delivered.</value>
        public bool IsInquiryAlert {
            get { return _isInquiryAlert; }
            set { _isInquiryAlert = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [no attribute type is a match].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [no attribute type is a match]; otherwise, <c>false</c>.
        /// </value>
        public bool NoAttributeTypeIsAMatch {
            get { return _noTypeAttributeIsAMatch; }
        }

        /// <summary>
        /// Gets the presence types this packet cares about.
        /// </summary>
        /// <value>The presence type.</value>
        public string PresenceType {
            get { return _presenceType; }
        }

        /// <summary>
        /// Gets or sets the status text of this presence.
        /// </summary>
        public string Status {
            get {
                // Stored as plain text; the XML writer escapes it once on the wire and the reader
                // unescapes it, so "a<b" round-trips as "a<b".
                return _status;
            }

            set {
                _status = value;
            }
        }
    }
}
