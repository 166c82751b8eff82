/*
 * Models an IQ set in a direct-connect namespace that announces an incoming transfer by its byte
 * size, hash and stream ID. Constructors fill the three values. GetProperties writes them as size,
 * hash and sid attributes on the iq's incoming child after the base class has written its part,
 * and SetProperties reads the same attributes back. CreateInstance returns a blank instance with
 * size 0 and an empty hash.
 */
using System.Xml;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    public class DirectConnectIncomingRequest : IQSetPacket
    {
        string _md5Hash;
        int _sizeBytes;
        string _streamID;

        /// <summary>
        /// Like the next constructor, this leaves StreamID null; only the four-argument form sets
        /// it.
        /// </summary>
        public DirectConnectIncomingRequest() : base("http://raldatro.net/protocol/directconnect", "incoming")
        {
            SizeBytes = 0;
            Md5Hash = string.Empty;
        }

        public DirectConnectIncomingRequest(JabberID to) : base("http://raldatro.net/protocol/directconnect", "incoming", to)
        {
            SizeBytes = 0;
            Md5Hash = string.Empty;
        }

        public DirectConnectIncomingRequest(JabberID to, int sizeBytes, string md5Hash, string streamID)
            : base("http://raldatro.net/protocol/directconnect", "incoming", to)
        {
            SizeBytes = sizeBytes;
            Md5Hash = md5Hash;
            StreamID = streamID;
        }

        public string Md5Hash
        {
            get
            {
                return _md5Hash;
            }
            set
            {
                _md5Hash = value;
            }
        }

        public int SizeBytes
        {
            get
            {
                return _sizeBytes;
            }
            set
            {
                _sizeBytes = value;
            }
        }

        public string StreamID
        {
            get
            {
                return this._streamID;
            }
            set { this._streamID = value; }
        }

        public override Packet CreateInstance()
        {
            return new DirectConnectIncomingRequest();
        }

        public override void GetProperties(System.Xml.XmlNode properties)
        {
            base.GetProperties(properties);

            // The lookups expect an iq element with an incoming child; if either is missing, the
            // indexer returns null and the attribute calls below fail.
            XmlElement x_iq =
                properties["iq"];

            XmlElement x_incoming =
                x_iq["incoming"];

            XMLNodeUtilities.SetAttribute(x_incoming, "size", SizeBytes, 0);

            XMLNodeUtilities.SetAttribute(x_incoming, "hash", Md5Hash);

            XMLNodeUtilities.SetAttribute(x_incoming, "sid", StreamID);

        }

        public override void SetProperties(System.Xml.XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement x_iq =
                properties["iq"];

            XmlElement x_incoming =
                x_iq["incoming"];

            SizeBytes = XMLNodeUtilities.GetIntegerAttribute(x_incoming, "size");

            // GetAttribute returns an empty string for a missing attribute, so Md5Hash and
            // StreamID come back empty rather than null.
            Md5Hash = x_incoming.GetAttribute("hash");

            StreamID = x_incoming.GetAttribute("sid");
        }
    }
}
