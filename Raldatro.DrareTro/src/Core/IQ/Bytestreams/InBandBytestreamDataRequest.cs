/*
 * IQ set packet that carries one in-band bytestream chunk in a data child in the in-band
 * bytestream namespace. GetProperties writes the sequence number and the stream ID as seq and sid
 * attributes and the bytes as Base64 text. SetProperties reads these values back into the three
 * fields. CreateInstance returns an empty instance that SetProperties can populate.
 */
using System;
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
    public class InBandBytestreamDataRequest : IQSetPacket, IInBandBytestreamData
    {
        #region Members

        private byte[] _data;
        private int _sequence;
        private string _streamID;
        #endregion

        #region Constructors

        public InBandBytestreamDataRequest() : base("http://jabber.org/protocol/ibb", "data")
        {

        }

        public InBandBytestreamDataRequest(JabberID to) : base("http://jabber.org/protocol/ibb", "data", to)
        {
        }

        /// <summary>
        /// Fills all three payload fields at once. The data array is stored by reference, not
        /// copied.
        /// </summary>
        public InBandBytestreamDataRequest(JabberID to, byte[] data, int sequence, string streamID) : base("http://jabber.org/protocol/ibb", "data", to)
        {
            this.Data = data;
            this.Sequence = sequence;
            this.StreamID = streamID;
        }

        #endregion

        #region Methods
        public override Packet CreateInstance()
        {
            return new InBandBytestreamDataRequest();
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            XmlElement iq = properties[DrareTro.Base.Packet.IQ_PACKET_NODE_NAME];

            XmlElement data = iq["data"];
            data.SetAttribute("seq", this.Sequence.ToString());
            data.SetAttribute("sid", this.StreamID);

            // A null payload leaves the data element without text instead of failing.
            // Base64FormattingOptions.None keeps the encoded text on one line.
            if (this.Data != null)
            {
                data.InnerText = Convert.ToBase64String(Data, 0, Data.Length, Base64FormattingOptions.None);
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement iq = properties[DrareTro.Base.Packet.IQ_PACKET_NODE_NAME];
            XmlElement data = iq["data"];

            // An empty data element decodes to an empty array. Text that is not valid Base64 makes
            // Convert.FromBase64String throw a FormatException, which is not caught here.
            this.Data = Convert.FromBase64String(data.InnerText);
            this.StreamID = data.GetAttribute("sid");
            // seq is parsed through XMLNodeUtilities.GetIntegerAttribute. sid is read as it stands
            // and is an empty string when the attribute is absent.
            this.Sequence = XMLNodeUtilities.GetIntegerAttribute(data, "seq");
        }
        #endregion

        #region Properties

        public byte[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        public int Sequence
        {
            get
            {
                return _sequence;
            }
            set
            {
                _sequence = value;
            }
        }

        public string StreamID
        {
            get
            {
                return _streamID;
            }
            set
            {
                _streamID = value;

            }
        }
        #endregion
    }
}
