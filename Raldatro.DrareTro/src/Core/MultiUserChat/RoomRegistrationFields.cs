/*
 * Holds the variable names used by the room registration form in multi-user chat and builds
 * DataForm instances from them. BuildRegistrationForm produces the blank form a user fills in,
 * with a hidden FORM_TYPE field carrying FormType. The approval builders start from that form,
 * retitle it and add an Allow check box that defaults to false. One approval overload also fills
 * the fields from the form a user submitted. The private constructor means the class is used only
 * through its static members.
 */
using System;

using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Core.MultiUserChat
{
	public class RoomRegistrationFields
	{
		#region Constants
		/// <summary>
		/// Allow is added only by the approval builders; the other names appear on the user form.
		/// </summary>
		public const string Allow = "muc#register_allow";
		public const string Email = "muc#register_email";
		public const string FAQEntry = "muc#register_faqentry";
		public const string First = "muc#register_first";
		/// <summary>
		/// Form type constant to be placed in the hidden variable FORM_TYPE
		/// </summary>
		public const string FormType = "http://jabber.org/protocol/muc#register";
		public const string Last = "muc#register_last";
		public const string RoomNick = "muc#register_roomnick";
		public const string URL = "muc#register_url";

		private RoomRegistrationFields()
		{
		}
		#endregion

		#region Public Methods
		public
			static
			DataForm
			BuildRegistrationApprovalForm
			(
			)
		{
			// Starts from the user form so the approval form shows the same fields, with Allow
			// added last.
			DataForm form = BuildRegistrationForm();
			form.Title = "Registration Validation Form";
			form.Instructions = "Check the Allow Registration check box below and click Ok to enable this user's registration.";
			form.Fields.Add(new BooleanField("Allow Registration?", Allow, false, String.Empty, "Whether or not to allow this registration"));
			
			return form;
		}

		public
			static
			DataForm
			BuildRegistrationApprovalForm
			(
			DataSubmit userSubmittedForm
			)
		{
			DataForm form = BuildRegistrationForm();
			form.Title = "Registration Validation Form";
			form.Instructions = "Check the Allow Registration check box below and click Ok to enable this user's registration.";
			form.Fields.Add(new BooleanField("Allow Registration?", Allow, false, String.Empty, "Whether or not to allow this registration"));
			// Runs only after every field, Allow included, has been added to the form.
			form.ParseSubmitForm(userSubmittedForm);
			
			return form;
		}

		public
			static
			DataForm
			BuildRegistrationForm
			(
			)
		{
			DataForm form = new DataForm("Room Registration","Fill out the form to register with this room.  This may require approval by an administrator of the room and could take some time.");

			// FORM_TYPE carries FormType so the form can be identified, and it has an empty label.
			form.Fields.Add(new HiddenField(String.Empty,"FORM_TYPE",false,FormType));
			// RoomNick is the only field here that passes true as its third argument.
			form.Fields.Add(new TextSingleField("Room Nick",RoomNick,true,String.Empty,"The nick name you would like to register with the conference room"));
			form.Fields.Add(new TextSingleField("First Name",First,false,String.Empty,"Your first name"));
			form.Fields.Add(new TextSingleField("Last Name",Last,false,String.Empty,"Your last name"));
			form.Fields.Add(new TextSingleField("URL",URL,false,String.Empty,"Your home page URL"));
			form.Fields.Add(new TextSingleField("Email",Email,false,String.Empty,"Your email address"));
			// The FAQ entry uses a multi-line field, unlike the single-line text fields above it.
			form.Fields.Add(new TextMultiField("FAQ Entry",FAQEntry,false,String.Empty,"A description of you that may appear in room documentation, the member's list, or disco information"));

			return form;
		}
		#endregion
	}
}
