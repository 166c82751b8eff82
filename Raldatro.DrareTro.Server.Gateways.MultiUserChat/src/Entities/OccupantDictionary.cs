#region Using Directives
using System;
using System.Collections;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.MultiUserChat;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{
	/// <summary>
	/// Keeps two indexes over the same occupants, by room JID and by full JID. Every change must
	/// update both or they drift apart.
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	[Serializable()]
	public class OccupantDictionary : IEnumerable
	{
		#region Constructors

		#region Documentation
		/// <summary>
        /// Initializes a new instance of the <see cref="OccupantDictionary"/> class.
		/// </summary>
		#endregion
		public OccupantDictionary() : base()
		{
			_hashtableByOccupantJID = new JabberIDDictionary();
			_hashtableByFullJID = new JabberIDDictionary();
		}
		#endregion

		#region Public Members Implementation

		#region Documentation
		/// <summary>
		/// Returns an IEnumerator for this Hashtable.
		/// </summary>
		#endregion
		public IEnumerator GetEnumerator()
		{
			return _hashtableByOccupantJID.GetEnumerator();
		}

		#region Documentation
		/// <summary>
		///Returns a collection of the items in the current collection.
		/// </summary>
		#endregion
		public ICollection Values
		{
			get
			{
				return _hashtableByOccupantJID.Values;
			}
		}

		#region Documentation
		/// <summary>
		///Returns a collection of the occupant JID keys in the current collection.
		/// </summary>
		#endregion
		public ICollection OccupantJIDKeys
		{
			get
			{
				return _hashtableByOccupantJID.Keys;
			}
		}

		public ICollection FullJIDKeys
		{
			get
			{
				return _hashtableByFullJID.Keys;
			}
		}

		#region Documentation
		/// <summary>
		/// Adds an item to the current collection.
		/// </summary>
		#endregion
		public void Add(Occupant itm)
		{
			_hashtableByOccupantJID.Add(itm.OccupantJID, itm);
			// A duplicate key in either index throws. If only the second index throws, the first
			// still holds the entry.
			_hashtableByFullJID.Add(itm.FullJID, itm);
		}

		#region Documentation
		/// <summary>
		/// Removes the item with the specified key from the current collection.
		/// </summary>
		#endregion
		public void Remove(Occupant itm)
		{
			_hashtableByOccupantJID.Remove(itm.OccupantJID);
			_hashtableByFullJID.Remove(itm.FullJID);
		}

		public void RemoveByOccupantJID(JabberID occupantJID)
		{
			// The occupant must be present; otherwise occ is null and reading FullJID throws.
			Occupant occ = (Occupant)_hashtableByOccupantJID[occupantJID];
			_hashtableByOccupantJID.Remove(occupantJID);
			_hashtableByFullJID.Remove(occ.FullJID);
		}

		public void RemoveByFullJID(JabberID fullJID)
		{
			// The occupant must be present; otherwise occ is null and reading OccupantJID throws.
			Occupant occ = (Occupant)_hashtableByFullJID[fullJID];
			_hashtableByOccupantJID.Remove(occ.OccupantJID);
			_hashtableByFullJID.Remove(fullJID);
		}

		public Occupant this[JabberID occupantJID]
		{
			get
			{
				return (Occupant)_hashtableByOccupantJID[occupantJID];
			}
			set
			{
				// If the occupant's full JID has changed, the old full-JID key is removed first
				// so it no longer maps to the earlier entry.
				Occupant old = (Occupant)_hashtableByOccupantJID[occupantJID];
				if (old != null)
				{
					_hashtableByFullJID.Remove(old.FullJID);
				}
				_hashtableByOccupantJID[occupantJID] = value;
				_hashtableByFullJID[value.FullJID] = value;
			}
		}

		public Occupant GetItemByFullJID(JabberID fullJID)
		{
			return (Occupant)this._hashtableByFullJID[fullJID];
		}

		public void SetItemByFullJID(JabberID fullJID, Occupant Value)
		{
			Occupant old = (Occupant)_hashtableByFullJID[fullJID];
			if (old != null)
			{
				_hashtableByOccupantJID.Remove(old.OccupantJID);
			}
			_hashtableByFullJID[fullJID] = Value;
			_hashtableByOccupantJID[Value.OccupantJID] = Value;
		}


		/// <summary>
		/// Lookup order: by nickname, only when the item has no JID; then by full JID; then by room
		/// JID. Returns null when none match.
		/// </summary>
		public Occupant GetItemByAdminItem(AdminItem itm, Room rm)
		{
			JabberID jid = new JabberID();
			if( itm.NickName.Equals(string.Empty) == false )
			{
				// Builds roomJID/nick, the form of the key used in the room-JID index.
				jid = new JabberID(rm.JID.ToString(), itm.NickName);
			}
			if( (itm.ItemJID.IsEmpty == true) && (jid.IsEmpty == false) )
			{
				if( this.ContainsByOccupantJID(jid) == true )
				{
					return this[jid];
				}
			}
			if( this.ContainsByFullJID(itm.ItemJID) == true )
			{
				return this.GetItemByFullJID(itm.ItemJID);
			}
			if( this.ContainsByOccupantJID(itm.ItemJID) == true )
			{
				return this[itm.ItemJID];
			}
			return null;
		}

		#region Documentation
		/// <summary>
		/// Removes all items from the current instance.
		/// </summary>
		#endregion
		public void Clear()
		{
			_hashtableByFullJID.Clear();
			_hashtableByOccupantJID.Clear();
		}

		public bool Contains(Occupant itm)
		{
			if (itm == null)
			{
				throw new ArgumentNullException("itm");
			}
			return _hashtableByOccupantJID.Contains(itm.OccupantJID);
		}

		public bool ContainsByOccupantJID(JabberID occupantJID)
		{
			if (occupantJID == null)
			{
				throw new ArgumentNullException("occupantJID");
			}
			return _hashtableByOccupantJID.Contains(occupantJID);
		}

		public bool ContainsByFullJID(JabberID realJID)
		{
			if (realJID == null)
			{
				throw new ArgumentNullException("realJID");
			}
			return _hashtableByFullJID.Contains(realJID);
		}

		#region Documentation
		/// <summary>
		/// Be really carefull using this method.
		/// </summary>
		#endregion
		public bool ContainsByBareJID(JabberID realJID)
		{
			if (realJID == null)
			{
				throw new ArgumentNullException("realJID");
			}
			foreach (string fullJID in _hashtableByFullJID.Keys)
			{
				JabberID currentJID = JabberID.Parse(fullJID, false);
				if (currentJID.Equals(realJID.BareJID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
				{
					return true;
				}
			}
			return false;
		}

		#region Documentation
		/// <summary>
		/// Gets the number of items in the current collection.
		/// </summary>
		#endregion
		public int Count
		{
			get
			{
				// Counted from the full-JID index; it matches the room-JID count only while both
				// indexes stay in step.
				return this._hashtableByFullJID.Count;
			}
		}

		#region Documentation
		/// <summary>
		/// Gets an object that can be used to synchronize access to the current collection.
		/// </summary>
		#endregion
		public object SyncRoot
		{
			get
			{
				return this._hashtableByOccupantJID.SyncRoot;
			}
		}

		/// <summary>
		/// Get occupants of a specific Role in a Room
		/// </summary>
		/// <param name="role">The Role to match</param>
		/// <returns>The matching Occupants</returns>
		public OccupantDictionary GetOccupants(MUCRoleEnum role)
		{
			OccupantDictionary dict = new OccupantDictionary();
			foreach (Occupant o in this.Values)
			{
				// MUCRoleEnum.Invalid acts as a wildcard that returns every occupant.
				if (o.Role == role || role == MUCRoleEnum.Invalid)
				{
					dict.Add(o);
				}
			}
			return dict;
		}

		/// <summary>
		/// Get occupants of a specific affiliation in a Room
		/// </summary>
		/// <param name="affil">The affiliation control to match</param>
		/// <returns>The matching Ocuupants</returns>
		public OccupantDictionary GetOccupants(Affiliate affil)
		{
			OccupantDictionary dict = new OccupantDictionary();
			foreach (Occupant o in this.Values)
			{
				// Matches on the bare form of the occupant's real JID, so every resource of that
				// user is returned.
				if (o.FullJID.BareJID.Equals(affil.BareJID))
				{
					dict.Add(o);
				}
			}
			return dict;
		}

		public DiscoveryItems GetDiscoItems()
		{
			DiscoveryItems di = new DiscoveryItems();
			foreach( Occupant o in this.Values )
			{
				di.Add(o.GetDiscoItem());
			}
			return di;
		}

		/// <summary>
		/// Bind each occupant to the proper affiliate.  
		/// </summary>
		/// <param name="a">The list of affiliates to bind to.</param>
		public void BindToAffiliates(AffiliateDictionary a)
		{
			foreach(Occupant o in this.Values)
			{
				o.BindToAffiliate(a);
			}
		}

		#endregion

		#region Variables

		private JabberIDDictionary _hashtableByOccupantJID;
		private JabberIDDictionary _hashtableByFullJID;

		#endregion

	}
}
