/*
 * Builds an IQ set in the jabber:iq:register namespace that can submit a registration form's
 * fields back, expecting an IQResultResponse. MatchesXML recognises incoming register sets, and
 * RegisTrationInfo exposes the first extension as a form.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Core.IQ.Register
{
    public class MUCRoomRegisterRequest : IQSetPacket
    {
        #region Constructors

        public MUCRoomRegisterRequest() : base("jabber:iq:register", typeof(IQResultResponse))
        {
        }

        public MUCRoomRegisterRequest(JabberID toJID) : base("jabber:iq:register", typeof(IQResultResponse))
        {
            To = toJID;
        }

        public MUCRoomRegisterRequest(RegisterInfoResponse infoResponse) : base("jabber:iq:register", typeof(IQResultResponse))
        {
            // Only when the info response carries exactly one extension is it read as a form, with
            // its title, instructions and fields copied into a DataSubmit. With none or several,
            // no extension is added.
            if(infoResponse.Extensions.Count == 1)
            {
                PacketExtension pe = infoResponse.Extensions[0];
                DataForm df = pe as DataForm;
                DataSubmit ds = new DataSubmit(df.Title, df.Instructions, df.Fields);
                Extensions.Add(ds);
            }
        }

        #endregion

        #region Overriding Methods

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement iqNode = properties["iq"];
            XmlElement xmlQueryElement = iqNode["query"];
        }

        /// <summary>
        /// Compares the <see cref="System.Xml.XmlDocument">XmlDocument</see> 
        /// instance passed to this method to its own <see cref="System.Xml.XmlDocument">XmlDocument</see>
        /// and determines whether or not they match.
        /// </summary>
        /// <remarks>
        /// This method can be overridden in order to change the way this
        /// <see cref="Packet">Packet</see> determines matching XML.
        /// </remarks>
        public override bool MatchesXML(XmlDocument XML)
        {
            XmlElement root = XML.DocumentElement;
            // Any iq of type set whose first query child, matched by qualified name, is in the
            // register namespace matches; the to, from and id attributes play no part.
            if (root.Name == "iq" && root.GetAttribute("type") == "set")
            {
                XmlElement queryPacket = root["query"];
                if (queryPacket != null && queryPacket.NamespaceURI == "jabber:iq:register")
                {
                    return true;
                }
            }
            return false;
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
        }

        #endregion

        #region Public Properties

        #region Get/Set

        public DataForm RegisTrationInfo
        {
            get
            {
                DataForm info = null;
                if(Extensions.Count > 0)
                {
                    // Returns null when there are no extensions or when the first one is not a
                    // DataForm.
                    info = Extensions[0] as DataForm;
                }
                return info;
            }
        }

        #endregion

        #endregion
    }
}
