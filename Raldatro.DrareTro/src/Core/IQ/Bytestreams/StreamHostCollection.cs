/*
 * Keeps an ordered list of StreamHost entries and converts it to and from streamhost elements in
 * the bytestreams namespace, with each entry writing or reading its own element.
 */
using System.Xml;
using System.Net;
using System.Collections;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
    public class StreamHostCollection : CollectionBase
    {
        public StreamHostCollection()
        {
        }

        #region Collection overrides

        public int Add(StreamHost item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// Adds one entry per address, all sharing the given port and JID; an empty array adds
        /// nothing.
        /// </summary>
        public void AddFromIPAddresses(IPAddress[] list, int port, JabberID jid)
        {
            foreach(IPAddress addr in list)
            {
                Add(new StreamHost(addr.ToString(), port, jid));
            }
        }

        public void GetProperties(XmlElement properties)
        {
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                // Created from the target's owner document so it can be appended there; existing
                // children are kept, so calling this twice on one element duplicates the entries.
                XmlElement streamHost = properties.OwnerDocument.CreateElement("streamhost", "http://jabber.org/protocol/bytestreams");
                this[i].GetProperties(streamHost);
                properties.AppendChild(streamHost);
            }

        }

        public void SetProperties(XmlElement properties)
        {
            // Clearing first makes the load replace the list; GetElementsByTagName matches
            // descendants at any depth, not only direct children.
            this.Clear();

            XmlNodeList list = properties.GetElementsByTagName("streamhost", "http://jabber.org/protocol/bytestreams");

            int count = list.Count;
            for ( int i = 0; i < count; i++)
            {
                XmlElement host = (XmlElement)list[i];
                Add(new StreamHost(host));
            }
        }

        public StreamHost this[int index]
        {
            get
            {
                return (StreamHost) this.List[index];
            }
        }
        #endregion

    }
}
