using System;

namespace Raldatro.DrareTro.Core.MultiUserChat
{
	/// <summary>
	/// Contains a class reflecting the various configuration fields normally associated with the XEP-0045
	/// Room Configuration options.  Also contains DrareTro vendor specific configuration options that are
	/// advertised by the DrareTroServer infrastructure.
	/// </summary>
	public class RoomConfigurationFields
	{
		/// <summary>
		/// Defines the variable name for specifying and getting "change subject" permissions.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether to allow occupants to change the room subject
		/// </para>
		/// <para>
		/// Default value: Service-defined
		/// </para>
		/// </remarks>
		public const string AllowChangeSubject = "muc#roomconfig_changesubject";

		/// <summary>
		/// Defines the variable name for specifying and getting whether occupants can send invites.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether to allow occupants to invite others.
		/// </para>
		/// <para>
		/// Default value: false.
		/// </para>
		/// </remarks>
		public const string AllowInvites = "muc#roomconfig_allowinvites";

		/// <summary>
		/// Defines the variable name for specifying and getting the discover mode
		/// of occupants.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: list-single.
		/// </para>
		/// <para>
		/// Definition: Whether to allow anyone to discover real JIDs of room occupants.
		/// </para>
		/// <para>
		/// Default value: semianonymous.
		/// </para>
		/// </remarks>
		public const string DiscoverRealJIDs = "muc#roomconfig_whois";

		/// <summary>
		/// Defines the variable name for specifying and getting whether logging is enabled for the room.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether to log room conversations.
		/// </para>
		/// <para>
		/// Default value: Service-defined.
		/// </para>
		/// </remarks>
		public const string EnableLogging = "muc#roomconfig_enablelogging";

		/// <summary>
		/// Defines the variable name for specifying and getting the language spoken in this room.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: text-single.
		/// </para>
		/// <para>
		/// Definition: Natural language for room discussions.
		/// </para>
		/// <para>
		/// Default value: Service-defined.
		/// </para>
		/// </remarks>
		public const string Lang = "muc#roomconfig_lang";

		/// <summary>
		/// Defines the variable name for specifying and getting the number of maximum messages to
		/// support in message history.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: text-single.
		/// </para>
		/// <para>
		/// Definition: Maximum number of messages in a message history sent to the user accessing the
		/// room (specific to DrareTroServer extension of the XEP-0045 standard).
		/// </para>
		/// <para>
		/// Default value: Based on server configuration.
		/// </para>
		/// </remarks>
		public const string MaxMessageHistory = "muc-sb#roomconfig_maxmessagehistory";

		/// <summary>
		/// Defines the variable name for specifying and getting the maximum number of occupants.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: text-single.
		/// </para>
		/// <para>
		/// Definition: Maximum number of room occupants.
		/// </para>
		/// <para>
		/// Default value: No limit.
		/// </para>
		/// </remarks>
		public const string MaxUsers = "muc#roomconfig_maxusers";

		/// <summary>
		/// Defines the variable name for specifying and getting if the room is restricted to members only.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether the room is members-only.
		/// </para>
		/// <para>
		/// Default value: false.
		/// </para>
		/// </remarks>
		public const string MembersOnly = "muc#roomconfig_membersonly";

		/// <summary>
		/// Defines the variable name for specifying whether occupants can speak in the room.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether only occupants with "voice" can send messages to all occupants.
		/// </para>
		/// <para>
		/// Default value: false.
		/// </para>
		/// </remarks>
		public const string Moderated = "muc#roomconfig_moderatedroom";

		/// <summary>
		/// Defines the variable name for specifying and getting if the room requires passwords to enter.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether the password is required to enter the room.
		/// </para>
		/// <para>
		/// Default value: Service-defined
		/// </para>
		/// </remarks>
		public const string PasswordProtected = "muc#roomconfig_passwordprotectedroom";

		/// <summary>
		/// Defines the variable name for specifying and getting if the room persists between logout sessions.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether the room doesn't get destroyed when all occupants leave (no support for this yet).
		/// </para>
		/// <para>
		/// Default value: false.
		/// </para>
		/// </remarks>
		public const string Persistent = "muc#roomconfig_persistentroom";

		/// <summary>
		/// Defines the variable name for specifying and getting if the room broadcasts presence information.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: list-multi.
		/// </para>
		/// <para>
		/// Definition: Roles and affiliations that may get presence broadcasts.
		/// </para>
		/// <para>
		/// Default value: "moderator", "participant", and "visitor".
		/// </para>
		/// </remarks>
		public const string PresenceBroadcast = "muc#roomconfig_presencebroadcast";

		/// <summary>
		/// Defines the variable name for specifying and getting if the room is publically listed in disco results.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether the room is searchable.
		/// </para>
		/// <para>
		/// Default value: false.
		/// </para>
		/// </remarks>
		public const string PublicRoom = "muc#roomconfig_publicroom";

		/// <summary>
		/// Defines the variable name for specifying and getting if the room accepts registrants.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether the room allows user registrations (requires membersOnly to be false).
		/// </para>
		/// <para>
		/// Default value: true.
		/// </para>
		/// </remarks>
		public const string RegistrationAllowed = "muc-sb#roomconfig_registration";

		/// <summary>
		/// Defines the variable name for specifying and getting if the room requires registration to allow users to register.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: boolean.
		/// </para>
		/// <para>
		/// Definition: Whether the room requires registration approval ( requires registration to be allowed and member's only to be false)
		/// </para>
		/// <para>
		/// Default value: false.
		/// </para>
		/// </remarks>
		public const string RegistrationRequiresApproval = "muc-sb#roomconfig_registrationapproval";

		/// <summary>
		/// Defines the variable name for specifying and getting the room administrators.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: jid-multi.
		/// </para>
		/// <para>
		/// Definition: The room admins. This is defined based on the JIDs present in an Affiliation of
		/// 'admin' reported in an unprivileged administrative request (affiliation:none value).  This data form
		/// field can be submitted as part of the room creation or reconfiguration processing for setting admins.
		/// </para>
		/// <para>
		/// Default value: <configured in the service>.
		/// </para>
		/// </remarks>
		public const string RoomAdmins = "muc#roomconfig_roomadmins";

		/// <summary>
		/// Defines the variable name for specifying and getting the room description.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: text-single.
		/// </para>
		/// <para>
		/// Definition: The room description.
		/// </para>
		/// <para>
		/// Default value: <empty>.
		/// </para>
		/// </remarks>
		public const string RoomDescription = "muc#roomconfig_roomdesc";

		/// <summary>
		/// Defines the variable name for specifying and getting the room name.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: text-single.
		/// </para>
		/// <para>
		/// Definition: A friendly name for the room.
		/// </para>
		/// <para>
		/// Default value: <empty>.
		/// </para>
		/// </remarks>
		public const string RoomName = "muc#roomconfig_roomname";

		/// <summary>
		/// Defines the variable name for specifying and getting the room owners.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: jid-multi.
		/// </para>
		/// <para>
		/// Definition: The room owners. This is defined based on the JIDs present in an Affiliation of
		/// 'owner' reported in an unprivileged administrative request (affiliation:none value).  This data form
		/// field can be submitted as part of the room creation or reconfiguration processing for setting owners.
		/// </para>
		/// <para>
		/// Default value: <creator of the room>.
		/// </para>
		/// </remarks>
		public const string RoomOwners = "muc#roomconfig_roomowners";

		/// <summary>
		/// Defines the variable name for specifying and getting the room password if passwordProtectedRoom is true.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This field is part of Data Field Type: text-private.
		/// </para>
		/// <para>
		/// Definition: The password needed to enter this room, if passwordProtectedRoom is true.
		/// </para>
		/// <para>
		/// Default value: None.
		/// </para>
		/// </remarks>
		public const string RoomSecret = "muc#roomconfig_roomsecret";

		/// <summary>
		/// Ensures that this class can't be instantiated.  This class is used as a constant
		/// definition module only.
		/// </summary>
		private RoomConfigurationFields()
		{
		}
	}
}
