/*
 * Wraps a published item's XML payload and reports its size as the UTF-8 byte count of its outer
 * XML.
 */
using System.Text;
using System.Xml;

namespace Raldatro.DrareTro.Core.PublishSubscribe
{
    public class PubSubItemPayload
    {
        XmlElement _payload;
        int _byteCount;

        public PubSubItemPayload()
        {
        }

        public PubSubItemPayload(XmlElement x)
        {
            Payload = x;
        }

        public int ByteCount
        {
            get
            {
                // Zero means not yet computed, so a null payload is retried on each read; once
                // cached, the count is not reset when Payload changes.
                if (_byteCount == 0)
                {
                    if (Payload != null)
                    {
                        _byteCount = Encoding.UTF8.GetByteCount(Payload.OuterXml);
                    }
                }
                return _byteCount;
            }
        }

        public XmlElement Payload
        {
            get { return _payload; }
            set { _payload = value; }
        }
    }
}
