using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
    /// <summary>
    /// Opens an in-band bytestream (XEP-0047): open element with sid and block-size.
    /// </summary>
    public class OpenInbandBytestreamRequest : IQSetPacket
    {
        private int _blockSize;
        private string _streamID;

        /// <summary>
        /// This constructor is used by CreateInstance for parsing. BlockSize stays 0 and StreamID
        /// stays null until SetProperties runs.
        /// </summary>
        public OpenInbandBytestreamRequest() : base(RegisteredJabberNamespaces.InBandByteStream, "open", typeof(IQResultResponse))
        {
        }

        /// <summary>
        /// Under XEP-0047, blockSize is the size in bytes of each data chunk sent over the stream.
        /// </summary>
        public OpenInbandBytestreamRequest(string streamID, int blockSize, JabberID to)
            : base(RegisteredJabberNamespaces.InBandByteStream, "open", typeof(IQResultResponse), to)
        {
            this._streamID = streamID;
            this._blockSize = blockSize;
        }

        public override Packet CreateInstance()
        {
            return new OpenInbandBytestreamRequest();
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement open = properties["iq"]["open"];
            XMLNodeUtilities.SetAttribute(open, "sid", this._streamID);
            // Written as an integer attribute, so a BlockSize of 4096 becomes block-size="4096".
            XMLNodeUtilities.SetAttribute(open, "block-size", this._blockSize);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement open = properties["iq"]["open"];
            this._streamID = open.GetAttribute("sid");
            this._blockSize = XMLNodeUtilities.GetIntegerAttribute(open, "block-size");
        }

        public int BlockSize
        {
            get { return this._blockSize; }
        }

        public string StreamID
        {
            get { return this._streamID; }
        }
    }
}
