/*
 * IQ packet of type error whose code and text live in a wrapped PacketException rather than in
 * fields of its own. SetProperties rebuilds that exception from an incoming iq element, and
 * GetProperties writes it back under the iq element and stamps the text element with the packet's
 * culture as its language. Each constructor starts from an UndefinedConditionPacketException, so
 * ErrorCode and ErrorText have an object to work on before a specific exception is set. IsIQError
 * checks XML against one shared static instance.
 */
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ
{
    public class IQErrorResponse : IQErrorPacket, IErrorPacket
    {
        #region Constructors

        public IQErrorResponse()
        {
            _underlyingException = new UndefinedConditionPacketException();
            _underlyingException = new UndefinedConditionPacketException();
        }

        public IQErrorResponse(PacketException ex)
            : this()
        {
            this.UnderlyingException = ex;
        }

        public IQErrorResponse(string XMLText)
        {
            _underlyingException = new UndefinedConditionPacketException();
            // The default exception is in place before loading begins.
            LoadXML(XMLText);
        }

        public IQErrorResponse(XmlDocument XMLDoc)
        {
            _underlyingException = new UndefinedConditionPacketException();
            LoadXML(XMLDoc);
        }

        public IQErrorResponse(string packetID, long socketID)
        {
            _underlyingException = new UndefinedConditionPacketException();
            ID = packetID;
            SocketID = socketID;
            _underlyingException = new UndefinedConditionPacketException();
        }

        public IQErrorResponse(string packetID, long socketID, PacketException ex)
            : this(packetID, socketID)
        {
            this.UnderlyingException = ex;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Created once and used only by IsIQError, so matching does not build a new packet for
        /// each check.
        /// </summary>
        private static IQErrorResponse _errorResponseTemplate =
            new IQErrorResponse();
        private PacketException _underlyingException;

        #endregion

        #region Packet Members

        /// <summary>
        /// Returns null rather than building another packet from the exception.
        /// </summary>
        public override Packet CreateErrorResponsePacket(XMPPException ex)
        {
            return null;
        }

        public override void GetProperties(XmlNode properties)
        {
            //<iq type="error"
            //    from="capulet.lit/orchard"
            //    to="juliet@example.net/balcony">

            base.GetProperties(properties);

            // An error element must exist under iq once the exception has written its properties,
            // since the chained indexer throws NullReferenceException when it is absent; only a
            // missing text element is tolerated.
            XmlNode iqNode = properties["iq"];

            _underlyingException.GetProperties(iqNode);
            XmlElement textNode = iqNode["error"]["text"];
            if (textNode != null)
            {
                textNode.SetAttributeNode(CreateLangAttribute(iqNode.OwnerDocument, Culture.Name));
            }
        }

        public static bool IsIQError(XmlDocument packetXML)
        {
            return IQErrorResponse._errorResponseTemplate.MatchesXML(packetXML);
        }

        public override void SetProperties(XmlNode properties)
        {
            //<iq type="error"
            //    from="capulet.lit/orchard"
            //    to="juliet@example.net/balcony">

            base.SetProperties(properties);

            XmlNode iqNode = properties["iq"];

            // The parsed error replaces the current exception, so ErrorCode and ErrorText reflect
            // the incoming packet afterward.
            _underlyingException = PacketException.GetPacketErrorExceptionFromErrorPacket(iqNode);

            // Unlike GetProperties, a missing error element is tolerated here; the culture is
            // taken from the text element only when both exist.
            XmlElement errorNode = iqNode["error"];
            if (errorNode != null)
            {
                XmlElement textNode = errorNode["text"];
                if (textNode != null)
                {
                    this.SetCultureFromElement(textNode);
                }
            }
        }

        #endregion

        #region Properties

        public string ErrorCode
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _underlyingException.ErrorCode; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _underlyingException.ErrorCode = value; }
        }

        public string ErrorText
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _underlyingException.Message; }
            // Exception.Message is read-only, so the text is changed through SetMessage on the
            // wrapped exception.
            [System.Diagnostics.DebuggerStepThrough]
            set { _underlyingException.SetMessage(value); }
        }

        public override bool IsErrorPacket
        {
            get { return true; }
        }

        public PacketException UnderlyingException
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _underlyingException; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _underlyingException = value; }
        }

        /// <summary>
        /// A new document on each read: an iq of type error with an empty id, holding an error
        /// element with an empty code attribute.
        /// </summary>
        public override XmlDocument XMLSkeleton
        {
            get
            {
                XmlDocument retDoc = new XmlDocument();
                XmlElement iqElem = retDoc.CreateElement("iq");
                iqElem.SetAttribute("type", "error");
                iqElem.SetAttribute("id", string.Empty);

                XmlElement errorElem = retDoc.CreateElement("error");
                errorElem.SetAttribute("code", string.Empty);

                iqElem.AppendChild(errorElem);
                retDoc.AppendChild(iqElem);

                return retDoc;
            }
        }

        #endregion
    }
}
