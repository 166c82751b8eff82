using System.Xml;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// Cancels the direct-connect packet stream with the given sid.
    /// </summary>
    public class DirectConnectCancelRequest : IQSetPacket
    {
        private string _streamID;

        public DirectConnectCancelRequest() : base(MividorNamespaces.DirectConnect, "cancel")
        {
        }

        public DirectConnectCancelRequest(JabberID to, string streamID) : base(MividorNamespaces.DirectConnect, "cancel", to)
        {
            this._streamID = streamID;
        }

        /// <summary>
        /// Returns a blank request; the stream id is filled in only when SetProperties reads the
        /// XML.
        /// </summary>
        public override Packet CreateInstance()
        {
            return new DirectConnectCancelRequest();
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            // Expects the base to have built an iq element with a cancel child, which carries the
            // sid.
            XMLNodeUtilities.SetAttribute(properties["iq"]["cancel"], "sid", this._streamID);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            // An absent sid reads as an empty string, not null.
            this._streamID = properties["iq"]["cancel"].GetAttribute("sid");
        }

        public string StreamID
        {
            get { return this._streamID; }
        }
    }
}
