using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
    /// <summary>
    /// Closes an in-band bytestream (XEP-0047): close element with sid.
    /// </summary>
    public class CloseInbandBytestreamRequest : IQSetPacket
    {
        private string _streamID;

        /// <summary>
        /// CreateInstance uses this constructor to build an empty packet before SetProperties fills
        /// it. The expected reply type is IQResultResponse.
        /// </summary>
        public CloseInbandBytestreamRequest() : base(RegisteredJabberNamespaces.InBandByteStream, "close", typeof(IQResultResponse))
        {
        }

        public CloseInbandBytestreamRequest(string streamID, JabberID to)
            : base(RegisteredJabberNamespaces.InBandByteStream, "close", typeof(IQResultResponse), to)
        {
            this._streamID = streamID;
        }

        public override Packet CreateInstance()
        {
            return new CloseInbandBytestreamRequest();
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XMLNodeUtilities.SetAttribute(properties["iq"]["close"], "sid", this._streamID);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            // A close element without a sid attribute gives an empty StreamID, not null.
            this._streamID = properties["iq"]["close"].GetAttribute("sid");
        }

        public string StreamID
        {
            get { return this._streamID; }
        }
    }
}
