#region Namespaces

using System;
using System.Diagnostics;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;

using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;
using Raldatro.DrareTro.Server.ServerCore.SASL;
using Raldatro.DrareTro.Server.ServerCore.Security;

using Raldatro.DrareTro.Server.ServerCore.Security.Principal;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways
{
    #region packet handler base

	public abstract class PacketHandlerBase
	{
		// Represents an event handler called after packet was sent from Gateway
		public delegate void AfterPacketSentEventHandler(PacketHandlerBase sender, Packet sentPacket);
		/// <summary>
		/// Raised only by the two Packet overloads, after the gateway send returns; the byte and
		/// string overloads never raise it.
		/// </summary>
		public event AfterPacketSentEventHandler AfterPacketSent;

		#region constructor

		public PacketHandlerBase(InProcessGatewayBase g)
		{
			this._gateway = g;
			// Records the runtime subclass, not PacketHandlerBase.
			this._myType = this.GetType();
		}

		#endregion constructor


		#region public properties

		public InProcessGatewayBase Gateway
		{
			[DebuggerStepThrough]
			get { return _gateway; }
		}
		protected System.Type MyType
		{
			[DebuggerStepThrough]
			get { return _myType; }
		}

		public SessionManager SessionManager
		{
			[DebuggerStepThrough]
			get { return _gateway.SessionManager; }
		}

		#endregion public properties


		public void SendAndForget(Packet PacketToSend)
		{
			_gateway.SendAndForget(PacketToSend);
			// Handlers run synchronously on the sending thread; an exception from one reaches the
			// caller after the packet was already handed to the gateway.
			if (AfterPacketSent != null) AfterPacketSent(this, PacketToSend);
		}

		public void SendAndForget(Packet PacketToSend, long socketID)
		{
			_gateway.SendAndForget(PacketToSend, socketID);
			if (AfterPacketSent != null) AfterPacketSent(this, PacketToSend);
		}

		public void SendAndForget(byte[] dataToSend, long socketID)
		{
			_gateway.SendAndForget(dataToSend, socketID);
		}

		public void SendAndForget(string dataToSend, long socketID)
		{
			_gateway.SendAndForget(dataToSend, socketID);
		}

		#region private fields
		private InProcessGatewayBase _gateway;
		private System.Type _myType;

		#endregion private fields
	}
    #endregion packet handler base
    #region NonRoutableIQPacketHandlerBase
    /// <summary>
    /// Base for IQ requests the server answers itself rather than routing to another entity.
    /// </summary>
    public abstract class NonRoutableIQPacketHandlerBase : PacketHandlerBase
    {
#region virtual override

        /// <summary>
        /// GenerateIQResponse - this function should not use a session manager
        /// </summary>
        public abstract IQResultPacket GenerateIQResponse(IQPacket p, PacketTransaction pt);

#endregion virtual override
        #region constructor

        public NonRoutableIQPacketHandlerBase(InProcessGatewayBase g)
            :
            base(g)
        {
        }

        #endregion constructor

#region helper functions

        /// <summary>
        /// Accepts a to address with any node; the other variant accepts only the requester's own
        /// bare JID.
        /// </summary>
        protected void BasicNonRoutableHandlerAllowNodes(PacketTransaction pt)
        {
            InternalBasicNonRoutableHandler(pt, true);
        }

        protected void BasicNonRoutableHandler(PacketTransaction pt)
        {
            InternalBasicNonRoutableHandler(pt, false);
        }

        private void InternalBasicNonRoutableHandler(PacketTransaction pt, bool allowNodes)
        {
            // The cast is outside the try, so a non-IQ packet throws before the finally runs.
            IQPacket packet = (IQPacket)pt.Packet;

            try
            {
                // Checks run in order: validity, S2S origin, then the to address; each failure is
                // reported through Server.HandleException and no response is sent.
                if (!packet.IsValidIQPacket())
                {
                    SessionManager.Server.HandleException(new BadRequestPacketException("Invalid IQ Packet", packet));
                    return;
                }
                else if (S2SGateway.IsPacketFromS2SConnection(packet,SessionManager))
                {
                    SessionManager.Server.HandleException(new NotAllowedPacketException("Not acceptable over S2S", packet));
                    return;
                }
                JabberID requestingUserJID = SessionManager.GetJID(packet.SocketID);
#region process our 'to' attribute
                if (packet.HasToAttribute())
                {
                    // if they are sending an IQ request to the server e.g. 'to' == 'server' 
                    // this indicates that they are requesting the server not another entity
                    if (packet.To.HasNode)
                    {
                        // Without allowNodes a node is accepted only if it names the requester,
                        // ignoring resource; e.g. user@host/home may address user@host.
                        if (!allowNodes && !packet.To.Equals(requestingUserJID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
                        {
                             SessionManager.Server.HandleException(new ServiceUnavailablePacketException("Stanza may only be sent directly to the server.", packet));
                            return;
                        }
                    }
                    else if (!SessionManager.IsDomainSupported(packet.To.Server))
                    {
                        SessionManager.Server.HandleException(new ServiceUnavailablePacketException("Stanza may only be sent directly to the server.", packet));
                        return;
                    }
                }
                else
                {
                    // With no to address, the sender's socket domain is filled in, so
                    // GenerateIQResponse always sees a server in To.
                    packet.To.Server = SessionManager.GetDomain(packet.SocketID);
                }
#endregion process out 'to' attribute

                // A null response sends nothing; the transaction is still marked handled.
                IQResultPacket iqResponse = GenerateIQResponse(packet, pt);
                if (iqResponse != null)
                {
                    // The request ID and socket are copied so the reply reaches the requesting
                    // connection matched to its query.
                    iqResponse.ID = packet.ID;
                    iqResponse.SocketID = packet.SocketID;
                    SendAndForget(iqResponse);
                }
            }
            finally { pt.SetHandledTrueAllowFalse(); }
        }

#endregion helper functions
    }
    #endregion NonRoutableIQPacketHandlerBase
}
