namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Namespace constants under the names the packet classes use.
	/// </summary>
	public static class JabberConstants
	{
		/// <summary>
		/// Each entry is a const copy of a RegisteredJabberNamespaces value and is compiled into
		/// callers. Changing the source value requires those callers to be rebuilt.
		/// </summary>
		public const string NAMESPACE_CONFERENCE = RegisteredJabberNamespaces.Conference;
		public const string NAMESPACE_FEATURENEG = RegisteredJabberNamespaces.FeatureNegotation;
		public const string NAMESPACE_JABBER_BOOKMARKS = RegisteredJabberNamespaces.BookMarks;
		public const string NAMESPACE_MUC_USER = RegisteredJabberNamespaces.MultiUserChatUser;
		public const string NAMESPACE_PRIVATE = RegisteredJabberNamespaces.PrivateStorage;
		public const string NAMESPACE_PUBSUB = RegisteredJabberNamespaces.PublishSubscribe;
		public const string NAMESPACE_RESOURCEBIND = RegisteredJabberNamespaces.ResourceBinding;
		public const string NAMESPACE_STREAMINITIATION = RegisteredJabberNamespaces.StreamInitiation;
	}
}
