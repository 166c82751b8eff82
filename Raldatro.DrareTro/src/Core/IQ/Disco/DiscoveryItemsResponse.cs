/*
 * IQ result packet in DISCO_ITEMS_NAMESPACE that holds a DiscoveryItems list and a node string.
 * Each constructor starts with an empty list and an empty node, then stores From, To, a request
 * for the base or a supplied list, depending on the overload. GetProperties leaves item
 * serialization to DiscoveryItems and then writes the node attribute onto the same query element.
 * SetProperties empties the current list, lets the base parse, then refills the items and the node
 * from the query element.
 */
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Disco
{
    public sealed class DiscoveryItemsResponse : IQResultPacket
    {

        #region Constructors

        public DiscoveryItemsResponse() : base(DISCO_ITEMS_NAMESPACE)
        {
            _items = new DiscoveryItems();
            _node = string.Empty;
        }

        /// <param name="From"></param>
        public DiscoveryItemsResponse(JabberID From) : base(DISCO_ITEMS_NAMESPACE)
        {
            _items = new DiscoveryItems();
            _node = string.Empty;

            this.From = From;
        }

        /// <param name="items"></param>
        public DiscoveryItemsResponse(DiscoveryItems items) : base(DISCO_ITEMS_NAMESPACE)
        {
            _items = new DiscoveryItems();
            _node = string.Empty;
            // The supplied list replaces the fresh one and is kept by reference, so later changes
            // to it show in this response.
            _items = items;
        }

        /// <param name="request"></param>
        public DiscoveryItemsResponse( DiscoveryItemsRequest request ) : base( DISCO_ITEMS_NAMESPACE, request )
        {
            _items = new DiscoveryItems();
            _node = string.Empty;
        }

        /// <param name="From"></param>
        /// <param name="To"></param>
        public DiscoveryItemsResponse(JabberID From, JabberID To) : base(DISCO_ITEMS_NAMESPACE)
        {
            _items = new DiscoveryItems();
            _node = string.Empty;

            this.From = From;
            this.To = To;
        }

        /// <param name="request"></param>
        /// <param name="items"></param>
        public DiscoveryItemsResponse(DiscoveryItemsRequest request, DiscoveryItems items) : base(DISCO_ITEMS_NAMESPACE, request)
        {
            _items = new DiscoveryItems();
            _node = string.Empty;
            _items = items;
        }

        #endregion

        #region Methods

        public override Packet CreateInstance()
        {
            return new DiscoveryItemsResponse();
        }

        /// <param name="properties"></param>
        public override void GetProperties(XmlNode properties)
        {
            base.GetProperties(properties);
            XmlElement iq = properties[DrareTro.Base.Packet.IQ_PACKET_NODE_NAME];
            XmlElement query = iq["query"];

            this.Items.GetProperties(query);

            XMLNodeUtilities.SetAttribute(query, NODE_ATTRIBUTE_NAME, _node);
            
            
        }

        /// <param name="properties"></param>
        public override void SetProperties(XmlNode properties)
        {
            // Empties the current list before it is refilled from the query element below. That
            // list may be a caller's list that was passed to a constructor.
            this.Items.Clear();

            base.SetProperties(properties);
            XmlElement iq = properties[DrareTro.Base.Packet.IQ_PACKET_NODE_NAME];

            XmlElement query = iq["query"];

            _items.SetProperties(query);

            // Node reads as an empty string when the query has no node attribute, which matches
            // the constructors' default.
            _node = query.GetAttribute(NODE_ATTRIBUTE_NAME);
        }
        #endregion

        #region Properties

        public DiscoveryItems Items
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return _items;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _items = value;
            }
        }

        public string Node
        {
            get
            {
                return _node;
            }
            set
            {
                _node = value;
            }
        }

        #endregion 

        #region Members

        /// <summary>
        /// Not null after construction unless a null list is passed to a constructor or assigned
        /// through Items.
        /// </summary>
        private DiscoveryItems _items;
        private string _node;
        #endregion
    }
}
