namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	using Raldatro.DrareTro;

	/// <summary>
	/// Describes teh types of Addresses available
	/// </summary>
	public static class AddressType 
	{
		/// <summary>
		/// Blind CC the Address.  Specified in XEP-0033
		/// </summary>
		public static readonly string bcc = "bcc";

		/// <summary>
		/// CC the Address.  Specified in XEP-0033
		/// </summary>
		public static readonly string cc = "cc";

		/// <summary>
		/// The user of the JID represented by this address SHOULD NOT reply to the packet in which this address is included (especially with &lt;message/&gt; stanzas, for which no reply is expected). Specified in XEP-0131
		/// </summary>
		public static readonly string noreply = "noreply";

		/// <summary>
		/// A user of the JID represented by this address SHOULD use the 'from' address of the packet in which this address is included as the JID to join as a &lt;history/&gt;-less &lt;presence/&gt; stanza qualified by the 'replyroom' extension. Specified in XEP-0134
		/// </summary>
		public static readonly string replyroom = "replyroom";

		/// <summary>
		/// the user of the JID represented by this address SHOULD use the 'from' address of the packet in which this address is included as the intended recipient of an explicitly-requested reply
		/// </summary>
		public static readonly string replyto = "replyto";

		/// <summary>
		/// Set the recipient of the stanza normally. Specified in XEP-0033
		/// </summary>
		public static readonly string to = "to";
	}
}
