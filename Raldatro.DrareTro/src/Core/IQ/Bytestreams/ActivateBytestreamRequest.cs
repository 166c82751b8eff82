/*
 * Represents a set-type iq whose query, in the bytestreams protocol namespace, names a stream by
 * its "sid" attribute. The JID to activate is carried as the text of an "activate" child.
 * GetProperties writes the stream ID and target JID onto the query built by the base class, and
 * SetProperties reads them back. MatchesXML picks out incoming set packets whose query contains an
 * activate element. The parameterless constructor starts from an empty stream ID and an empty
 * JabberID.
 */
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams {
    public class ActivateBytestreamRequest : IQSetPacket {

        private string _streamID;
        private JabberID _targetJID;

        /// <summary>
        /// Constructor
        /// </summary>
        public ActivateBytestreamRequest()
            : base("http://jabber.org/protocol/bytestreams") {
            _streamID = string.Empty;
            _targetJID = new JabberID();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sId">Stream ID</param>
        /// <param name="jid">target JID</param>
        public ActivateBytestreamRequest(string sId, JabberID jid)
            : base("http://jabber.org/protocol/bytestreams") {
            // Stores its arguments without the checks that the StreamID and TargetJID setters
            // apply.
            _streamID = sId;
            _targetJID = jid;
        }

        /// <summary>
        ///     Gets the properties of ActivateBytestreamRequest packet
        /// </summary>
        /// <param name="properties">XmlNode containing the property values</param>
        public override void GetProperties(XmlNode properties) {
            base.GetProperties(properties);
            XmlElement queryElem = properties["iq"].GetElement("query", "http://jabber.org/protocol/bytestreams");
            // The query element is looked up, not created, so it must already exist after the base
            // call. The target JID is written using its string form.
            XMLNodeUtilities.SetAttribute(queryElem, "sid", _streamID);
            queryElem.GetCreateElement("activate", "http://jabber.org/protocol/bytestreams", false).InnerText = _targetJID.ToString();
        }

        public override bool MatchesXML(XmlDocument XML) {
            XmlElement docElem = XML.DocumentElement;
            if (docElem.Name.Equals("iq") && docElem.GetAttribute("type").Equals("set")) {
                XmlElement qElem = docElem.GetElement("query", "http://jabber.org/protocol/bytestreams");
                // Only the activate child is tested here; a query without a sid attribute still
                // matches.
                if (qElem != null && qElem.GetElement("activate", "http://jabber.org/protocol/bytestreams") != null) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Sets the properties of ActivateBytestreamRequest packet
        /// </summary>
        /// <param name="properties">XmlNode containing the property values</param>
        public override void SetProperties(XmlNode properties) {
            base.SetProperties(properties);
            XmlElement queryElem = properties["iq"].GetElement("query", "http://jabber.org/protocol/bytestreams");
            _streamID = queryElem.GetAttribute("sid");
            XmlElement e = queryElem.GetElement("activate", "http://jabber.org/protocol/bytestreams");
            // A query without an activate element yields an empty JabberID rather than null.
            if (e == null) {
                _targetJID = new JabberID();
            }
            else {
                _targetJID = JabberID.Parse(e.InnerText);
            }
        }

        /// <summary>
        ///     Gets the Bytestream ID for the Activate Bytestream request
        /// </summary>
        public string StreamID {
            get { return _streamID; }

            set {
                // Empty strings are refused as well as null, and both throw ArgumentNullException.
                if (value == null || value.Equals(string.Empty)) {
                    throw new System.ArgumentNullException("value");
                }

                _streamID = value;
            }
        }

        /// <summary>
        /// JID of target to activate the bytestream
        /// </summary>
        public JabberID TargetJID {
            get { return _targetJID; }

            set {
                // Validation is delegated to JabberID.AssertNotEmpty before the field is replaced.
                JabberID.AssertNotEmpty(value);
                _targetJID = value;
            }
        }
    }
}
