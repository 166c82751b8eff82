namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Provides mividor specific namespace string constants.
	/// </summary>
	public class MividorNamespaces
	{
		/// <summary>
		/// These values are compared as exact namespace strings, so changing one stops matching
		/// peers that still use the old value.
		/// </summary>
		public const string BytestreamsTLS = "http://mividor.com/protocol/bytestreams-tls";

		/// <summary>
		/// XEP 0174: IM Direct Connect
		/// </summary>
		public const string DirectConnect = "http://raldatro.net/protocol/directconnect";

		/// <summary>
		/// supported in sb.net
		/// </summary>
		public const string Limits = "draretro:limits";

		/// <summary>
		/// Mividor MS-RTC Namespace
		/// </summary>
		public const string MicrosoftRTC = "http://raldatro.net/protocol/ms-rtc";

		/// <summary>
		/// Mividor-specific Rich Text message body
		/// </summary>
		/// <seealso cref="RTFMessageBody"/>
		public const string RichTextMessageBody = "http://raldatro.net/protocol/richtextmessage";

		/// <summary>
		/// Mividor-specific point-to-point topic translation requests
		/// </summary>
		public const string TranslateItems = "http://raldatro/protocol/translateitems";

		/// <summary>
		/// The two emoticon namespaces are separate identifiers rather than aliases, so each must
		/// be checked on its own.
		/// </summary>
		public const string UltimateEmoticons = "http://raldatro.net/protocol/ultimateemoticons";
		public const string UltimateEmoticons2 = "http://raldatro.net/protocol/ultimateemoticons2";

		/// <summary>
		/// Cannot be instantiated
		/// </summary>
		protected MividorNamespaces()
		{}
	}
}
