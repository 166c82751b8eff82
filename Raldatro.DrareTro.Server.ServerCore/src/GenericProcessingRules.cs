#region using directives

using System;
using System.Data.SqlClient;
using System.Security.Cryptography;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.IQ.Roster;

using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Translation;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.Trace;


#endregion

namespace Raldatro.DrareTro.Server.ServerCore
{	
	///<exclude />
	public class GenericProcessingRules
	{
		static System.Type InboundRecipiantAddressPreProcessing_PresencePacketType = typeof (PresencePacket);
		static System.Type InboundRecipiantAddressPreProcessing_MessagePacketType = typeof (AbstractMessagePacket);
		static System.Type InboundRecipiantAddressPreProcessing_IQPacketType = typeof (IQPacket);
		
		public static PacketTransaction InboundRecipiantAddressPreProcessing (SessionManager SM, PacketTransaction PT)
		{
			// Check if the message has a getTo
			JabberID to = PT.Packet.To;
			
			// No destination suppplied, bail
			if ( to == null )
				return PT;

			// if the message is targeting server, return
			if ( to.IsEmpty )
				return PT;

			// unknown domains bail
			if ( SM.IsDomainSupported (to.Server) == false )
				return PT;
			
			//
			// Inbound recipiant address processing.
			// Source may be one of : {c2s, s2s} 
			//
			if ( (to.HasNode) && (to.HasResource) )
			{
				//
				// Outbound proecssing of packets means substituting the myhostname.mydomain.com
				// back into to the 'to' if the remote targt is offline.
				//
				System.Type t = PT.Packet.GetType();
				if ( t == InboundRecipiantAddressPreProcessing_PresencePacketType )
				{
					if ( SM.IsJIDLocallyOnline (to) )
						return PT;
					
					PT.SetHandledFalseAllowFalse();
					return PT;
				}
				
				if ( InboundRecipiantAddressPreProcessing_MessagePacketType.IsAssignableFrom (t) )
				{
					if ( SM.IsJIDLocallyOnline (to) )
						return PT;

					PT.Packet.To = new JabberID (to.JabberIDNoResource);
					return PT;
				}
				
				if ( t == InboundRecipiantAddressPreProcessing_IQPacketType )
				{
					if ( SM.IsJIDLocallyOnline (to) )
						return PT;
					
					SM.Server.HandleException(new ServiceUnavailablePacketException("Recipient is not online", PT.Packet));
				}
			}

			return PT;
		}
		
		public static PacketTransaction InboundRecipiantAddressPostProcessing (SessionManager SM, PacketTransaction PT)
		{
			// Check if the message has a getTo
			JabberID to = PT.Packet.To;
			
			// No destination suppplied, bail
			if ( to == null )
				return PT;

			// if the message is targeting server, return
			if ( to.IsEmpty )
				return PT;

			// unknown domains bail
			if ( SM.IsDomainSupported (to.Server) == false )
				return PT;

			return null;
		}
	}
}
