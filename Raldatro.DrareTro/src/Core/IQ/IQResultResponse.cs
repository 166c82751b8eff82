using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Configuration;

namespace Raldatro.DrareTro.Core.IQ
{
	/// <summary>
	/// Represents an IQ Response packet of type "result"
	/// </summary>
	public sealed class IQResultResponse : IQResultPacket
	{
		/// <summary>
		/// Creates a new IQResultResponse object
		/// </summary>
		public IQResultResponse() : base()
		{
			// do nothing
		}

		/// <summary>
		/// Creates a new IQResultResponse object
		/// </summary>
		/// <param name="request">The request in response to which to create this result response</param>
		public IQResultResponse(IQGetPacket request) : base(request)
		{
			// do nothing
		}


		/// <summary>
		/// Creates a new IQResultResponse object
		/// </summary>
		/// <param name="request">The request in response to which to create this result response</param>
		public IQResultResponse(IQSetPacket request) : base(request)
		{
			// do nothing
		}

		/// <summary>
		/// Creates a new IQReslutResponse object
		/// </summary>
		/// <param name="PacketID">The ID to assign to the response</param>
		/// <param name="SocketID">The SocketID assicoated with this response</param>
		public IQResultResponse(string PacketID, long SocketID)
		{
			// Leaves type and payload to the base defaults; only the ID and the socket the
			// response goes back on are set.
			this.ID = PacketID;
			this.SocketID = SocketID;
		}

		/// <summary>
		/// Creates a new IQReslutResponse object
		/// </summary>
		/// <param name="toJID">The JID to send the response</param>
		/// <param name="PacketID">The ID to assign to the response</param>
		/// <param name="SocketID">The SocketID assicoated with this response</param>
		public IQResultResponse(JabberID toJID, string PacketID, long SocketID)
		{
			this.ID = PacketID;
			this.SocketID = SocketID;
			// From is left unset in this overload.
			this.To = toJID;
		}

		/// <summary>
		/// Creates a new IQReslutResponse object
		/// </summary>
		/// <param name="toJID">The JID to send the response</param>
		/// <param name="fromJID">The JID from which the response will be sent</param>
		/// <param name="PacketID">The ID to assign to the response</param>
		/// <param name="SocketID">The SocketID assicoated with this response</param>
		public IQResultResponse(JabberID toJID, JabberID fromJID, string PacketID, long SocketID)
		{
			this.ID = PacketID;
			this.SocketID = SocketID;
			this.To = toJID;
			this.From = fromJID;
		}
		
		/// <summary>
		/// Creates a new instance of IQResultResponse
		/// </summary>
		/// <returns>The newly created instance</returns>
		public override DrareTro.Base.Packet CreateInstance()
		{
			return new IQResultResponse();
		}

		/// <summary>
		/// Gets a skeleton XML document for this object
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				XmlElement el;
			
				// The skeleton is an iq element with type "result" and an empty id, which is
				// filled in when the packet is built.
				el = doc.CreateElement("iq");
				el.SetAttribute("type", "result");
				el.SetAttribute("id", string.Empty);

				doc.AppendChild(el);

				return doc;
            }
		}
	}
}
