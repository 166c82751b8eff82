/*
 * Models an IQ result in the bytestreams namespace that carries a list of stream hosts.
 * GetProperties and SetProperties first let IQResultPacket handle the iq element, then find the
 * query element inside it and pass it to the StreamHostCollection, which writes or reads the
 * hosts.
 */
using System;
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
    public class StreamHostResponse : IQResultPacket
    {
        private StreamHostCollection _hosts;

        public StreamHostResponse() : base("http://jabber.org/protocol/bytestreams")
        {
            _hosts = new StreamHostCollection();
        }
        public StreamHostResponse(StreamHostRequest request) : base("http://jabber.org/protocol/bytestreams", request)
        {
            _hosts = new StreamHostCollection();
        }
        /// <summary>
        /// Throws ArgumentNullException for a null collection; otherwise the given collection is
        /// kept by reference, so later changes to it show in this packet.
        /// </summary>
        public StreamHostResponse(StreamHostRequest request, StreamHostCollection hosts) : base("http://jabber.org/protocol/bytestreams", request)
        {
            _hosts = new StreamHostCollection();

            if (hosts == null)
            {
                throw new ArgumentNullException("hosts");
            }
            _hosts = hosts;
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            // Expects the base call to have left an iq element with a bytestreams query in
            // properties.
            XmlElement iq = properties["iq"];
            XmlElement query = iq.GetElement("query", "http://jabber.org/protocol/bytestreams");

            _hosts.GetProperties(query);
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement root = XML.DocumentElement;

            // A result whose query is missing or holds no streamhost element is not matched, so it
            // is left for other packet types.
            if (root.Name.Equals("iq") && root.GetAttribute("type").Equals("result"))
            {
                XmlElement query = root.GetElement("query", "http://jabber.org/protocol/bytestreams");
                if (query != null)
                {
                    XmlElement host = query.GetElement("streamhost", "http://jabber.org/protocol/bytestreams");
                    if (host != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement iq = properties["iq"];
            XmlElement query = iq.GetElement("query", "http://jabber.org/protocol/bytestreams");

            // Reads the hosts from the incoming query into the collection this packet already
            // holds.
            _hosts.SetProperties(query);
        }

        public StreamHostCollection StreamHosts
        {
            get { return _hosts; }
        }
    }
}
