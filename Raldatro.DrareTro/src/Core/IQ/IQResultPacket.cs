using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ
{
    /// <summary>
    /// IQResultPacket - Wrapper for a JabberIQ with the type "result"
    /// </summary>
    public abstract class IQResultPacket : IQPacket
    {
        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        public IQResultPacket() : base(IQTypeEnum.result){}
        
        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="toJID">JID to send the request to</param>
        public IQResultPacket(JabberID toJID) : base(IQTypeEnum.result, toJID){}

        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="request">Request Packet</param>
        public IQResultPacket(IQGetPacket request) : base(IQTypeEnum.result)
        {
            // The reply takes its addressing and ID from the request. No namespace child is given,
            // so it is created by the base type alone.
            PopulateFromRequest(request);
        }

        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="request">Request Packet</param>
        public IQResultPacket(IQSetPacket request) : base(IQTypeEnum.result)
        {
            PopulateFromRequest(request);
        }
        
        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        public IQResultPacket(string namespaceURI) : base(IQTypeEnum.result, namespaceURI, "query"){}

        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="toJID">JID to send the request to</param>
        /// <param name="fromJID">JID messages are coming from</param>
        public IQResultPacket(JabberID toJID, JabberID fromJID) : base(IQTypeEnum.result, toJID, fromJID){}

        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="toJID">JID to send the request to</param>
        public IQResultPacket(string namespaceURI, JabberID toJID) : base(IQTypeEnum.result, namespaceURI, "query", toJID){}

        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="request">Request Packet</param>
        public IQResultPacket(string namespaceURI, IQGetPacket request) : base(IQTypeEnum.result, namespaceURI, "query")
        {
            PopulateFromRequest(request);
        }

        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="request">Request Packet</param>
        public IQResultPacket(string namespaceURI, IQSetPacket request) : base(IQTypeEnum.result, namespaceURI, "query")
        {
            PopulateFromRequest(request);
        }
        
        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of the child element</param>
        public IQResultPacket(string namespaceURI, string childElement) : base(IQTypeEnum.result, namespaceURI, childElement){}
        
        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="toJID">JID to send the request to</param>
        /// <param name="fromJID">JID messages are coming from</param>
        public IQResultPacket(string namespaceURI, JabberID toJID, JabberID fromJID) : base(IQTypeEnum.result, namespaceURI, "query", toJID, fromJID){}
        
        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of the child element</param>
        /// <param name="toJID">JID to send the request to</param>
        public IQResultPacket(string namespaceURI, string childElement, JabberID toJID) : base(IQTypeEnum.result, namespaceURI, childElement, toJID){}

        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of the child element</param>
        /// <param name="request">Request Packet</param>
        public IQResultPacket(string namespaceURI, string childElement, IQGetPacket request) : base(IQTypeEnum.result, namespaceURI, childElement)
        {
            PopulateFromRequest(request);
        }

        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of the child element</param>
        /// <param name="request">Request Packet</param>
        public IQResultPacket(string namespaceURI, string childElement, IQSetPacket request) : base(IQTypeEnum.result, namespaceURI, childElement)
        {
            PopulateFromRequest(request);
        }

        /// <summary>
        /// Creates a new instance of the IQResultPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of the child element</param>
        /// <param name="toJID">JID to send the request to</param>
        /// <param name="fromJID">JID messages are coming from</param>
        public IQResultPacket(string namespaceURI, string childElement, JabberID toJID, JabberID fromJID) : base(IQTypeEnum.result, namespaceURI, childElement, toJID, fromJID){}
        
        /// <summary>
        /// Turns a request into its reply. To and From are swapped, and the ID and SocketID are
        /// copied so the reply correlates with the request and goes out on the same socket.
        /// </summary>
        private void PopulateFromIQPacket(IQPacket req)
        {
            // The JIDs are cloned so that changing this reply never alters the request's
            // addresses. A null From or To on the request leaves the matching address null here.
            To   = req.From == null ? null : WConvert.ToJabberID(req.From.Clone());
            From = req.To == null ? null : WConvert.ToJabberID(req.To.Clone());
            
            // Culture is copied only when it differs from the default, so a default-culture
            // request leaves this packet's own culture untouched.
            if(!req.Culture.Equals(Packet.DefaultCulture))
            {
                Culture = req.Culture;
            }
            
            ID = req.ID;
            SocketID = req.SocketID;
        }

        /// <summary>
        /// There are separate get and set overloads so both request kinds share one population path
        /// without accepting any IQPacket.
        /// </summary>
        public void PopulateFromRequest(IQGetPacket req)
        {
            PopulateFromIQPacket(req);
        }

        public void PopulateFromRequest(IQSetPacket req)
        {
            PopulateFromIQPacket(req);
        }
    }
}
