using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
    [AsynchronousPacketExtension(false, true, false)]
    public class UserTune : PacketExtension
    {
        #region Constant Fields

        private const string ElementName = "tune";

        #endregion

        #region Constructors

        public UserTune()
        {
        }

        #endregion

        #region Public Properties

        #region Get/Set

        public string Artist { get; set; }
        /// <summary>
        /// Stored as ushort, so it holds 0 to 65535; zero is also the value used when the length
        /// element is missing.
        /// </summary>
        public ushort Length { get; set; }
        /// <summary>
        /// Written as its AbsoluteUri and read back with new Uri, which accepts only absolute URI
        /// text.
        /// </summary>
        public Uri Link { get; set; }
        public ushort Rating { get; set; }
        public string Source { get; set; }
        public string Title { get; set; }
        public string Track { get; set; }

        #endregion

        #endregion

        #region Overriding Methods

        public override object Clone()
        {
            // --
            // Clone
            // --
            return new UserTune
                       {
                           Artist = Artist,
                           Length = Length,
                           Rating = Rating,
                           Source = Source,
                           Title = Title,
                           Track = Track,
                           Link = Link,
                           Priority=Priority
                       };
        }

        public override bool ContainedInXML(XmlDocument packetXML)
        {
            return packetXML.GetElementsByTagName(ElementName, "http://jabber.org/protocol/tune").Count > 0;
        }

        public override PacketExtension CreateInstance()
        {
            return new UserTune();
        }

        public override void PostGetProperties(XmlNode properties)
        {
            var xTuneSetNode = (XmlElement) properties.FirstChild;
            XmlElement xTune = xTuneSetNode.GetCreateElement(ElementName, "http://jabber.org/protocol/tune", true);
            if (xTune != null)
            {
                String name;
                String ns = "http://jabber.org/protocol/tune";
                name = "artist";
                // All six fields are passed to the element helper on every call, whatever their
                // values; only the uri element depends on a value being set.
                xTune.GetCreateAndSetElement(name, ns, Artist);
                name = "length";
                xTune.GetCreateAndSetElement(name, ns, Length);
                name = "rating";
                xTune.GetCreateAndSetElement(name, ns, Rating);
                name = "source";
                xTune.GetCreateAndSetElement(name, ns, Source);
                name = "title";
                xTune.GetCreateAndSetElement(name, ns, Title);
                name = "track";
                xTune.GetCreateAndSetElement(name, ns, Track);
                if (Link != null)
                {
                    name = "uri";
                    xTune.GetCreateAndSetElement(name, ns, Link.AbsoluteUri);
                }
            }
        }

        public override void PostSetProperties(XmlNode properties)
        {
            var xTuneSetNode = (XmlElement) properties.FirstChild;
            XmlElement xTune = xTuneSetNode.GetElement(ElementName, "http://jabber.org/protocol/tune");
            // Every property is reset first, so a missing tune element, or one lacking some
            // children, leaves defaults rather than values from an earlier load.
            this.Artist = string.Empty;
            this.Length = 0;
            this.Rating = 0;
            this.Source = string.Empty;
            this.Title = string.Empty;
            this.Track = string.Empty;
            this.Link = null;
            if (xTune != null)
            {
                this.Artist = xTune.TryGetElementValueAsString("artist", "http://jabber.org/protocol/tune", String.Empty);
                this.Source = xTune.TryGetElementValueAsString("source", "http://jabber.org/protocol/tune",
                                                               String.Empty);
                this.Title = xTune.TryGetElementValueAsString("title", "http://jabber.org/protocol/tune",
                                                              String.Empty);
                this.Track = xTune.TryGetElementValueAsString("track", "http://jabber.org/protocol/tune",
                                                              String.Empty);
                // Convert.ToUInt16 throws OverflowException for a negative value or one above
                // 65535, for example a length of 70000.
                this.Length = Convert.ToUInt16(xTune.TryGetElementValueAsInt("length", "http://jabber.org/protocol/tune", 0));
                this.Rating = Convert.ToUInt16(xTune.TryGetElementValueAsInt("rating", "http://jabber.org/protocol/tune", 0));
                var uri = xTune.TryGetElementValueAsString("uri", "http://jabber.org/protocol/tune", string.Empty);
                if (!string.IsNullOrEmpty(uri))
                {
                    // new Uri throws UriFormatException on relative or malformed text such as
                    // songs/a.mp3, so only absolute links load.
                    this.Link = new Uri(uri);
                }
            }
        }

        #endregion
    }
}
