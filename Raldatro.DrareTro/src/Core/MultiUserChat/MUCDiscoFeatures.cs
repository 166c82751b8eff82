/*
 * Defines string constants that name multi-user-chat room and service features for feature
 * discovery.
 */
using System;

namespace Raldatro.DrareTro.Core.MultiUserChat
{
	/// <summary>
	/// Summary description for MUCDiscoFeatures.
	/// </summary>
	public class MUCDiscoFeatures
	{
		/// <summary>
		/// The private constructor prevents instances; the members are constants reached through
		/// the class name.
		/// </summary>
		private MUCDiscoFeatures(){}

		/// <summary>Feature Discovery: Anonymous Room</summary>
		public const string AnonymousRoom="muc_anonymous";

		/// <summary>Feature Discovery: Legacy GC supported</summary>
		public const string GroupChat="gc-1.0";

		/// <summary>
		/// The undocumented constants use the same muc_ prefix as the documented room features;
		/// GroupChat is the only value without it.
		/// </summary>
		public const string HiddenRoom="muc_hidden";

		public const string MembersOnlyRoom="muc_membersonly";

		public const string ModeratedRoom="muc_moderated";

		public const string NonAnonymousRoom="muc_nonanonymous";

		public const string OpenRoom="muc_open";

		public const string PasswordProetectedRoom="muc_passwordprotected";

		public const string PersistentRoom="muc_persistent";

		public const string PublicRoom="muc_public";

		/// <summary>Feature Discovery: Rooms supported</summary>
		public const string RoomsList="muc_rooms";

		public const string SemiAnonymousRoom="muc_semianonymous";

		public const string TemporaryRoom="muc_temporary";

		public const string UnmoderatedRoom="muc_unmoderated";

		public const string UnsecuredRoom="muc_unsecured";
	}
}
