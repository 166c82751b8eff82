namespace Raldatro.DrareTro.Server.ServerCore
{
	using System.Security.Principal;
	using System.Data;
	using System;
	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Core.Presence;
	using Raldatro.DrareTro.Base;
	using System.Collections.Generic;

	/// <summary>
	///     Class stores a cache of local user information, this is conceptual, 
	///     there are all sorts of ways in which we might cache this and make
	///     it more efficient, this is just a quick first pass.
	/// </summary>
	public class LocalUserState : ICloneable, IDisposable
	{
		//These next objects are data that the server understands aboutr how the connection behaves,
		//they are all considered prelimenary data used to track local server state
		//and not pull from the DB everytime.

		public object								SyncRoot					= new object();
		
		/// <summary>
		/// Low-priority packets are held back until this is true.
		/// </summary>
		public bool									InitialPresencePacketRecieved	= false;//has the 1st presence packet been sent?  If no, don't let low priority packets through
		public bool									isAvailable					= false;//is the user available to see anything? Easy access place for filtering based on initial
		public PresencePacket						lastGenericPresencePacket	= null;//part of console cache

		public bool									HasRequestedRoster			= false;
		public bool									StreamClosed				= false;
		
		public long									SocketID					= -1;//not locally known
		public DataSet								userRoster					= null;
		/// <summary>
		/// When this is true, the roster has to be re-fetched before it is used.
		/// </summary>
		public bool									rosterIsValid				= false;//if moved to true, the roster must be re-fetched before being handled
		public string								domainName					= string.Empty;//user's domain

		public bool									IsTranslationService		= true;
        public JabberID								JID;
        public bool                                 IsAuthenticated             = false;
        public bool                                 IsResourceBound             = false;
        public bool                                 IsSessionEstablished        = false;
        public bool                                 IsAnonymous                 = false;
        public bool                                 IsExternallyAuthenticated   = false;
		public List<JabberID>						DirectedPresenceEntries		= new List<JabberID>();//cache for user directed presence packet JIDs if applicable
		public List<JabberID>						PresenceErrorFromJID		= new List<JabberID>();//tag for storing JIDs that a presence error came from
		public IPrincipal                           UserPrincipal               = null;//actual cached user data
        /// <summary>
        /// The capacity is 1 because most connections store little or no custom state.
        /// </summary>
        public Dictionary<object, object>           CustomState                 = new Dictionary<object, object>(1);//handle custom state we don't expect


		public object Clone()
		{
			// The clone gets a new SyncRoot, so locks taken on the copy do not block the original.
			LocalUserState copy	= new LocalUserState();

			copy.isAvailable				= isAvailable;
			
			//don't clone the sync root or get into trouble, just create a new one

			copy.InitialPresencePacketRecieved	= InitialPresencePacketRecieved;
			if (lastGenericPresencePacket == null)
				copy.lastGenericPresencePacket = null;
			else
                copy.lastGenericPresencePacket = WConvert.ToPresencePacket(lastGenericPresencePacket.Clone());
			
			copy.HasRequestedRoster		= HasRequestedRoster;
			
			if (userRoster == null)
				copy.userRoster				= null;
			else
				copy.userRoster				= userRoster.Copy();

			copy.rosterIsValid				= rosterIsValid;
			
			copy.SocketID					= SocketID;
			copy.domainName				= domainName;
            // JID is null for the empty state
            // returned on a cache miss.
            copy.JID = JID == null ? null : WConvert.ToJabberID(JID.Clone());

            copy.IsAuthenticated = IsAuthenticated;
            copy.IsResourceBound = IsResourceBound;
            copy.IsSessionEstablished = IsSessionEstablished;
            copy.IsAnonymous = IsAnonymous;
            copy.IsExternallyAuthenticated = IsExternallyAuthenticated;

			//strongly typed clones of directed presences so we cn safely cast on receipt
			copy.DirectedPresenceEntries = new List<JabberID>();
			// The lists are new, but the JabberID elements are the same instances as in the
			// original.
			foreach (JabberID j in this.DirectedPresenceEntries)
				copy.DirectedPresenceEntries.Add(j);

			copy.PresenceErrorFromJID = new List<JabberID>();
			foreach (JabberID j in this.PresenceErrorFromJID)
				copy.PresenceErrorFromJID.Add(j);

            copy.CustomState = new Dictionary<object, object>();
            // This is a shallow copy; the keys and values are shared with the original.
            foreach (KeyValuePair<object, object> de in CustomState)
                copy.CustomState.Add(de.Key, de.Value);
			
			return copy;
		}

		#region IDisposable Members

		public void Dispose()
		{
			//want to release the resources quickly as opposed to when GC hits

			if (userRoster != null)
			{
				userRoster.Dispose();
			}

            // The principal is disposed here, so a clone that still holds it refers to a disposed
            // object afterwards.
            if (UserPrincipal is IDisposable)
            {
                IDisposable disposePrincipal = (IDisposable)UserPrincipal;
                disposePrincipal.Dispose();
            }

            if (DirectedPresenceEntries != null)
                DirectedPresenceEntries.Clear();

            if (PresenceErrorFromJID != null)
                PresenceErrorFromJID.Clear();
		}

		#endregion
	}
}
