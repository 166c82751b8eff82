using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Roster
{
	public class RosterItems : CollectionBase, ICloneable
	{
		#region Methods
		//Hide the default add so we can override it
		//and select be the SVO of RosterItem instead of object
		public void Add(RosterItem item)
		{
			lock (List.SyncRoot)
			{
				List.Add(item);
			}
		}
		public RosterItem Add(JabberID JID, string name, string subscription)
		{
			RosterItem resultItem = new RosterItem(JID, name, subscription);
			lock (List.SyncRoot)
			{
				List.Add(resultItem);
			}
			return (resultItem);
		}
		public RosterItem Add(JabberID JID, string name, string subscription, string ask, string group)
		{
			RosterItem resultItem = new RosterItem(JID, name, subscription, ask, group);
			lock (List.SyncRoot)
			{
				List.Add(resultItem);
			}
			return (resultItem);
		}
		/// <summary>
		/// Activator builds the runtime type, so a derived collection clones as itself; that type
		/// needs a public parameterless constructor. Each item is copied with CloneAsRosterItem.
		/// </summary>
		public virtual object Clone()
		{
			RosterItems subsystem = (RosterItems)Activator.CreateInstance(this.GetType());		//modded - so that overloads reflect correct type

			lock (List.SyncRoot)
			{
				foreach (RosterItem itemFriend in this)
				{
					RosterItem item = itemFriend.CloneAsRosterItem();
					subsystem.Add(item);
				}
			}

			return (subsystem);
		}
		public bool Contains(JabberID bareJID)
		{
			// Only bare JIDs are accepted; a full JID throws ArgumentException before any search.
			if (!bareJID.IsBareJID())
				throw new ArgumentException("bareJID");
			lock (List.SyncRoot)
			{
				foreach (RosterItem item in List)
				{
					if (item.JID.Equals(bareJID))
						return (true);
				}
				return (false);
			}
		}
		public bool Contains(RosterItem item)
		{
			lock (List.SyncRoot)
			{
				return (List.Contains(item));
			}
		}
		public void GetProperties(XmlNode Properties)
		{
			foreach (RosterItem item in this)
			{
				item.GetProperties(Properties);
			}
		}
		public RosterItem Item(JabberID bareJID)
		{
			if (!bareJID.IsBareJID())
				throw new ArgumentException("bareJID");

			lock (List.SyncRoot)
			{
				foreach (RosterItem item in List)
				{
					if (item.JID.Equals(bareJID))
						return (item);
				}
				return (null);
			}
		}
		/// <summary>
		/// Merges by bare JID. A new entry is added as the same instance held by items, not a copy.
		/// For an existing entry only groups are merged; its name and subscription are left as they
		/// were.
		/// </summary>
		public virtual void Merge(RosterItems items)
		{
			if (items.Count == 0)
				return;
			lock (List.SyncRoot)
			{
				JabberIDDictionary dict = new JabberIDDictionary();
				foreach (RosterItem item in List)
				{
					if (!dict.ContainsKey(item.JID.BareJID))
						dict.Add(item.JID.BareJID, item);
				}

				//Interate the friends in items.
				foreach (RosterItem sourceFriend in items)
				{
					bool dupe = false;
					RosterItem foundItem = null;

					//the sourceFriends is already a part of this subsystem.
					if (dict.ContainsKey(sourceFriend.JID.BareJID))
					{
						dupe = true;
						foundItem = (RosterItem)dict[sourceFriend.JID.BareJID];
					}

					//If it is already a part of this Subsystem, make sure that:
					//-- it is associated withthe requested group
					if (dupe)
					{
						foreach (string groupName in sourceFriend.Groups)
						{
							bool found = false;
							foreach (string itemName in foundItem.Groups)
							{
								// Compared case-insensitively and ignoring surrounding spaces.
								// Example: existing "Friends" with incoming " friends " and "Work"
								// adds only "Work".
								if (itemName.ToLower().Trim().Equals(groupName.ToLower().Trim()))
								{
									found = true;
									break;
								}
							}
							if (!found)
								foundItem.Groups.Add(groupName);
						} //end of groupNames in sourceFriends
					} //end of dupe
					else // not a dupe
					{
						List.Add(sourceFriend);
					}
				} // end of items.Foreach
			}// end of List.SyncRoot
		}
		public void Remove(RosterItem item)
		{
			lock (List.SyncRoot)
			{
				List.Remove(item);
			}
		}
		public void SetProperties(XmlNode Properties)
		{
			foreach (XmlNode child in Properties["iq"]["query"].ChildNodes)
			{
				// Only "item" elements under iq/query are read; text and other nodes are skipped.
				if (child.NodeType == XmlNodeType.Element && child.Name.Equals("item"))
				{
					RosterItem item = new RosterItem();
					item.SetProperties(child);
					Add(item);
				}
			}
		}
		#endregion
	}
}
