/*
 * Holds only constants for reserved-nickname records: field-name strings and maximum lengths. The
 * private constructor keeps the class from being instantiated.
 */
namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data
{
	public class ReservedNickNameFields
	{
		#region Public Constants
		/// <summary>
		/// These are plain character counts, and nothing in this class enforces them, so callers
		/// must check values against them themselves.
		/// </summary>
		public const int NickName_MaxLen = 100;
		public const int FirstName_MaxLen = 50;
		public const int LastName_MaxLen = 50;
		public const int UserURL_MaxLen = 255;
		public const int EmailAddress_MaxLen = 255;
		public const int FAQEntry_MaxLen = 500;

		public const string ReservedNickNameID = "ReservedNickNameID";
		public const string AffiliateID = "AffiliateID";
		public const string NickName = "NickName";
		public const string FirstName = "FirstName";
		public const string LastName = "LastName";
		public const string UserURL = "UserURL";
		public const string EmailAddress = "EmailAddress";
		public const string FAQEntry = "FAQEntry";
		public const string Allowed = "Allowed";
		public const string Pending = "Pending";
		#endregion
		//Restrict Instance Creation of this class
		private ReservedNickNameFields(){}
	}
}
