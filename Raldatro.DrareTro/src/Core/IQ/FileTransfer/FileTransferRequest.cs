/*
 * Builds and parses a stream-initiation request for the file-transfer profile. GetProperties lets
 * the base write the iq and si elements, then adds a file element carrying name, size, hash,
 * address, port, chunk count, session id, description, range flag and date. SetProperties reads
 * the same values back from a received packet, and the properties below hold them between these
 * two steps.
 */
using System;
using System.Xml;
using System.Globalization;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Core.IQ.FileTransfer {
    /// <summary>
    /// Request teh establishment of a file transfer container session around a given file.  This packet contains all the information needed to start the transfer.
    /// </summary>
    public class FileTransferRequest: StreamInitiationRequest {
        string _fileName = string.Empty;
        string _hash = string.Empty;
        string _date = string.Empty;
        string _ipAddress =string.Empty;
        double _totalChunks;
        long _fileSize;
        /// <summary>
        /// Stays -1 until it is set or read from a packet.
        /// </summary>
        int _port = -1;
        Guid _sessionId = Guid.Empty;
        string _description = string.Empty;
        bool _rangeSupported;

        /// <summary>
        /// Passes the base the FileTransferResponse type and sets the profile; every other
        /// constructor chains here first.
        /// </summary>
        public FileTransferRequest() : base(typeof(FileTransferResponse)) {
            Profile = FileTransferCommon.IQFileProfileNamespace;
        }

        public FileTransferRequest(string streamId, string[] streamMethods, JabberID to) : this() {
            StreamID = streamId;
            StreamMethods = streamMethods;
            To = to;
        }

        public FileTransferRequest(string to) : this() {
            To = new JabberID(to);
        }

        public FileTransferRequest(JabberID to, JabberID From) : this() {
            To = to;
            this.From = From;
        }

        public FileTransferRequest(string to, string From) : this() {
            To = new JabberID(to);
            this.From = new JabberID(From);
        }

        public override void GetProperties(XmlNode properties) {
            base.GetProperties(properties);

            // Relies on base.GetProperties having already written the iq and si elements.
            XmlElement sinode = properties["iq"]["si"];
            XMLNodeUtilities.SetAttribute(sinode, "profile", "http://jabber.org/protocol/si/profile/file-transfer");

            XmlElement file = XMLNodeUtilities.GetCreateElement(sinode, "file", "http://jabber.org/protocol/si/profile/file-transfer", false);
            XMLNodeUtilities.SetAttribute(file, "name", _fileName);
            XMLNodeUtilities.SetAttribute(file, "size", _fileSize.ToString());
            XMLNodeUtilities.SetAttribute(file, "hash", _hash);
            XMLNodeUtilities.SetAttribute(file, "ipAddress", _ipAddress);
            XMLNodeUtilities.SetAttribute(file, "port", _port);
            XMLNodeUtilities.SetAttribute(file, "totalChunks", _totalChunks.ToString());
			XMLNodeUtilities.SetAttribute(file, "sessionId", _sessionId.ToString());
            XMLNodeUtilities.SetElementText(file, "desc", _description, FileTransferCommon.IQFileProfileNamespace);
            // Range support is signalled only by an empty range element being present, and
            // SetProperties reads it back the same way.
            if (_rangeSupported)
                XMLNodeUtilities.GetCreateElement(file, "range", FileTransferCommon.IQFileProfileNamespace, false);

            // An empty date is written as is; otherwise the stored text is parsed again and
            // written in the invariant sortable pattern yyyy-MM-ddTHH:mm:ss.
            if (_date == null || _date.ToString().Equals(String.Empty))
                XMLNodeUtilities.SetAttribute(file, "date", _date);
            else
                XMLNodeUtilities.SetAttribute(file, "date", DateTime.Parse(_date).ToString("s", DateTimeFormatInfo.InvariantInfo));
        }

        public override void SetProperties(XmlNode properties) {
            base.SetProperties(properties);

            XmlElement file = properties["iq"]["si"]["file"];
            this._fileName = file.GetAttribute("name");
            // GetAttribute returns an empty string for a missing attribute, and Convert throws
            // FormatException on it, so size, port and totalChunks must be present and numeric.
            this._fileSize = Convert.ToInt64(file.GetAttribute("size"));
            this._ipAddress = file.GetAttribute("ipAddress");
            this._port = Convert.ToInt32(file.GetAttribute("port"));
            this._totalChunks = Convert.ToDouble(file.GetAttribute("totalChunks"));
			// A missing or empty sessionId leaves the current value, which is Guid.Empty on a new
			// instance.
			if (!String.IsNullOrEmpty(file.GetAttribute("sessionId")))
				this._sessionId = new Guid(file.GetAttribute("sessionId"));
            this._hash = file.GetAttribute("hash");
            this._date = file.GetAttribute("date");
            this._description = XMLNodeUtilities.GetNodeText(file["desc"], string.Empty);
            // True only when a range child exists; its content is not read.
            this._rangeSupported = file["range"] != null;
        }

        public string Description {
            get { return _description; }
            set { _description = value; }
        }

        public bool RangeSUpported {
            get { return _rangeSupported; }
            set { _rangeSupported = value; }
        }

        public string FileDate {
            get { return _date; }
            set {
                // The parse only validates: an unparseable value throws before _date changes, and
                // the original text, not the parsed value, is what gets kept.
                DateTime test = DateTime.Parse(value);
                _date = value;
            }
        }

        public string FileHash {
            get { return _hash; }
            set { _hash = value; }
        }

        public string FileName {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public long FileSize {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        public string IpAddress {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        public int Port {
            get { return _port; }
            set { _port = value; }
        }

        public Guid SessionId {
            get { return _sessionId; }
            set { _sessionId = value; }
        }

        public double TotalChunks {
            get { return _totalChunks; }
            set { _totalChunks = value; }
        }
    }
}
