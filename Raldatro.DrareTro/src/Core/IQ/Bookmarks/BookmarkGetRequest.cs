/*
 * Builds and recognises a get request in the "jabber:iq:private" query namespace that asks for the
 * "storage:bookmarks" storage element. BookmarkGetResponse is passed to the base as the response
 * type.
 */
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bookmarks {
    /// <summary>
    /// Retrieves a user's bookmarks
    /// </summary>
    public class BookmarkGetRequest : IQGetPacket {
        /// <summary>
        /// Constructor
        /// </summary>
        public BookmarkGetRequest()
            : base("jabber:iq:private", typeof(BookmarkGetResponse)) {
        }

        /// <summary>
        /// Gets a the properties of packet
        /// </summary>
        /// <param name="properties">Properties XmlNode collection</param>
        public override void GetProperties(XmlNode properties) {
      
            base.GetProperties(properties);
            // Indexes the iq and query elements produced by the base call and adds the storage
            // child inside that query.
            properties["iq"]["query"].GetCreateElement("storage", "storage:bookmarks", false);
        }

        public override bool MatchesXML(XmlDocument XML) {
            XmlElement docElem = XML.DocumentElement;
            // A match needs all of these: an iq root, a type of exactly "get" under ordinal
            // comparison, and a private query that holds a storage element in "storage:bookmarks".
            if (docElem.Name.Equals("iq", System.StringComparison.Ordinal) && docElem.GetAttribute("type").Equals("get", System.StringComparison.Ordinal)) {
                XmlElement qElem = docElem.GetElement("query", "jabber:iq:private");
                if (qElem != null && qElem.GetElement("storage", "storage:bookmarks") != null) {
                    return true;
                }
            }
            return false;
        }


    }
}
