using Raldatro.DrareTro.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Raldatro.DrareTro.Core.Presence {
    using System.Text;
    
    /// <summary>
    /// An available presence is one with no 'type' attribute, which is why the base is built with
    /// matchIfNoTypeAttribute true. It carries show, priority, per-language status, entity
    /// capabilities and two avatar hash extensions.
    /// </summary>
    public class AvailableRequest : TypedPresenceBase, ITranslatablePacket, IAvailabilityPresence {

        #region Enums

        /// <summary>
        /// Enumerates the different 'show' values of an available presence.
        /// </summary>
        public enum ShowValuesEnum {

            /// <summary>
            /// Nothing is emitted.
            /// </summary>
            Normal,

            /// <summary>
            /// "Away" Indicates that the entity is temporarily away.
            /// </summary>
            Away,

            /// <summary>
            /// "chat" Indicates that the entity is actively interested in chatting.
            /// </summary>
            Chat,

            /// <summary>
            /// "DND" Indicates that the entity is busy and does not want to be disturbed.
            /// </summary>
            DoNotDisturb,

            /// <summary>
            /// "xa" Indicates that the entity is away for an extended period.
            /// </summary>
            ExtendedAway,

            /// <summary>
            /// This value is not supported for this packet.
            /// </summary>
            Unavailable,
            Available = Normal,
            Online = Normal,
            DnD = DoNotDisturb,
            DND = DoNotDisturb,
            XA = ExtendedAway
        }
        #endregion

        #region Member variables

        private string _priority;
        private ShowValuesEnum _show;
        /// <summary>
        /// Status text keyed by lowercased xml:lang. The empty-string key holds the status that has
        /// no language.
        /// </summary>
        private Dictionary<string, string> _statusesByCulture;

        // Entity capabilities as defined by Jabber.org
        private string _capabilitiesNode;
        private string _capabilitiesVersion;
        private List<string> _capabilitiesExtensions;


        
        // Avatar stuff
        private bool _vcardAvatarUpdate;
        private string _vcardAvatarUpdateHash;
        private bool _jabberxAvatar;
        private string _jabberxAvatarHash;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableRequest"/> class.
        /// </summary>
        public AvailableRequest() : base("available", true) {
            _priority = string.Empty;
            // The show field is left at its default of Normal, which the Show setter accepts.
            _statusesByCulture = new Dictionary<string, string>();

            _capabilitiesNode = string.Empty;
            _capabilitiesVersion = string.Empty;
            _capabilitiesExtensions = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableRequest"/> class.
        /// </summary>
        /// <param name="ToUser">To user.</param>
        public AvailableRequest(JabberID ToUser)
            : this() {
            To = ToUser;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableRequest"/> class.
        /// </summary>
        /// <param name="ToUser">To user.</param>
        /// <param name="FromUser">From user.</param>
        public AvailableRequest(JabberID ToUser, JabberID FromUser)
            : this() {
            To = ToUser;
            From = FromUser;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableRequest"/> class.
        /// </summary>
        /// <param name="ShowStatus">The show.</param>
        /// <param name="LongStatus">The status.</param>
        public AvailableRequest(ShowValuesEnum ShowStatus, string LongStatus)
            : this() {
            Show = ShowStatus;
            Status = LongStatus;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableRequest"/> class.
        /// </summary>
        /// <param name="ToUser">To user.</param>
        /// <param name="FromUser">From user.</param>
        /// <param name="ActivePriority">The priority.</param>
        public AvailableRequest(JabberID ToUser, JabberID FromUser, string ActivePriority)
            : this() {
            To = ToUser;
            From = FromUser;
            Priority = ActivePriority;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableRequest"/> class.
        /// </summary>
        /// <param name="ShowStatus">The show.</param>
        /// <param name="LongStatus">The status.</param>
        /// <param name="ActivePriority">The priority.</param>
        public AvailableRequest(ShowValuesEnum ShowStatus, string LongStatus, int ActivePriority)
            : this() {
            Show = ShowStatus;
            Status = LongStatus;
            PriorityInt = ActivePriority;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailableRequest"/> class
        /// </summary>
        /// <param name="ShowStatus">The show</param>
        /// <param name="LongStatus">The status</param>
        /// <param name="ActivePriority">The priority</param>
        [Obsolete("Priority should be specified on the overload as an Int")]
        public AvailableRequest(ShowValuesEnum ShowStatus, string LongStatus, string ActivePriority)
            : this() {
            Show = ShowStatus;
            Status = LongStatus;
            Priority = ActivePriority;
        }

        public AvailableRequest(JabberID ToUser, JabberID FromUser, string ActivePriority, ShowValuesEnum ShowStatus)
            : this() {
            To = ToUser;
            From = FromUser;
            Priority = ActivePriority;
            Show = ShowStatus;
        }

        public AvailableRequest(JabberID ToUser, JabberID FromUser, string ActivePriority, ShowValuesEnum ShowStatus, string LongStatus)
            : this() {
            To = ToUser;
            From = FromUser;
            Priority = ActivePriority;
            Show = ShowStatus;
            Status = LongStatus;
        }

        /// <summary>
        /// Returns a blank instance for the packet factory to fill through SetProperties.
        /// </summary>
        public override Packet CreateInstance() {
            return new AvailableRequest();
        }

        #region XML Helpers

        public override void GetProperties(XmlNode properties) {
            base.GetProperties(properties); // Call base packet to make sure it's computered

            XmlElement presenceNode = properties["presence"]; // Get the presence node

            // Normal has no protocol value, so it is written as an empty 'show' element.
            // ShowEnumToValue would otherwise give "normal", which is not a valid show value.
            if (Show == ShowValuesEnum.Normal) {
                XMLNodeUtilities.SetElementText(presenceNode, "show", string.Empty);
            }
            else {
                XMLNodeUtilities.SetElementText(presenceNode, "show", ShowEnumToValue(Show));
            }


            // Writes one 'status' element per entry in the culture map, including the no-language
            // entry set through Status.
            GetPropertiesForLangEnabledElement("status", presenceNode, _statusesByCulture);
            
            // Priority is written even when empty, producing an empty 'priority' element.
            XMLNodeUtilities.SetElementText(presenceNode, "priority", Priority);

            // Send Caps if this is a real caps image
            if (HasEntityCapabilities && _capabilitiesNode != null && _capabilitiesNode != null
                && _capabilitiesVersion.Length > 0 && _capabilitiesNode.Length > 0) {
                XmlElement capsElem = XMLNodeUtilities.GetCreateElement(presenceNode, "c", "http://jabber.org/protocol/caps", true);
                capsElem.SetAttribute("node", _capabilitiesNode);
                capsElem.SetAttribute("ver", _capabilitiesVersion);

                StringBuilder extBuilder = new StringBuilder();
                // Extensions are joined with single spaces, and the trailing space is trimmed off.
                // For example, ["a","b"] becomes "a b". An empty list writes no 'ext' attribute at
                // all.
                foreach (string ext in _capabilitiesExtensions) {
                    extBuilder.Append(ext);
                    extBuilder.Append(" ");
                }

                string extensions = extBuilder.ToString().Trim();
                if (extensions.Length > 0) {
                    capsElem.SetAttribute("ext", extensions);
                }
            }

            // An empty string still counts as a hash here, so an empty photo element is sent. Only
            // null omits the extension.
            if (HasVCardAvatarUpdateHash && VCardAvatarUpdateHash != null) {
                XmlElement xElem = XMLNodeUtilities.GetCreateElement(presenceNode, "x",
                "vcard-temp:x:update", true);
                XmlElement hashElem = XMLNodeUtilities.GetCreateElement(xElem, "photo",
                    "vcard-temp:x:update", false);
                hashElem.InnerText = VCardAvatarUpdateHash;
            }



            if (HasJabberXAvatarHash && JabberXAvatarHash != null) {
                XmlElement xElem = XMLNodeUtilities.GetCreateElement(presenceNode, "x",
                "jabber:x:avatar", true);
                XmlElement hashElem = XMLNodeUtilities.GetCreateElement(xElem, "hash",
                    "jabber:x:avatar", true);
                hashElem.InnerText = JabberXAvatarHash;
            }           
        }

        /// <summary>
        /// determines if a given string is a valid SHOW value, as defined in RFC 3921.
        /// </summary>
        /// <param name="val">string value, such as "away", used by the XMLPacket</param>
        /// <returns>true of 'val' is a valid SHOW value, false otherwise</returns>
        public static bool IsValidShowValue(string val) {
            // Matching ignores case, so "AWAY" is valid. A null argument throws.
            switch (val.ToLower()) {
            case "away":
            case "chat":
            case "dnd":
            case "xa":
                return true;
            default:
                return false;
            }
        }

        /// <summary>
        /// Exposes the status map so that a translator can fill in the per-language texts.
        /// </summary>
        public Dictionary<string, string>[] LanguageElementsToTranslate() {
            return new Dictionary<string, string>[] {
                _statusesByCulture
            };
        }

        public override void SetProperties(XmlNode properties) {
            base.SetProperties(properties); // Call base packet to make sure it's computered

            // Show, priority and status are reset before parsing, so a reused instance keeps none
            // of its previous values.
            _statusesByCulture.Clear();
            Show = ShowValuesEnum.Normal;
            Priority = string.Empty;

            bool showSet = false;
            bool prioritySet = false;

            // Compliance failures are recorded rather than thrown. Each later failure overwrites
            // ComplianceFailureMessage, so only the last one is kept.
            if (properties["presence"].HasAttribute("type")) {
                IsCompliant = false;
                ComplianceFailureMessage = "A 'type=available' attribute on a presence node is not allowed";
            }

            XmlElement avatarElement = XMLNodeUtilities.GetElement(properties["presence"], "x", "jabber:x:avatar");

            if (avatarElement != null) {
                XmlElement hashElem = XMLNodeUtilities.GetElement(avatarElement, "hash", "jabber:x:avatar");
                if (hashElem != null) {
                    // The avatar hash setters also set the Has* flags, so a missing element clears
                    // both the hash and its flag.
                    JabberXAvatarHash = hashElem.InnerText;
                }
                else {
                    JabberXAvatarHash = null;
                }
            }
            else {
                JabberXAvatarHash = null;
            }

             XmlElement vCardUpdateElement = XMLNodeUtilities.GetElement(properties["presence"], "x",
                "vcard-temp:x:update");

            if (vCardUpdateElement != null) {
                XmlElement photoNode = XMLNodeUtilities.GetElement(vCardUpdateElement, "photo",
                    "vcard-temp:x:update");
                if (photoNode != null) {
                    VCardAvatarUpdateHash = photoNode.InnerText;
                }
                else {
                    VCardAvatarUpdateHash = null;
                }
            }
            else {
                VCardAvatarUpdateHash = null;
            }



            XmlElement capsElem = XMLNodeUtilities.GetElement(properties["presence"], "c", "http://jabber.org/protocol/caps");
            if (capsElem == null) {
                // When no caps element is present, the caps state is cleared. When one is present,
                // absent attributes keep their earlier values.
                _capabilitiesNode = string.Empty;
                _capabilitiesVersion = string.Empty;
                _capabilitiesExtensions.Clear();
            }
            else {
                if (capsElem.HasAttribute("node")) {
                    _capabilitiesNode = capsElem.GetAttribute("node");
                }

                if (capsElem.HasAttribute("ver")) {
                    _capabilitiesVersion = capsElem.GetAttribute("ver");
                }

                if (capsElem.HasAttribute("ext")) {
                    string ext = capsElem.GetAttribute("ext");
                    // Extensions are appended without clearing first, so parsing twice with an
                    // 'ext' attribute accumulates duplicates. Repeated spaces yield empty entries.
                    foreach (string extStr in ext.Split(' ')) {
                        _capabilitiesExtensions.Add(extStr);
                    }
                }
            }
            
            // This cast assumes every child of presence is an element. A text or comment child
            // would throw InvalidCastException.
            foreach (XmlElement node in properties["presence"].ChildNodes) {
                switch (node.Name) {
                case "show":
                    if (showSet) {
                        IsCompliant = false;
                        ComplianceFailureMessage = "A presence stanza MUST NOT contain more than one 'show' element.";
                    }
                    else {
                        showSet = true;
                    }
                    if (node.HasAttributes) {
                        IsCompliant = false;
                        ComplianceFailureMessage = "The 'show' element may not have attributes";
                    }

                    string text = XMLNodeUtilities.GetNodeText(node);
                    if (IsValidShowValue(text)) {
                        // Later 'show' elements overwrite earlier ones, so the last valid value
                        // wins.
                        Show = ShowValueToEnum(text);
                    }
                    else { // treat it as 'Normal', since :
                        // [1] Normal is default when this element/attribute is absent
                        // [2] we were told to be lenient in the face of non-compliance
                        Show = ShowValuesEnum.Normal;
                        IsCompliant = false;
                        ComplianceFailureMessage = "The 'show' element CDATA text was not recognized";
                    }
                    break;
                case "priority":
                    if (prioritySet) {
                        IsCompliant = false;
                        ComplianceFailureMessage = "A presence stanza MUST NOT contain more than one 'priority' element.";
                    }
                    else {
                        prioritySet = true;
                    }
                    if (node.HasAttributes) {
                        IsCompliant = false;
                        ComplianceFailureMessage = "The 'priority' element may not have attributes";
                    }
                    // Goes through the Priority setter, which records non-numeric or out-of-range
                    // text as non-compliance but still stores it.
                    Priority = XMLNodeUtilities.GetNodeText(node);
                    break;
                case "status":
                    string lang = node.GetAttribute(XMLLANG).ToLower(CultureInfo.InvariantCulture);

                    int attribCount = node.Attributes.Count;
                    // A status element is accepted when it has no attributes, or when its only
                    // attribute is a non-empty xml:lang. An element with no attributes keys under
                    // the empty string.
                    if ((attribCount == 0) || ((attribCount == 1) && !lang.Equals(string.Empty))) {
                        if (_statusesByCulture.ContainsKey(lang)) {
                            IsCompliant = false;
                            ComplianceFailureMessage = "Multiple 'status' elements are only valid with distinct 'xml:lang' values.";
                        }
                        else {
                            // A repeated language keeps the first text and flags non-compliance.
                            _statusesByCulture[lang] = XMLNodeUtilities.GetNodeText(node);
                        }
                    }
                    else {
                        // A status element with disallowed attributes overwrites the no-language
                        // status, even when one was already set.
                        _statusesByCulture[string.Empty] = XMLNodeUtilities.GetNodeText(node);

                        IsCompliant = false;
                        ComplianceFailureMessage = "Only the 'xml:lang' attribute is allowed on the 'status' element";
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Converts an RFC 3921 SHOW value (string) to its enum equivalent
        /// </summary>
        /// <param name="val">string value of SHOW element on a show 'browse' presence packet</param>
        /// <returns>enum value corresponding to the string value</returns>
        public static ShowValuesEnum ShowValueToEnum(string val) {
            // Anything unrecognised, including "normal", maps to Normal. A null argument throws.
            switch (val.ToLower()) {
            case "away":
                return AvailableRequest.ShowValuesEnum.Away;
            case "chat":
                return AvailableRequest.ShowValuesEnum.Chat;
            case "dnd":
                return AvailableRequest.ShowValuesEnum.DoNotDisturb;
            case "xa":
                return AvailableRequest.ShowValuesEnum.ExtendedAway;
            default:
                return AvailableRequest.ShowValuesEnum.Normal;
            }
        }

        /// <summary>
        /// Converts an editor SHOW Enum into an RFC3921 Show value
        /// </summary>
        /// <param name="val">Enum value of the show type of an editor presence packet</param>
        /// <returns>string representing the RFC3921 show 'type' corresponding to the enum value</returns>
        public static string ShowEnumToValue(ShowValuesEnum val) {
            switch (val) {
            case AvailableRequest.ShowValuesEnum.Away:
                return "away";
            case AvailableRequest.ShowValuesEnum.Chat:
                return "chat";
            case AvailableRequest.ShowValuesEnum.DoNotDisturb:
                return "dnd";
            case AvailableRequest.ShowValuesEnum.ExtendedAway:
                return "xa";
            default:
                // Normal and Unavailable both yield "normal", which is not a protocol show value.
                // GetProperties therefore handles Normal separately.
                return "normal";
            }
        }

        #endregion

        PresencePacket IAvailabilityPresence.OriginalPacket {
            get { return this; }
        }

        /// <summary>
        /// Gets or sets the extensions used to describe the capabilities of this 
        /// AvailabilityPresence.
        /// </summary>
        /// <value>A set of string values for extensions in the Entity Capabilities
        /// specifications.</value>
        public List<String> EntityCapabilitiesExtensions {
            get { return _capabilitiesExtensions; }
            // Replacing the list is allowed. A null list would make GetProperties throw when caps
            // are sent, and SetProperties throw when it clears the list.
            set { _capabilitiesExtensions = value; }
        }

        /// <summary>
        /// Gets or sets the URL for the source of this available presence packet
        /// </summary>
        /// <value>The capabilities node.</value>
        public string EntityCapabilitiesNode {
            get { return _capabilitiesNode; }
            set { _capabilitiesNode = value; }
        }

        /// <summary>
        /// Gets or sets the version of this capabilities description for
        /// the presence packet
        /// </summary>
        /// <value>The caps version.</value>
        public string EntityCapabilitiesVersion {
            get { return _capabilitiesVersion; }
            set { _capabilitiesVersion = value; }
        }

        public bool HasEntityCapabilities{
            get { return _capabilitiesNode != null && _capabilitiesVersion != null
                && (_capabilitiesNode.Length > 0 && _capabilitiesVersion.Length > 0); }
        }

        /// <summary>
        /// Gets a value indicating whether the presence being sent has
        /// a hash for the Jabber X Avatar extension.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has jabber X avatar hash; otherwise, <c>false</c>.
        /// </value>
        public bool HasJabberXAvatarHash {
            // The avatar flags are set only through the hash setters, so each flag is true exactly
            // when its hash is non-null.
            get { return _jabberxAvatar; }
            private set { _jabberxAvatar = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the presence being sent has
        /// a vCard avatar update extension.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [has avatar update hash]; otherwise, <c>false</c>.
        /// </value>
        public bool HasVCardAvatarUpdateHash {
            get { return _vcardAvatarUpdate; }
            private set { _vcardAvatarUpdate = value; }
        }

        /// <summary>
        /// Gets or sets the jabber avatar hash.
        /// </summary>
        /// <value>The jabber avatar hash.</value>
        public string JabberXAvatarHash {
            get { return _jabberxAvatarHash; }
            set { _jabberxAvatarHash = value;
                  if (value != null) {
                      HasJabberXAvatarHash = true;
                  }
                  else  
                      HasJabberXAvatarHash = false;
                }
        }

        public string Priority {
            get { return _priority; }
            set {
                // An empty string means no priority and skips validation. Null is not treated as
                // empty, and it goes on to fail the numeric check.
                if (value != string.Empty) {
                    int priorityVal = 0;

                    if (!XMLNodeUtilities.TryParseInt(value, out priorityVal)) {
                        IsCompliant = false;
                        ComplianceFailureMessage = "Priority must be Numeric";
                    }
                    else {
                        try {
                            // This is a second parse with integer styles after TryParseInt. On
                            // failure, priorityVal keeps the TryParseInt result for the range
                            // check.
                            priorityVal = int.Parse(value, NumberStyles.Integer);
                        }
                        catch (Exception) {
                            IsCompliant = false;
                            ComplianceFailureMessage = "Priority must be an integral value";
                        }

                        // The range is that of a signed byte. For example, "200" is stored but
                        // marked non-compliant.
                        if ((priorityVal < -128) || (priorityVal > 127)) {
                            IsCompliant = false;
                            ComplianceFailureMessage = "Priority must be between -128 and +127";
                        }
                    }
                }

                // The value is stored even when it failed validation, so the text round-trips
                // unchanged.
                _priority = value;
            }
        }

        public int PriorityInt {
            get {
                if (!string.IsNullOrEmpty(Priority)) {
                    int val;
                    if (!XMLNodeUtilities.TryParseInt(Priority, out val)) {
                        // Unparseable priority text reads back as int.MinValue, while an empty
                        // priority reads back as 0.
                        val = int.MinValue;
                    }
                    return val;
                }
                return 0;
            }
            set { Priority = value.ToString(); }
        }

        /// <summary>
        /// Gets or sets the show.
        /// </summary>
        /// <value>The show.</value>
        /// <remarks>The valid values for RFC 3921 are:
        /// <list type="bullet">
        /// <item><description>Normal (or lack of an attribute in the packet)</description></item>
        /// <item><description>Away</description></item>
        /// <item><description>Chat</description></item>
        /// <item><description>Do Not Disturb</description></item>
        /// <item><description>Extended Away</description></item>
        /// </list>
        /// </remarks>
        public ShowValuesEnum Show {
            get { return _show; }
            set {
                if (value == ShowValuesEnum.Unavailable) {
                    // Only the Unavailable show value is refused here. Any other enum value,
                    // including Normal, is stored.
                    throw new ArgumentOutOfRangeException("value", "Unavailable show value is not supported by the AvailableRequest.");
                }
                 _show = value;
            }
        }

        /// <summary>
        /// Gets or sets the status text for the default culture.
        /// </summary>
        public string Status {
            get {
                // This can not return null.
                string status;
                // The getter returns an empty string, never null, when no default-language status
                // exists.
                if (_statusesByCulture.TryGetValue(string.Empty, out status)) {
                    return status;
                }
                return string.Empty;
            }
            set {
                // The text is stored raw in the culture map, apart from the base class Status.
                _statusesByCulture[string.Empty] = value;
            }
        }

        public Dictionary<string, string> StatusesByCulture {
            get { return _statusesByCulture; }
        }

        /// <summary>
        /// Gets or sets the A SHA-1 hash of the avatar image, formatted as hex digits.
        /// </summary>
        /// <value>The Hash</value>
        public string VCardAvatarUpdateHash {
            get { return _vcardAvatarUpdateHash; }
            set {
                _vcardAvatarUpdateHash = value;
                if (value != null) {
                    HasVCardAvatarUpdateHash = true;
                }
                else
                    HasVCardAvatarUpdateHash = false;
            }
        }
}
}
