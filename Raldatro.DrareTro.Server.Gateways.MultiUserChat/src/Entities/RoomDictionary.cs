/*
 * Keyed collection of rooms built on the JabberID dictionary base. It adds Room-typed add, remove,
 * indexer and contains members, and can build a discovery item list with one entry per room.
 */
using System;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{
	[Serializable()]
	[Traceable(TraceLevel.Verbose)]
	public class RoomDictionary : JabberIDDictionaryBase
	{		
		#region Public Members

		/// <summary>
		/// The key is the room's JID at the time of adding. Remove(Room) later looks the room up by
		/// its JID at that later time.
		/// </summary>
		public void Add(Room itm)
		{
			AddJabberIDItem(itm.JID, itm);
		}

		public void Remove(Room itm)
		{
			Remove(itm.JID);
		}

		public new Room this[JabberID JID]
		{
			get
			{
				return (Room)GetJabberIDItem(JID);
			}
			set
			{
				SetJabberIDItem(JID, value);
			}
		}

		public bool Contains(Room itm)
		{
			// Unlike Add and Remove, a null room here raises ArgumentNullException rather than
			// failing on the JID access.
			if(itm==null) throw new ArgumentNullException("itm");

			return Contains(itm.JID);
		}

		public DiscoveryItems GetDiscoItems()
		{
			DiscoveryItems	items=new DiscoveryItems();

			// Each room supplies its own discovery item, in the order the base dictionary
			// enumerates its values.
			foreach(Room rm in this.Values)
			{
				items.Add(rm.GetDiscoItem());
			}

			return items;
		}
		#endregion
	}
}
