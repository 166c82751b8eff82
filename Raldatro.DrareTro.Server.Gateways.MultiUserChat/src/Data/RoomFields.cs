namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data{ 
	/// <summary>
	/// All MUC Room fields, used in the database. 
	/// </summary>
	public class RoomFields {
		#region MaxLen Constants
		/// <summary>Language max length.</summary>
		public const int Language_MaxLen = 10;
		/// <summary>Subject max length.</summary>
		public const int Subject_MaxLen = 100;
		/// <summary>Name max length.</summary>
		public const int Name_MaxLen = 100;
		/// <summary>Description max length.</summary>
		public const int Description_MaxLen = 1000;
		/// <summary>Password max length.</summary>
		public const int Password_MaxLen = 20;
		/// <summary>BroadcastRoles max length.</summary>
		public const int BroadcastRoles_MaxLen = 30;
		#endregion

		#region Room Field Constants
		/// <summary>RoomID key in DB</summary>
		public const string RoomID = "RoomID";
		/// <summary>RoomJID key in DB</summary>
		public const string JID = "RoomJID";
		/// <summary>ServiceJID key in DB</summary>
		public const string ServiceJID = "ServiceJID";
		/// <summary>Language key in DB</summary>
		public const string Language = "RoomLanguage";
		/// <summary>Subject key in DB</summary>
		public const string Subject = "RoomSubject";
		/// <summary>SubjectChangedBy key in DB</summary>
		public const string SubjectChangedBy = "SubjectChangedByOccupantJID";
		/// <summary>Name key in DB</summary>
		public const string Name = "RoomName";
		/// <summary>Description key in DB</summary>
		public const string Description = "RoomDescription";
		/// <summary>Locked key in DB</summary>
		public const string Locked = "Locked";
		/// <summary>Moderated key in DB</summary>
		public const string Moderated = "Moderated";
		/// <summary>Anonymous key in DB</summary>
		public const string Anonymous = "Anonymous";
		/// <summary>SemiAnonymous key in DB</summary>
		public const string SemiAnonymous = "SemiAnonymous";
		/// <summary>Public key in DB</summary>
		public const string Public = "Public";
		/// <summary>Persistent key in DB</summary>
		public const string Persistent = "Persistent";
		/// <summary>MembersOnly key in DB</summary>
		public const string MembersOnly = "MembersOnly";
		/// <summary>PasswordProtected key in DB</summary>
		public const string PasswordProtected = "PasswordProtected";
		/// <summary>Password key in DB</summary>
		public const string Password = "RoomPassword";
		/// <summary>MaxMessageHistorySize key in DB</summary>
		public const string MaxMessageHistorySize = "MaxMessageHistorySize";
		/// <summary>AllowInvites key in DB</summary>
		public const string AllowInvites = "AllowInvites";
		/// <summary>AllowChangeSubject key in DB</summary>
		public const string AllowChangeSubject = "AllowChangeSubject";
		/// <summary>MaxUsers key in DB</summary>
		public const string MaxUsers = "MaxUsers";
		/// <summary>BroadcastRoles key in DB</summary>
		public const string BroadcastRoles = "BroadcastRoles";
		/// <summary>Continued key in DB</summary>
		public const string Continued = "Continued";
		/// <summary>AllowRegistration key in DB</summary>
		public const string AllowRegistration = "AllowRegistration";
		/// <summary>RequireRegistrationApproval key in DB</summary>
		public const string RequireRegistrationApproval = "RequireRegistrationApproval";
		#endregion
	
		/// <summary>
		/// Holds only constants, so the private constructor keeps anyone from creating an instance.
		/// Each key string has to match the column name the data layer reads, so renaming a
		/// constant's value breaks that mapping. The max lengths follow the same rule: if a value
		/// is longer than its column width, the write may be truncated or rejected.
		/// </summary>
		private RoomFields() {}
	}
}
