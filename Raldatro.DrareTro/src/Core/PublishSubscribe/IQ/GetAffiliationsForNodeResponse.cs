/*
 * A response to GetAffiliationsForNodeRequest whose affiliated entities sit under a custom
 * element, which the parameterless constructor names entities in the pubsub namespace.
 * GetProperties writes the collection into that element after the base writes its part, and
 * SetProperties fills the collection from it. Both constructors create an empty collection and
 * there is no setter, so AffiliatedEntities is never null.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
    public class GetAffiliationsForNodeResponse : PubSubIQResultPacketWithNodeBase
    {
        public GetAffiliationsForNodeResponse() : base("http://jabber.org/protocol/pubsub","entities")
        {
            _affiliations = new AffiliatedEntityCollection();
        }

        public GetAffiliationsForNodeResponse(GetAffiliationsForNodeRequest request) : base(request)
        {
            _affiliations = new AffiliatedEntityCollection();
        }

        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement elm = GetCustomNode(properties);
            _affiliations.GetProperties(elm);
        }

        public override void SetProperties(XmlNode properties)
        {
            base.SetProperties(properties);
            XmlElement elm = GetCustomNode(properties);
            _affiliations.SetProperties(elm);
        }

        public AffiliatedEntityCollection AffiliatedEntities
        {
            get { return _affiliations; }
        }

        private AffiliatedEntityCollection _affiliations;
    }
}
