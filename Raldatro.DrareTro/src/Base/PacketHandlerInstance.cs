using System;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Represents a single packet handler instance.
	/// </summary>
	public sealed class PacketHandlerInstance
	{
		/// <summary>
		/// All fields are set once in the constructor through private setters, so an instance never
		/// changes after it is built.
		/// </summary>
		private PacketFactory.PacketReceivedDelegate	_delegate;
		private JabberID								_fromJID;
		private bool									_matchSubclass;
		private bool									_oneTime;
		private Type									_packetType;
		private object									_state;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fromJID">The JabberID of the node the handler
		/// is being added for.</param>
		/// <param name="delegate">The delegate to be called when a matching packet is
		/// received.</param>
		/// <param name="packetType">The Type (class) to look for in received packets.</param>
		/// <param name="state">An object that will be relayed to the delegate once a matching
		/// packet has been received.</param>
		/// <param name="matchSubclass">Whether or not to call the delegate for matching subclasses. Subclasses
		/// have to extend our base packet type <see cref="Packet"/>.</param>
		/// <param name="oneTime">Specify a one-time packet handler that will be unregistered
		/// once indicated or matched once.</param>
		public PacketHandlerInstance(JabberID fromJID, PacketFactory.PacketReceivedDelegate @delegate, 
			Type packetType, object state, bool matchSubclass, bool oneTime)
		{
			FromJID = fromJID;
			Delegate = @delegate;
			State = state;
			MatchSubclass = matchSubclass;
			PacketType = packetType;
			OneTime = oneTime;
		}

		/// <summary>
		/// Indicates whether the Jabber ID and delegate match those being sought.
		/// </summary>
		/// <param name="fromJID">The JabberID to search for.</param>
		/// <param name="delegate">The delegate to search for.</param>
		/// <returns>Whether or not both the JabberID and delegate match or not
		/// those of the current object.</returns>
		public bool Equals(JabberID fromJID, PacketFactory.PacketReceivedDelegate @delegate)
		{
			// Lookup identity is the pair of sender and delegate; packet type, state and flags
			// play no part in the match.
			bool sameID = false;
			bool sameDelegate = false;

			// Two null JIDs count as a match, so a handler registered without a sender can be
			// found again by passing null.
			if(this.FromJID == null && fromJID == null)
				sameID = true;
			else if(this.FromJID != null && fromJID != null && this.FromJID.Equals(fromJID))
					sameID = true;
			
			// Delegate equality compares target and method, so a freshly built delegate over the
			// same method still matches.
			if(@delegate == this.Delegate)
				sameDelegate = true;
			
			if(sameID)
				return sameDelegate;
			else
				return false;
		}
		
		/// <summary>
		/// Readonly access to the Packet Handler delegate.
		/// </summary>
		public PacketFactory.PacketReceivedDelegate Delegate
		{
			get	{ return _delegate; }
			private set	{ _delegate = value; }
		}
		
		/// <summary>
		/// Readonly access to the remote Jabber ID.
		/// </summary>
		public JabberID FromJID
		{
			get	{ return _fromJID; }
			private set	{ _fromJID = value; }
		}

		/// <summary>
		/// Readonly access to HasJabberID member. Returns whether the 
		/// remote entity's JID was specified or not.
		/// </summary>
		public bool HasJabberID
		{
			// A non-null JID that reports IsEmpty is treated the same as having no JID at all.
			get	{ return (this.FromJID != null) && (!this.FromJID.IsEmpty); }
		}
		
		/// <summary>
		/// Readonly access to the MatchSubclass member. See 
		/// <see cref="PacketHandlerInstance"/> for more info.
		/// </summary>
		public bool MatchSubclass
		{
			get	{ return _matchSubclass; }
			private set	{ _matchSubclass = value; }
		}

		/// <summary>
		/// Readonly access to the OneTime member. See 
		/// <see cref="PacketHandlerInstance"/> for more info.
		/// </summary>
		public bool OneTime
		{
			get	{ return _oneTime; }
			private set	{ _oneTime = value; }
		}
		
		/// <summary>
		/// Readonly access to the PacketType member. See 
		/// <see cref="PacketHandlerInstance"/> for more info.
		/// </summary>
		public Type PacketType
		{
			get	{ return _packetType; }
			private set	{ _packetType = value; }
		}

		/// <summary>
		/// Readonly access to the state object.
		/// </summary>
		public object State
		{
			get	{ return _state; }
			private set	{ _state = value; }
		}
	}
}
