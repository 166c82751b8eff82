using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Presence
{
	/// <summary>
	/// Represents the unsubscribed presence element.
	/// </summary>
	public sealed class UnsubscribedResponse : TypedPresenceBase
	{
		/// <summary>
		/// Construct a new blank presence element.
		/// </summary>
		public UnsubscribedResponse() : base("unsubscribed")
		{
			// This presence is written without the culture attribute.
			HideCultureInfo = true;
		} // UnsubscribedResponse()

		/// <summary>
		/// Construct a new presence element with the specified recipient.
		/// </summary>
		/// <param name="ToUser">The recipient of the message.</param>
		public UnsubscribedResponse(JabberID ToUser) : this()
		{
			this.To = ToUser;
		} // UnsubscribedResponse()

		/// <summary>
		/// Construct a new presence element with the specified recipient and sender.
		/// </summary>
		/// <param name="ToUser">The recipient of the message.</param>
		/// <param name="FromUser">The sender of the message.</param>
		public UnsubscribedResponse(JabberID ToUser, JabberID FromUser) : this(ToUser)
		{
			this.From = FromUser;
		} // UnsubscribedResponse()

		/// <summary>
		/// Returns a blank instance of the same type so the packet can be filled from received XML.
		/// </summary>
		public override Packet CreateInstance()
		{
			return new UnsubscribedResponse();
		} // CreateInstance()

	} // UnsubscribedResponse
} // namespace Raldatro.DrareTro.Core.Presence
