using System.Collections;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Bookmarks
{
	/// <summary>
	/// A collection of bookmarked conferences.
	/// </summary>
	public class ConferenceItems : CollectionBase, IPersistable
	{
		#region IPersistable Members

		/// <summary>
		/// Indicates whether the collection is synchronized (thread safe)
		/// or not.
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				// Always reports true, as the collection's own methods lock on SyncRoot; any use
				// of the base class members that bypass these wrappers is not covered.
				return true;
			}
		}

		/// <summary>
		/// An object that can be used to synchronize access to the IPersitable
		/// object implementer.
		/// </summary>
		public object SyncRoot
		{
			// The list already has a synchronization root, so we'll just 
			// piggy back.
			get
			{
				return this.List.SyncRoot;
			}
		}

		/// <summary>
		/// Reads the properties of the passed-in XMLNode.
		/// </summary>
		/// <param name="Properties">The node to read from the properties from.</param>
		public void SetProperties(XmlNode Properties)
		{
			// Replaces the existing contents rather than merging into them.
			Clear();
			// The cast throws if any child node is not an element, for example a text or comment
			// node.
			foreach (XmlElement e in Properties.ChildNodes)
			{
				// The name is compared with its prefix, so a prefixed "conference" element would
				// not match.
				if (e.Name == "conference")
				{
					ConferenceItem ci = new ConferenceItem();
					ci.Name = e.GetAttribute("name");
					string autojoin = e.GetAttribute("autojoin");
					// GetAttribute returns an empty string and not null for a missing attribute,
					// so a missing autojoin ends up false; only "1" or "true" gives true.
					if (autojoin == null)
						ci.AutoJoin = false;
					else if (autojoin == "1" || autojoin == "true")
						ci.AutoJoin = true;
					else ci.AutoJoin = false;
					string jid = e.GetAttribute("jid");
					// For the same reason a missing jid reaches the parse attempt with an empty
					// string, not this branch.
					if (jid == null) ci.JID = new JabberID();
					else
					{
						try
						{
							// When parsing fails the item keeps whatever JID its constructor gave
							// it.
							ci.JID = new JabberID(jid);
						}
						catch (System.Exception)
						{
						}
					}
					foreach (XmlElement cie in e.ChildNodes)
					{
						if (cie.Name == "nick")
							ci.NickName = cie.InnerText;
						else if (cie.Name == "password")
							ci.Password = cie.InnerText;
					}
					this.Add(ci);
				}
			}
		}

		/// <summary>
		/// Adds the passed-in properties to the passed-in XMLNode.
		/// </summary>
		/// <param name="Properties">The node to add the currrent instance's
		/// properties to.</param>
		public void GetProperties(XmlNode Properties)
		{
			XmlElement conferenceElement;
			XmlElement nicknameElement;
			XmlElement passwordElement;
			// Enumerating the items does not take SyncRoot, unlike the wrapper methods below.
			foreach (ConferenceItem ci in this)
			{
				conferenceElement = Properties.OwnerDocument.CreateElement("conference", 
					"storage:bookmarks");

				// Autojoin is always written as "1" or "0", which matches what SetProperties reads
				// back.
				XMLNodeUtilities.SetAttribute(conferenceElement, "name", ci.Name);
				if (ci.AutoJoin)
					XMLNodeUtilities.SetAttribute(conferenceElement, "autojoin", "1");
				else
					XMLNodeUtilities.SetAttribute(conferenceElement, "autojoin", "0");

				// ci.JID must not be null here, otherwise ToString throws.
				XMLNodeUtilities.SetAttribute(conferenceElement, "jid", ci.JID.ToString());

				nicknameElement = Properties.OwnerDocument.CreateElement("nick", "storage:bookmarks");
				nicknameElement.InnerText = ci.NickName;
				passwordElement = Properties.OwnerDocument.CreateElement("password", "storage:bookmarks");
				// Nick and password elements are always written, even when empty.
				passwordElement.InnerText = ci.Password;

				conferenceElement.AppendChild(nicknameElement);
				conferenceElement.AppendChild(passwordElement);
				Properties.AppendChild(conferenceElement);
			}
		}

		#endregion

		#region ThreadSafe Collection

		/// <summary>
		/// ThreadSafe Add
		/// </summary>
		/// <param name="CI">The conference item to add.</param>
		/// <returns>The index at which the item was added.</returns>
		public int Add(ConferenceItem CI)
		{
			int index;
			lock (SyncRoot)
			{
				index = List.Add(CI);
			}
			return index;
		}

		/// <summary>
		/// Adds a conerence object to the currently standing list.
		/// </summary>
		/// <param name="Name">The name of the MUC Room.</param>
		/// <param name="JID">The JabberID of the MUC Room.</param>
		public void Add(string Name, JabberID JID)
		{
			ConferenceItem confItem = new ConferenceItem(Name, JID);
			Add(confItem);
		}

		/// <summary>
		/// Adds a conference object to the currently standing
		/// list.
		/// </summary>
		/// <param name="Name">The name of the MUC Room.</param>
		/// <param name="JID">the JabberID of the MUC Room.</param>
		/// <param name="autoJoin">Whether the MUC Room is to joined automatically
		/// on login.</param>
		public void Add(string Name, JabberID JID, bool autoJoin)
		{
			ConferenceItem confItem = new ConferenceItem(Name, JID, autoJoin);
			Add(confItem);
		}

		/// <summary>
		/// Adds a conference object to the currently standing list.
		/// </summary>
		/// <param name="Name">The name of the MUC Room.</param>
		/// <param name="JID">The JabberID of the MUC Room.</param>
		/// <param name="autoJoin">Whether the MUC Room is to be joined on beginning
		/// of session.</param>
		/// <param name="NickName">The nickname to use to join the MUC Room.</param>
		public void Add(string Name, JabberID JID, bool autoJoin, string NickName)
		{
			ConferenceItem confItem = new ConferenceItem(Name, JID, autoJoin, NickName);
			Add(confItem);
		}

		/// <summary>
		/// Adds a conference object to the currentl standing list.
		/// </summary>
		/// <param name="Name">The name of the MUC Room.</param>
		/// <param name="JID">The JabberID of the MUC Room.</param>
		/// <param name="autoJoin">Whether or not the MUC Room is to be joined
		/// at beginning of DrareTroSession.</param>
		/// <param name="NickName">The nickname used to join the MUC Room.</param>
		/// <param name="Password">The password to provide when joining the MUC
		/// Room.</param>
		public void Add(string Name, JabberID JID, bool autoJoin, string NickName, string Password)
		{
			ConferenceItem confItem = new ConferenceItem(Name, JID, autoJoin, NickName, Password);
			Add(confItem);
		}

		/// <summary>
		/// ThreadSafe IndexOf
		/// </summary>
		/// <param name="CI">The conference item to look for.</param>
		/// <returns>The index of the item, or -1 if not found.</returns>
		public int IndexOf(ConferenceItem CI)
		{
			int index;
			lock (SyncRoot)
			{
				index = List.IndexOf(CI);
			}
			return index;
		}

		/// <summary>
		/// ThreadSafe retrieval operation on items within conference.
		/// </summary>
		/// <param name="Index">The index of the item to retrieve.</param>
		/// <returns>The conference item at the given index.</returns>
		public ConferenceItem Item(int Index)
		{
			ConferenceItem item;
			lock (SyncRoot)
			{
				item = (ConferenceItem) List[Index];
			}
			return item;
		}

		/// <summary>
		/// ThreadSafe Remove for conference.
		/// </summary>
		/// <param name="CI">The conference item to remove.</param>
		public void Remove(ConferenceItem CI)
		{
			lock (SyncRoot)
			{
				List.Remove(CI);
			}
		}

		/// <summary>
		/// ThreadSafe Remove at index for base.
		/// </summary>
		/// <param name="Index">The index of the ConferenceItem to remove.</param>
		public void RemoveAt(int Index)
		{
			lock (SyncRoot)
			{
				// Calls the base class, which removes the item through the list's own hooks.
				base.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Synchronizes access to the collection.
		/// </summary>
		/// <param name="SyncConferenceItems">The instance of ConferenceItems that
		/// is to be synchronized.</param>
		/// <returns>The instance of the ConferenceItems.</returns>
		public static ConferenceItems Synchronized(ConferenceItems SyncConferenceItems)
		{
			// Hands back the same instance without wrapping it; locking is done by the wrapper
			// methods themselves.
			return SyncConferenceItems;
		}

		#endregion

		#region Persistence

		/// <summary>
		/// Return base XMLDocument
		/// </summary>
		public System.Xml.XmlDocument XMLSkeleton
		{
			get
			{
				// Every read returns a new, empty document.
				return new XmlDocument();
			}
		}

		#endregion
	}
}
