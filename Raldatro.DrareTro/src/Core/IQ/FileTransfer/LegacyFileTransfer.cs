using System;
using System.Globalization;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.FileTransfer
{
    /// <summary>
    /// IQ sent to request to acquire the rights to transfer a particular file to a particular JID.
    /// </summary>
    public class LegacyFileTransferRequest : IQGetPacket
    {
        #region Fields

        /// <summary>
        /// Date kept as text in whatever form it was given or read; GetProperties normalises it
        /// only on output.
        /// </summary>
        private string _date;
        private string _fileName;
        private long _fileSize;
        private string _hash;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public LegacyFileTransferRequest() : base("http://jabber.org/protocol/si", "si", typeof (LegacyFileTransferResponse))
        {
            // Text fields start as empty strings and _fileSize stays 0, so an unfilled request
            // passes empty name, hash and date and a size of 0 to the attribute writer.
            _fileName = string.Empty;
            _hash = string.Empty;
            _date = string.Empty;
        }

        public LegacyFileTransferRequest(string to) : base("http://jabber.org/protocol/si", "si", typeof (LegacyFileTransferResponse))
        {
            _fileName = string.Empty;
            _hash = string.Empty;
            _date = string.Empty;
            To = new JabberID(to);
        }

        public LegacyFileTransferRequest(JabberID to, JabberID From) : base("http://jabber.org/protocol/si", "si", typeof (LegacyFileTransferResponse))
        {
            _fileName = string.Empty;
            _hash = string.Empty;
            _date = string.Empty;
            To = to;
            this.From = From;
        }

        public LegacyFileTransferRequest(string to, string From) : base("http://jabber.org/protocol/si", "si", typeof (LegacyFileTransferResponse))
        {
            _fileName = string.Empty;
            _hash = string.Empty;
            _date = string.Empty;
            To = new JabberID(to);
            this.From = new JabberID(From);
        }

        #endregion

        #region Public Properties

        #region Get/Set

        public string FileDate
        {
            get { return _date; }
            set
            {
                // The parse only validates: text that DateTime cannot read under the current
                // culture throws FormatException, null throws ArgumentNullException, and on
                // success the text is stored unchanged.
                DateTime.Parse(value);
                _date = value;
            }
        }

        public string FileHash
        {
            get { return _hash; }
            set { _hash = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        #endregion

        #endregion

        #region Overriding Methods

        public override void GetProperties(XmlNode properties)
        {
            // base.GetProperties runs first because the iq and si elements read on the next lines
            // must already exist.
            base.GetProperties(properties);
            XmlElement iqNode = properties["iq"];
            XmlElement xmlSiElement = iqNode["si"];
            var xmlFileElement = XMLNodeUtilities.GetCreateElement(xmlSiElement, "file", "http://jabber.org/protocol/si/profile/file-transfer", false);
            XMLNodeUtilities.SetAttribute(xmlFileElement, "name", _fileName);
            XMLNodeUtilities.SetAttribute(xmlFileElement, "size", _fileSize.ToString());
            XMLNodeUtilities.SetAttribute(xmlFileElement, "hash", _hash);
            // An empty or null date is passed through as is. Otherwise it is reparsed under the
            // current culture and written in the sortable s pattern, yyyy-MM-ddTHH:mm:ss, with
            // invariant formatting, so every accepted input form leaves in one fixed shape.
            if (_date == null || _date.ToString().Equals(string.Empty))
            {
                XMLNodeUtilities.SetAttribute(xmlFileElement, "date", _date);
            }
            else
            {
                XMLNodeUtilities.SetAttribute(xmlFileElement, "date", DateTime.Parse(_date).ToString("s", DateTimeFormatInfo.InvariantInfo));
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            // Each indexer returns the first child element with that name, so a missing iq, si or
            // file element ends in a NullReferenceException.
            XmlElement fileElement = properties["iq"]["si"]["file"];
            _fileName = fileElement.GetAttribute("name");
            // A missing size attribute reads as the empty string, which Convert.ToInt64 rejects
            // with FormatException.
            _fileSize = Convert.ToInt64(fileElement.GetAttribute("size"));
            _hash = fileElement.GetAttribute("hash");
            // The date is stored raw, bypassing the FileDate check, and is parsed again only when
            // GetProperties writes it.
            _date = fileElement.GetAttribute("date");
        }

        #endregion
    }

    /// <summary>
    /// Response to sending a <see cref="LegacyFileTransferRequest">LegacyFileTransferRequest</see>.
    /// </summary>
    public class LegacyFileTransferResponse : IQResultPacket
    {
        #region Fields

        private string _ipaddress;
        private long _length;
        private long _offset;
        private string _portNumber;

        #endregion

        #region Constructors

        /// <summary> 
        /// Default constructor
        /// </summary>
        public LegacyFileTransferResponse() : base("http://jabber.org/protocol/si", "si")
        {
            // -1 marks an unset offset or length. Every constructor sets these defaults before
            // applying its arguments, so the constructor that takes only an offset leaves length
            // at -1.
            _offset = -1;
            _length = -1;
            _ipaddress = string.Empty;
            _portNumber = string.Empty;
        }

        public LegacyFileTransferResponse(JabberID to) : base("http://jabber.org/protocol/si", "si")
        {
            _offset = -1;
            _length = -1;
            _ipaddress = string.Empty;
            _portNumber = string.Empty;
            To = to;
        }

        public LegacyFileTransferResponse(string to) : base("http://jabber.org/protocol/si", "si")
        {
            _offset = -1;
            _length = -1;
            _ipaddress = string.Empty;
            _portNumber = string.Empty;
            To = new JabberID(to);
        }

        public LegacyFileTransferResponse(JabberID to, JabberID from) : base("http://jabber.org/protocol/si", "si")
        {
            _offset = -1;
            _length = -1;
            _ipaddress = string.Empty;
            _portNumber = string.Empty;
            To = to;
            From = from;
        }

        public LegacyFileTransferResponse(JabberID to, long fileOffset) : base("http://jabber.org/protocol/si", "si")
        {
            _offset = -1;
            _length = -1;
            _ipaddress = string.Empty;
            _portNumber = string.Empty;
            To = to;
            _offset = fileOffset;
        }

        public LegacyFileTransferResponse(string to, string from) : base("http://jabber.org/protocol/si", "si")
        {
            _offset = -1;
            _length = -1;
            _ipaddress = string.Empty;
            _portNumber = string.Empty;
            To = new JabberID(to);
            From = new JabberID(from);
        }

        public LegacyFileTransferResponse(JabberID to, long fileOffset, long fileLength) : base("http://jabber.org/protocol/si", "si")
        {
            _offset = -1;
            _length = -1;
            _ipaddress = string.Empty;
            _portNumber = string.Empty;
            To = to;
            _length = fileLength;
            _offset = fileOffset;
        }

        #endregion

        #region Public Properties

        #region Get/Set

        public string IPAddress
        {
            get { return _ipaddress; }
            set { _ipaddress = value; }
        }

        public string IPPort
        {
            get { return _portNumber; }
            set
            {
                // As with FileDate, the parse only validates: non-numeric text or values outside
                // the port range 0 to 65535 throw, and the text is stored unchanged.
                UInt16.Parse(value);
                _portNumber = value;
            }
        }

        public long Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public long Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        #endregion

        #endregion

        #region Overriding Methods

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement iqNode = properties["iq"];
            XmlElement xmlSiElement = iqNode["si"];
            var xmlFileElement = XMLNodeUtilities.GetCreateElement(xmlSiElement, "file", "http://jabber.org/protocol/si/profile/file-transfer", false);
            // The range element is added only when at least one value is set. For example, offset
            // 0 with length -1 still writes it, while both at -1 write none; -1 is also passed as
            // the fourth argument to each attribute write.
            if (_offset >= 0 || _length >= 0)
            {
                var xmlRangeElement = XMLNodeUtilities.GetCreateElement(xmlFileElement, "range", "http://jabber.org/protocol/si/profile/file-transfer", false);
                XMLNodeUtilities.SetAttribute(xmlRangeElement, "offset", _offset, -1);
                XMLNodeUtilities.SetAttribute(xmlRangeElement, "length", _length, -1);
            }
            // The address element is written every time, even when IP and port are still empty.
            var xmlAddressElement = XMLNodeUtilities.GetCreateElement(xmlFileElement, "address", "http://jabber.org/protocol/si/profile/file-transfer", false);
            XMLNodeUtilities.SetAttribute(xmlAddressElement, "ip", _ipaddress.ToString());
            XMLNodeUtilities.SetAttribute(xmlAddressElement, "port", _portNumber.ToString());
        }

        public override void SetProperties(XmlNode properties)
        {
            // If the file element or a range element is absent, the affected fields keep their
            // current values, which on a fresh instance are -1 and empty strings.
            base.SetProperties(properties);
            XmlElement fileElement = properties["iq"]["si"]["file"];
            if (fileElement != null)
            {
                // GetElementsByTagName searches all descendants, so with several range elements
                // the last one wins. A missing offset reads as 0; a missing length reads as the
                // -1 used for unset.
                foreach (XmlNode node in fileElement.GetElementsByTagName("range"))
                {
                    var rangeElement = (XmlElement) node;
                    if (rangeElement.GetAttribute("offset").Equals(string.Empty))
                    {
                        _offset = 0;
                    }
                    else
                    {
                        _offset = Convert.ToInt64(rangeElement.GetAttribute("offset"));
                    }
                    if (rangeElement.GetAttribute("length").Equals(string.Empty))
                    {
                        _length = -1;
                    }
                    else
                    {
                        _length = Convert.ToInt64(rangeElement.GetAttribute("length"));
                    }
                }
                // As with ranges, the last address element found wins. A missing attribute reads
                // as the empty string, and the port text bypasses the IPPort check.
                foreach (XmlNode node in fileElement.GetElementsByTagName("address"))
                {
                    var addressElement = (XmlElement) node;
                    _ipaddress = addressElement.GetAttribute("ip");
                    _portNumber = addressElement.GetAttribute("port");
                }
            }
        }

        #endregion
    }
}
