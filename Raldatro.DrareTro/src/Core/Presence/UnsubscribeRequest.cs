/*
 * Builds presence packets of type unsubscribe, with culture info hidden, optionally addressed to
 * and from given IDs.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Presence
{
	public sealed class UnsubscribeRequest : TypedPresenceBase
	{
		public UnsubscribeRequest() : base("unsubscribe")
		{
			HideCultureInfo = true;
		}
	

		public UnsubscribeRequest(JabberID ToUser) : this()
		{
			To = ToUser;
		}

		public UnsubscribeRequest(JabberID ToUser, JabberID FromUser) : this(ToUser)
		{
			From = FromUser;
		}

		/// <summary>
		/// Gives a blank instance, with no To or From copied.
		/// </summary>
		public override Packet CreateInstance()
		{
			return new UnsubscribeRequest();
			
		}

	}
}
