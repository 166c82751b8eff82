using System.Xml;
using Raldatro.DrareTro.Base;


namespace Raldatro.DrareTro.Core.IQ.vCard
{
    /// <summary>
    /// This class sends a request to update the vCard for the current user.
    /// </summary>
    public class vCardUpdateRequest : IQSetPacket
    {
        VCard _vCard;
        public vCardUpdateRequest()
            : base("vcard-temp", "vCard")
        {
        }

        public vCardUpdateRequest(JabberID toJID)
            : base("vcard-temp", "vCard", toJID)
        {
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);

            //first modify the associated XML to have the vplugin namespace
            XmlElement iq = properties["iq"];

            //remove the original vcard from the xml
            iq.RemoveChild(iq[ "vCard", "vcard-temp"]);  //returns the child removed if needed

            //add the new vCard to the xml
            XmlElement vCardnew = iq.OwnerDocument.CreateElement("vCard", "vcard-temp");
            iq.AppendChild(vCardnew);
            // The new vCard element is filled only after it is attached to the IQ.
            this.VCard.GetProperties(vCardnew);  //add all the properties of the vCard to the combined ns element
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);

            XmlElement iq = properties["iq"];
            XmlElement vCard = iq["vCard", "vcard-temp"];

            // A missing vCard element hands null to VCard.SetProperties.
            this.VCard.SetProperties(vCard);
        }


        /// <summary>
        /// Gets the vCard that we will send in the request
        /// </summary>
        public VCard VCard
        {
            get { 
                // Created lazily, so the VCard property never returns null.
                if(_vCard==null)
                    _vCard = new VCard();

                return _vCard; }
        }
	}
}
