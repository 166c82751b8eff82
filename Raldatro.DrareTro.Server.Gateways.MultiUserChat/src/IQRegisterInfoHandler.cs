/*
 * Answers a room registration-info request: the packet is handed to the shared MUC base handler,
 * and the affiliation override builds the reply. If the room allows registration, the reply
 * carries a new registration form, pre-filled with the sender's reserved nickname when the
 * sender's bare JID is already an affiliate that has one. Otherwise a not-allowed error is raised.
 */
using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.Message;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;


using Raldatro.DrareTro.Core.IQ.Register;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	public class IQRegisterInfoHandler : IQMUCBaseHandler
	{
        public IQRegisterInfoHandler(MultiUserChatGateway g) : base(g, MUCAffiliationEnum.Member, MUCRoleEnum.Visitor)
        {
        }		

		#region Packet Handler One

		[HandlesPacketOfType(typeof(RegisterInfoRequest))]
		public void RegisterRequestHandler(PacketTransaction pt)
		{
			HandleMUCGetIQPacket(pt);
		}

		#endregion

		#region Overrides

		protected override void ProcessAsRequiredAffiliation(PacketTransaction pt, Room rm)
		{
			//--	Allow only if allowregistration is set to true in the room config,
			//--	otherwise spit out a not-allowed packet exception.

			RegisterInfoRequest rt = Core.WConvert.ToRegisterInfoRequest(pt.Packet);
            
			if(rm.AllowRegistration)
			{
				DataForm df = Core.MultiUserChat.RoomRegistrationFields.BuildRegistrationForm();

				////if user is already a registered member, parse nickname and provide in p_form for display to user
				Affiliate af;

				// The lookup uses the bare JID, so every resource of an affiliated user gets the
				// same pre-filled nickname.
				if(rm.Affiliates.Contains(rt.From.BareJID))
				{
	                af = rm.Affiliates[rt.From.BareJID];
					if(af.HasReservedNickName)
					{
                        IQRegisterHandler.ParseNickNameToForm(df, af.ReservedNickInfo);					
					}

				}

                //--	Send response to client
                RegisterInfoResponse rtResponse = new RegisterInfoResponse(rt);
				// The form travels as an extension of the response that was built from the
				// original request.
				rtResponse.Extensions.Add(df);

				SendAndForget(rtResponse);
			}
			else
			{
				// The exception goes to the server's handler with the ErrorReply action rather
				// than being thrown, so no form is sent.
				SessionManager.Server.HandleException(
                    new NotAllowedPacketException("Registration is disabled for this room",
                    rt, PacketExceptionActionTypeEnum.ErrorReply));
			}
		}
		#endregion
	}
}
