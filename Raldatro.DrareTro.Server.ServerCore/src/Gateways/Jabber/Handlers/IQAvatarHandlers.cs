/*
 * Serves avatar get and set IQ requests by keeping each user's avatar as a small XML document, an
 * avatar root holding mimetype and base64 image elements, in user storage under a fixed storage
 * type name. Both attributed handlers pass the transaction to the base non-routable handling, and
 * GenerateIQResponse is the override that picks HandleIQGet or HandleIQSet by packet type. The get
 * reads the record of the addressed user and the set writes the sender's record, both keyed by
 * address without resource, so the two methods must agree on the key string and the XML shape.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.Trace;

using Raldatro.DrareTro.Server.ServerCore.Data;

using System.Xml;
using Raldatro.DrareTro.Core.IQ.Avatar;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
    [Traceable(TraceLevel.Normal)]
    public class IQAvatarHandlers : NonRoutableIQPacketHandlerBase
    {

        #region Initialization
        public IQAvatarHandlers(InProcessGatewayBase g)
            : base(g)
        {
        }
        #endregion

        #region Constants
        /// <summary>
        /// Storage key shared by reads and writes; changing it hides avatars already stored.
        /// </summary>
        const string StorageTypeName = "storeage:client:avatar";
        #endregion

        #region Handlers
        [HandlesPacketOfType(typeof(AvatarGetStorageRequest))]
        protected void AvatarGetRequestHandler(PacketTransaction pt)
        {
            BasicNonRoutableHandlerAllowNodes(pt);
        }


        [HandlesPacketOfType(typeof(AvatarSetStorageRequest))]
        protected void AvatarSetHandler(PacketTransaction pt)
        {
            BasicNonRoutableHandlerAllowNodes(pt);
        }
        #endregion

        /// <summary>
        /// Any other IQ type gets null.
        /// </summary>
        public override IQResultPacket GenerateIQResponse(IQPacket p, PacketTransaction pt)
        {

            if (p is AvatarGetStorageRequest)
            {
                return HandleIQGet((AvatarGetStorageRequest)p);
            }

            if (p is AvatarSetStorageRequest)
            {
                return HandleIQSet((AvatarSetStorageRequest)p);
            }

            return null;
        }


        public IQResultPacket HandleIQGet(AvatarGetStorageRequest p)
        {
            // The lookup uses the addressed user, not the sender; a To address without a node is
            // reported as not acceptable and null is returned.
            JabberID fromID = p.To;
            if (!fromID.HasNode)
            {
                SessionManager.Server.HandleException(new NotAcceptablePacketException("Invalid 'to' address", p));
                return null;
            }


            DataSet dsStorageXML = UserStorages.ReadUserStorageByUserJIDNamespace(fromID.JabberIDNoResource, StorageTypeName);

            try
            {
                AvatarGetStorageResponse p2 = new AvatarGetStorageResponse(p);
                // With no stored row the response goes back with no image set.
                if (dsStorageXML.Tables[0].Rows.Count != 0)
                {

                    // Only the first row of the UserStorage table is read.
                    string storedXML = Convert.ToString(dsStorageXML.Tables["UserStorage"].Rows[0]["StorageXML"]);

                    XmlDocument doc = new XmlDocument();
                    // A null resolver keeps LoadXml from fetching external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.LoadXml(storedXML);

                    // Expects the exact layout HandleIQSet writes; a missing element makes the
                    // indexer return null and this line throw.
                    string mimetype = doc["avatar"]["mimetype"].InnerText;
                    string image = doc["avatar"]["image"].InnerText;

                    p2.ImageType = MimeTypeHelpers.FromMimeType(mimetype);
                    p2.Image = Convert.FromBase64String(image);
                }

                return p2;

            }
            finally
            {
                // Disposed in finally so a parse or decode failure still releases the data set.
                dsStorageXML.Dispose();
            }
        }


        public IQResultPacket HandleIQSet(AvatarSetStorageRequest p)
        {

            // Stored under the sender's address, so users can only set their own avatar.
            JabberID fromID = p.From;


            XmlDocument doc = new XmlDocument();
            XmlElement rootEl = doc.CreateElement("avatar");
            doc.AppendChild(rootEl);


            XmlElement mimetype = doc.CreateElement("mimetype");
            XmlElement image = doc.CreateElement("image");

            rootEl.AppendChild(mimetype);
            rootEl.AppendChild(image);


            mimetype.InnerText = MimeTypeHelpers.ToMimeType(p.ImageType);

            // A null image leaves the image element empty.
            if (p.Image != null)
            {
                image.InnerText = System.Convert.ToBase64String(p.Image);
            }

            // The size passed is the XML's character count, and the record uses the public storage
            // type.
            UserStorages.SaveUserStorage(fromID.JabberIDNoResource, Constants.PublicStorageType, StorageTypeName, doc.OuterXml.Length, doc.OuterXml);

            return new IQResultResponse();
        }

    }
}
