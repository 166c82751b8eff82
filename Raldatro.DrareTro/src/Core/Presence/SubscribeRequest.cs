namespace Raldatro.DrareTro.Core.Presence
{
	/// <summary>
	/// Defines a Subscribe request packet.
	/// </summary>
	public sealed class SubscribeRequest : TypedPresenceBase
	{
	  /// <summary>
	  /// Initializes a new instance of the <c>SubscribeRequest</c> class.
	  /// </summary>
		public SubscribeRequest() : base("subscribe")
		{
			// Every overload chains into this constructor, so all subscribe requests are built
			// with HideCultureInfo set.
			HideCultureInfo = true;
		}

		/// <summary>
		/// Initializes a new instance of the <c>SubscribeRequest</c> class.
		/// </summary>
		/// <param name="ToUser">User to subscribe to</param>
		/// <param name="FromUser">User subscribing</param>
		public SubscribeRequest(Base.JabberID ToUser, Base.JabberID FromUser) : this(ToUser, "")
		{
			// From is set after the chained constructor has already set To and an empty status.
			From = FromUser;
		}

		/// <summary>
		/// Initializes a new instance of the <c>SubscribeRequest</c> class.
		/// </summary>
		/// <param name="ToUser">User to subscribe to</param>
		/// <param name="Status">Subscription Status message</param>
		public SubscribeRequest(Base.JabberID ToUser, string Status) : this()
		{
			this.To = ToUser;
			this.Status = Status;
		}

    #region Packet/PacketBase Overloads
    public override Base.Packet CreateInstance()
    {
      // A bare instance is returned, presumably to be filled in later from XML.
      return new SubscribeRequest();
    }

    #endregion
	}
}
