using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
    public class UniqueRoomNameRequest : IQGetPacket
    {
        #region Constructors

        public UniqueRoomNameRequest() : base("http://jabber.org/protocol/muc#unique", "unique")
        {
        }

        #endregion

        #region Public Methods

        public override Packet CreateInstance()
        {
            return new UniqueRoomNameRequest();
        }

        public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
        {
            // Whatever the reply, it is loaded into a UniqueRoomNameResponse, and isolate is set
            // to true.
            var response = new UniqueRoomNameResponse();
            response.LoadXML(responseXML);
            isolate = true;
            return response;
        }

        #endregion
    }
}
