/*
 * Handles room registration requests. A submitted muc#register form is checked and copied onto the
 * sender's reserved nickname record. The registration is then either approved at once or left
 * pending while the form goes to the room's admins and owners. The sender's affiliate is found by
 * bare JID or created, and its reservation is reused or made new, so a repeat registration updates
 * the same records. The two static helpers move registration fields between ReservedNickName and
 * data forms.
 */
using System;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Register;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Message;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	/// <summary>
	/// This class implements the Request Packet handler as described in XEP-0045 registration section
	/// </summary>
	public class IQRegisterHandler : IQMUCBaseHandler
	{
		/// <summary>
		/// Initializes a new instance of the IQRegisterHandler class.
		/// </summary>
		/// <param name="g">Gateway this handler is part of.</param>
		public IQRegisterHandler(MultiUserChatGateway g)
			:base(g, MUCAffiliationEnum.None, MUCRoleEnum.Banned)
		{
		}

		#region Property Associated PacketHandlers

		[HandlesPacketOfType(typeof(RegisterRequest))]
		public void RegisterRequestHandler(PacketTransaction pt)
		{
			HandleMUCSetIQPacket(pt);
		}

		#endregion

		/// <summary>
		/// Each failed check reports through the server's exception handling and returns without a
		/// result. The banned check comes before any affiliate or nickname record is created for
		/// the sender.
		/// </summary>
		protected override void ProcessAsRequiredAffiliation(PacketTransaction pt, Room rm)
		{
			RegisterRequest rr = WConvert.ToRegisterRequest(pt.Packet);
			if (rm.AllowRegistration)
			{
				if (!(rr).Extensions.Contains(typeof(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit)))
				{
					this.SessionManager.Server.HandleException(new BadRequestPacketException("Multi User Chat registrations must contain a submit form", rr, PacketExceptionActionTypeEnum.Cancel));
					return;
				}
				Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit form = (Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit)(rr).Extensions[typeof(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataSubmit)];
				if (!form.Fields.Contains("FORM_TYPE"))
				{
					this.SessionManager.Server.HandleException(new BadRequestPacketException("Multi User Chat registrations must contain a known submit form type", rr, PacketExceptionActionTypeEnum.Cancel));
					return;
				}
				// FORM_TYPE must equal the MUC registration namespace exactly; any other form type
				// is refused as a bad request.
				if (!form.Fields["FORM_TYPE"].Value.Equals("http://jabber.org/protocol/muc#register"))
				{
					this.SessionManager.Server.HandleException(new BadRequestPacketException("Multi User Chat registrations must be of the correct form type", rr, PacketExceptionActionTypeEnum.Cancel));
					return;
				}

				MUCAffiliationEnum actorAffiliation = rm.GetAffiliation(rr.From, SessionManager);
				bool HasAdminAffiliation = MUCEnumHelper.HasRequiredAffiliation(actorAffiliation, MUCAffiliationEnum.Admin);
				if (actorAffiliation.Equals(MUCAffiliationEnum.Banned))
				{
					this.SessionManager.Server.HandleException(new ForbiddenPacketException("You are banned from this room", rr, PacketExceptionActionTypeEnum.None));
					return;
				}

				Affiliate aff = null;
				// Keying by bare JID means registering from another resource updates the same
				// affiliate.
				if (rm.Affiliates.Contains(rr.From.BareJID))
					aff = rm.Affiliates[rr.From.BareJID];
				else
					aff = rm.AddAffiliate(rr.From.BareJID);

				ReservedNickName rn = null;
				if (aff.HasReservedNickName)
					rn = aff.ReservedNickInfo;
				else
				{
					rn = new ReservedNickName();
					rn.AffiliateID = aff.AffiliateID;
				}

				ParseFormToNickName(form, rn, false);
				// Looks for an approved reservation of the same nickname in this room; a match
				// held by another affiliate rejects the request with a conflict.
				Affiliate TakenNick = rm.Affiliates.GetByOccupantJIDWithApprovedNickName(new JabberID(rm.JID.ToString(), rn.NickName));
				// A reservation already approved for the same affiliate is not a conflict, so
				// re-registering one's own nickname with changed details goes through.
				if (TakenNick != null && TakenNick.AffiliateID != aff.AffiliateID)
				{
					this.SessionManager.Server.HandleException(new ConflictPacketException("The nick name is already reserved by another user.", rr, PacketExceptionActionTypeEnum.Modify));
					return;
				}

				// Example: in a room that requires approval, a member's request is left pending
				// while an admin's is approved immediately; in a room without that setting every
				// request is approved.
				if ((rm.RegistrationRequiresAdminApproval) && !HasAdminAffiliation)
				{ //Do not automatically register, request admin approval
					rn.Pending = true;
					rn.Allowed = false;
					DataForm adminForm = RoomRegistrationFields.BuildRegistrationApprovalForm(form);//As submitted by the user
					AffiliateDictionary admins = rm.Affiliates.GetAffiliates(MUCAffiliationEnum.Admin);
					AffiliateDictionary owners = rm.Affiliates.GetAffiliates(MUCAffiliationEnum.Owner);
					// Each admin and then each owner gets a separate message from the room JID
					// carrying the same approval form built from the user's submission.
					foreach (Affiliate a in admins.Values)
					{
						MessagePacket Request = new MessagePacket(a.BareJID, rm.JID, adminForm.Title, adminForm.Instructions);
						Request.Extensions.Add(adminForm);
						SendAndForget(Request);
					}
					foreach (Affiliate a in owners.Values)
					{
						MessagePacket Request = new MessagePacket(a.BareJID, rm.JID, adminForm.Title, adminForm.Instructions);
						Request.Extensions.Add(adminForm);
						SendAndForget(Request);
					}
				}
				else
				{ //Automatically register
					rn.Pending = false;
					rn.Allowed = true;
					if (actorAffiliation.Equals(MUCAffiliationEnum.None))
					{ //Add Affiliate
						// Owner is passed as the actor's affiliation, with the room JID as actor,
						// so ChangeAffiliation's permission checks let the promotion from None to
						// Member through; that call also saves the affiliate and updates the
						// user's occupant presence.
						AffiliationChangeWorkflow.ChangeAffiliation(rr, rm, aff, MUCAffiliationEnum.Member, MUCAffiliationEnum.Owner, rm.JID, "Registration", this);
					}
					else
					{ //Modify Affiliate
						// An existing affiliation other than None is kept as it is; the affiliate
						// is only saved again.
						aff.Affiliation = actorAffiliation;
						aff.Save();
					}
				}
				// The reservation is saved, then attached to the affiliate, which is saved again;
				// this runs on both the pending and the approved path.
				rn.Save();
				aff.ReservedNickInfo = rn;
				aff.Save();
				// The sender gets an IQ result even when the registration is only pending.
				SendAndForget(new IQResultResponse(rr));
			}
			else
				this.SessionManager.Server.HandleException(new NotAllowedPacketException("Registration is disabled for this room", rr, PacketExceptionActionTypeEnum.Modify));
		}

		/// <summary>
		/// Sets only the fields the form defines; reservation values with no matching field are
		/// skipped.
		/// </summary>
		public static void ParseNickNameToForm(DataForm frm, ReservedNickName roomNickName)
		{
			if (frm.Fields.Contains("muc#register_allow"))
				frm.Fields["muc#register_allow"].Value = roomNickName.Allowed;
			if (frm.Fields.Contains("muc#register_email"))
				frm.Fields["muc#register_email"].Value = roomNickName.EmailAddress;
			if (frm.Fields.Contains("muc#register_faqentry"))
				frm.Fields["muc#register_faqentry"].Value = roomNickName.FAQEntry;
			if (frm.Fields.Contains("muc#register_first"))
				frm.Fields["muc#register_first"].Value = roomNickName.FirstName;
			if (frm.Fields.Contains("muc#register_last"))
				frm.Fields["muc#register_last"].Value = roomNickName.LastName;;
			if (frm.Fields.Contains("muc#register_roomnick"))
				frm.Fields["muc#register_roomnick"].Value = roomNickName.NickName;
			if (frm.Fields.Contains("muc#register_url"))
				frm.Fields["muc#register_url"].Value = roomNickName.UserURL;
		}

		/// <summary>
		/// Parses the submission into a fresh template, the approval one when adminForm is true,
		/// then copies each template field present; fields the template lacks leave existing values
		/// unchanged. The allow field is cast to BooleanField, so the template must define it with
		/// that type.
		/// </summary>
		public static void ParseFormToNickName(DataSubmit frm, ReservedNickName roomNickName, bool adminForm)
		{
			DataForm retForm = null;
			if (adminForm)
				retForm = RoomRegistrationFields.BuildRegistrationApprovalForm();
			else
				retForm = RoomRegistrationFields.BuildRegistrationForm();
			retForm.ParseSubmitForm(frm);
			if (retForm.Fields.Contains("muc#register_allow"))
				roomNickName.Allowed = ((BooleanField)retForm.Fields["muc#register_allow"]).BoolValue;
			if (retForm.Fields.Contains("muc#register_email"))
				roomNickName.EmailAddress = Convert.ToString(retForm.Fields["muc#register_email"].Value);
			if (retForm.Fields.Contains("muc#register_faqentry"))
				roomNickName.FAQEntry = Convert.ToString(retForm.Fields["muc#register_faqentry"].Value);
			if (retForm.Fields.Contains("muc#register_first"))
				roomNickName.FirstName = Convert.ToString(retForm.Fields["muc#register_first"].Value);
			if (retForm.Fields.Contains("muc#register_last"))
				roomNickName.LastName =  Convert.ToString(retForm.Fields["muc#register_last"].Value);
			if (retForm.Fields.Contains("muc#register_roomnick"))
				roomNickName.NickName = Convert.ToString(retForm.Fields["muc#register_roomnick"].Value);
			if (retForm.Fields.Contains("muc#register_url"))
				roomNickName.UserURL = Convert.ToString(retForm.Fields["muc#register_url"].Value);
		}
	}
}
