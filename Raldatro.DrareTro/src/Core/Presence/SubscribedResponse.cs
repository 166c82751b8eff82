using System;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Presence
{
	/// <summary>
	/// Implementation of the "subscribed" Presence packet
	/// </summary>
	public sealed class SubscribedResponse : TypedPresenceBase
	{
		/// <summary>
		/// Creates a new SubscribedResponse Object
		/// </summary>
		public SubscribedResponse() : base("subscribed")
		{
			// Subscribed presence packets are sent without culture information.
			this.HideCultureInfo = true;
		}

		/// <summary>
		/// Creates a new SubscribedResponse Object
		/// </summary>
		/// <param name="ToUser">The user to whom the response will be sent</param>
		public SubscribedResponse(JabberID ToUser) : this()
		{
			this.To = ToUser;
		}

		/// <summary>
		/// Creates a new SubscribedResponse Object
		/// </summary>
		/// <param name="ToUser">The user to whom the response will be sent</param>
		/// <param name="FromUser">The user from whom the response will be sent</param>
		public SubscribedResponse(JabberID ToUser, JabberID FromUser) : this(ToUser)
		{
			// Chains through the other constructors, so HideCultureInfo and To are set as well.
			this.From = FromUser;
		}

		/// <summary>
		/// Creates a new instance of SubscribedResponse
		/// </summary>
		/// <returns>The newly created instance</returns>
		public override DrareTro.Base.Packet CreateInstance()
		{
			return new SubscribedResponse();
		}
	}
}
