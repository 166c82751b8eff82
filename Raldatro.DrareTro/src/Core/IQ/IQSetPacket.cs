using System;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ
{
    /// <summary>
    /// IQSetPacket - Wrapper for a JabberIQ with the type "set"
    /// </summary>
    public abstract class IQSetPacket : IQPacket
    {
        // Private Fields
        private System.Type        _responsePacketType;
        
        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        public IQSetPacket() : base(IQTypeEnum.set){}

        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        public IQSetPacket(string namespaceURI) : base(IQTypeEnum.set, namespaceURI, "query"){}
        
        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="toJID">Packet Destination JID</param>
        public IQSetPacket(string namespaceURI, JabberID toJID) : base(IQTypeEnum.set, namespaceURI, "query", toJID){}
        
        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of child element</param>
        public IQSetPacket(string namespaceURI, string childElement) : base(IQTypeEnum.set, namespaceURI, childElement){}
        
        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="respPacketType">Type of the response packet</param>
        public IQSetPacket(string namespaceURI, System.Type respPacketType) : base(IQTypeEnum.set, namespaceURI, "query")
        {
            // Only the constructors that take a respPacketType set this field. The others leave it
            // null, so CreateResponsePacket falls back to the base response.
            _responsePacketType = respPacketType;
        }
        
        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="toJID">Packet Destination JID</param>
        /// <param name="fromJID">Packet Source JID</param>
        public IQSetPacket(string namespaceURI, JabberID toJID, JabberID fromJID) : base(IQTypeEnum.set, namespaceURI, "query", toJID, fromJID) {}
        
        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of child element</param>
        /// <param name="toJID">Packet Destination JID</param>
        public IQSetPacket(string namespaceURI, string childElement, JabberID toJID) : base(IQTypeEnum.set, namespaceURI, childElement, toJID) {}
        
        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of child element</param>
        /// <param name="respPacketType">Type of the response packet</param>
        public IQSetPacket(string namespaceURI, string childElement, System.Type respPacketType) : base(IQTypeEnum.set, namespaceURI, childElement)
        {
            _responsePacketType = respPacketType;
        }
        
        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="respPacketType">Type of the response packet</param>
        /// <param name="toJID">Packet Destination JID</param>
        public IQSetPacket(string namespaceURI, System.Type respPacketType, JabberID toJID) : base(IQTypeEnum.set, namespaceURI, "query", toJID)
        {
            _responsePacketType = respPacketType;
        }

        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of child element</param>
        /// <param name="toJID">Packet Destination JID</param>
        /// <param name="fromJID">Packet Source JID</param>
        public IQSetPacket(string namespaceURI, string childElement, JabberID toJID, JabberID fromJID) : base(IQTypeEnum.set, namespaceURI, childElement, toJID, fromJID) {}
        
        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of child element</param>
        /// <param name="respPacketType">Type of the response packet</param>
        /// <param name="toJID">Packet Destination JID</param>
        public IQSetPacket(string namespaceURI, string childElement, System.Type respPacketType, JabberID toJID) : base(IQTypeEnum.set, namespaceURI, childElement, toJID)
        {
            _responsePacketType = respPacketType;
        }

        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="respPacketType">Type of the response packet</param>
        /// <param name="toJID">Packet Destination JID</param>
        /// <param name="fromJID">Packet Source JID</param>
        public IQSetPacket(string namespaceURI, System.Type respPacketType, JabberID toJID, JabberID fromJID) : base(IQTypeEnum.set, namespaceURI, "query", toJID, fromJID)
        {
            _responsePacketType = respPacketType;
        }

        /// <summary>
        /// Creates a new instance of the IQSetPacket class
        /// </summary>
        /// <param name="namespaceURI">Namespace URI of the child element</param>
        /// <param name="childElement">Name of child element</param>
        /// <param name="respPacketType">Type of the response packet</param>
        /// <param name="toJID">Packet Destination JID</param>
        /// <param name="fromJID">Packet Source JID</param>
        public IQSetPacket(string namespaceURI, string childElement, System.Type respPacketType, JabberID toJID, JabberID fromJID) : base(IQTypeEnum.set, namespaceURI, childElement, toJID, fromJID)
        {
            _responsePacketType = respPacketType;
        }

        /// <summary>
        /// Builds the reply to this set request. When a response type was given and it creates an
        /// IQPacket, that instance is filled through CreateStandardResponse. If no type was given,
        /// or the type creates something other than an IQPacket, the base class decides the reply.
        /// </summary>
        public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
        {
            if(_responsePacketType != null)
            {
                // Activator.CreateInstance needs a public parameterless constructor on the
                // response type. Without one it throws, and the fallback below is never reached.
                object responsePacket = Activator.CreateInstance(_responsePacketType);
                if(responsePacket is IQPacket)
                {
                    return CreateStandardResponse(responseXML, (IQPacket)responsePacket);
                }
            }
            return base.CreateResponsePacket (responseXML, ref isolate);
        }
		
        /// <summary>
        /// This is null for every constructor that takes no respPacketType argument.
        /// </summary>
        public System.Type ResponsePacketType{get{return _responsePacketType;}}
    }
}
