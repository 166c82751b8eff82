namespace Raldatro.DrareTro.Resources
{
	/// <summary>
	/// Display strings of the administration library.
	/// </summary>
	public static class ResourceManager
	{
		/// <summary>
		/// All constants, so each using assembly holds its own copy of the text; a change here
		/// shows only after those assemblies are rebuilt.
		/// </summary>
		public static class S2S
		{
			public const string AuthenticationPlainFriendlyName = "Plain";
			public const string AuthenticationDigestMD5FriendlyName = "Digest MD5";
			public const string AuthenticationNoneFriendlyName = "None";
			public const string ConnectionTypeManagedRosterFriendlyName = "Managed Roster";
			public const string ConnectionTypeRouterFriendlyName = "Router";
			public const string ConnectionTypeStandardFriendlyName = "Standard";
			public const string ConnectionDirectionIncomingFriendlyName = "Incoming";
			public const string ConnectionDirectionOutgoingFriendlyName = "Outgoing";
			public const string ConnectionStateActiveFriendlyName = "Active";
			public const string ConnectionStateEndingFriendlyName = "Ending";
			public const string ConnectionStateOpeningFriendlyName = "Opening";
			public const string ConnectionStateDisabledFriendlyName = "Disabled";
			public const string ConnectionStateIdleFriendlyName = "Idle";
			public const string ConnectionStateInUseFriendlyName = "In Use";
			public const string AddressTypeDNSFriendlyName = "DNS";
			public const string AddressTypeDirectFriendlyName = "Direct";
			public const string AddressTypeXmppDnsFriendlyName = "XMPP DNS (SRV)";
		}
	}
}
