namespace Raldatro.DrareTro.Core.IQ.Roster
{
	using System;
	using System.Xml;
	using System.Collections.Generic;

	using Raldatro.DrareTro.Base;

	/// <summary>
	/// Class contains properties for a single roster item
	/// </summary>
	public class RosterItem : IPersistable, ICloneable
	{
		/// <summary>
		/// Defines subscription types to a RosterItem
		/// </summary>
		public enum SubscriptionTypes : int
		{
			/// <summary>
			/// The roster owner receives the contact's presence.
			/// </summary>
			to = 0,
			/// <summary>
			/// The contact receives the roster owner's presence.
			/// </summary>
			from = 1,
			/// <summary>
			/// Presence is shared in both directions between the roster owner and the contact.
			/// </summary>
			both = 2,
			/// <summary>
			/// No presence subscription exists between the roster owner and the contact.
			/// </summary>
			none = 3,
			/// <summary>
			/// indicates that the client wishes to remove the item from his/her roster
			/// </summary>
			remove = 4
		}

		/// <summary>
		/// Every string field starts as an empty string rather than null, so attribute writes and
		/// comparisons need no null checks for defaults.
		/// </summary>
		private string _ask;
		private List<string> _groups;
		private JabberID _jid;
		private string _membership;
		private string _name;
		private string _subscription;
		/// <summary>
		/// Not read from or written to XML; only Clone carries it over.
		/// </summary>
		private bool _userIsLocalToCluster;

		/// <summary>
		/// Create a new default instance of the <see cref="RosterItem"/> class.
		/// </summary>
		public RosterItem()
		{
			_jid = new JabberID();
			_name = String.Empty;
			_subscription = String.Empty;
			_ask = String.Empty;
			_membership = String.Empty;
			_groups = new List<string>();
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		public RosterItem(JabberID JID, string name) : this()
		{
			// Chained after this(), so the groups list already exists and later overloads can add
			// to it.
			_jid = JID;
			_name = name;
			// With no subscription given, "none" is used, matching what SetProperties assumes when
			// the attribute is missing.
			_subscription = SubscriptionTypes.none.ToString().ToLowerInvariant();
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		/// <param name="subscription">The subscription type for the contact.</param>
		public RosterItem(JabberID JID, string name, RosterItem.SubscriptionTypes subscription)
			: this(JID, name)
		{
			_subscription = subscription.ToString().ToLowerInvariant();
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		/// <param name="subscription">The subscription type for the contact.</param>
		public RosterItem(JabberID JID, string name, string subscription)
			: this(JID, name)
		{
			_subscription = subscription;
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		/// <param name="subscription">The subscription type for the contact.</param>
		/// <param name="groups">A list of groups the contact belongs to.</param>
		public RosterItem(JabberID JID, string name, SubscriptionTypes subscription, List<string> groups)
			: this(JID, name, subscription)
		{
			// A null groups list throws here; the items are copied, so later changes to the
			// caller's list do not reach this item.
			_groups.AddRange(groups);
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		/// <param name="subscription">The subscription type for the contact.</param>
		/// <param name="group">A group the contact belongs to.</param>
		public RosterItem(JabberID JID, string name, SubscriptionTypes subscription, string group)
			: this(JID, name, subscription)
		{
			// A null or blank group is still stored; GetProperties skips blank groups when writing
			// XML.
			_groups.Add(group);
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		/// <param name="group">A group the contact belongs to.</param>
		/// <param name="addItem">Unused; only distinguishes this constructor from the other overloads.</param>
		public RosterItem(JabberID JID, string name, string group, bool addItem)
			: this(JID, name)
		{
			_groups.Add(group);
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		/// <param name="subscription">The subscription type for the contact.</param>
		/// <param name="ask">The subscription request type to send to the contact.</param>
		/// <param name="groups">The list of group that the contact belongs to.</param>
		public RosterItem(JabberID JID, string name, SubscriptionTypes subscription, string ask, List<string> groups)
			: this(JID, name, subscription)
		{
			_ask = ask;
			_groups.AddRange(groups);
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		/// <param name="subscription">The subscription type for the contact.</param>
		/// <param name="ask">The subscription request type to send to the contact.</param>
		/// <param name="group">A group the contact belongs to.</param>
		public RosterItem(JabberID JID, string name, SubscriptionTypes subscription, string ask, string group)
			: this(JID, name, subscription)
		{
			_ask = ask;
			_groups.Add(group);
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		/// <param name="subscription">The subscription type for the contact.</param>
		/// <param name="ask">The subscription request type to send to the contact.</param>
		/// <param name="groups">The list of group that the contact belongs to.</param>
		public RosterItem(JabberID JID, string name, string subscription, string ask, List<string> groups)
			: this(JID, name, subscription)
		{
			_ask = ask;
			_groups.AddRange(groups);
		}

		/// <summary>
		/// Create a new instance of the <see cref="RosterItem"/> class.
		/// </summary>
		/// <param name="JID">The JabberID for the item in the list.</param>
		/// <param name="name">Name for the Jabberioid.</param>
		/// <param name="subscription">The subscription type for the contact.</param>
		/// <param name="ask">The subscription request type to send to the contact.</param>
		/// <param name="group">A group the contact belongs to.</param>
		public RosterItem(JabberID JID, string name, string subscription, string ask, string group)
			: this(JID, name, subscription)
		{
			_ask = ask;
			_groups.Add(group);
		}

		#region ICloneable Members

		/// <summary>
		/// Create a copy of the current instance of the rosteritem
		/// </summary>
		public object Clone()
		{
			// Group strings are copied one by one so the clone shares no list with the original.
			List<string> groups = new List<string>();
			_groups.ForEach(delegate (string s)
								{
									groups.Add(string.Copy(s));
								});

			// The clone goes through the string-subscription overload, so a subscription value
			// outside SubscriptionTypes survives the copy.
			RosterItem value = new RosterItem(WConvert.ToJabberID(_jid.Clone()), string.Copy(_name),
			                                  string.Copy(_subscription), string.Copy(_ask), groups);
			// Not taken by any constructor, so it is set separately or the clone would lose it.
			value.IsUserLocalToCluster = IsUserLocalToCluster;

			return value;
		}

		#endregion

		/// <summary>
		/// Create a cloned copy of the instance of the object as its native type.
		/// </summary>
		public virtual RosterItem CloneAsRosterItem()
		{
			return Clone() as RosterItem;
		}

		/// <summary>
		/// Writes the XML for a rosteritem into some <see cref="XmlProperties"/>.
		/// </summary>
		/// <param name="properties">The XmlProperties to write the rosteritem properties to.</param>
		public void GetProperties(XmlNode properties)
		{
			// The document must already hold an iq element with a query child; otherwise this
			// dereferences null.
			XmlNode query = properties["iq"]["query"];

			XmlElement item =
				query.OwnerDocument.CreateElement("item", "jabber:iq:roster");

			XMLNodeUtilities.SetAttribute(item, "jid", _jid.ToString());
			XMLNodeUtilities.SetAttribute(item, "name", _name);
			XMLNodeUtilities.SetAttribute(item, "subscription", _subscription);
			XMLNodeUtilities.SetAttribute(item, "ask", _ask);

			// Whitespace-only groups are left out, so an item with only blank groups is written
			// with no group elements.
			if (_groups.Count > 0)
			{
				int count = _groups.Count;
				for (int counter = 0; counter < count; counter++)
				{
					XmlElement group = item.OwnerDocument.CreateElement("group", "jabber:iq:roster");
					string groupText = _groups[counter];
					if (!groupText.Trim().Equals(String.Empty))
					{
						group.InnerText = groupText;
						item.AppendChild(group);
					}
				}
			}
			query.AppendChild(item);
		}

		/// <summary>
		/// Check the Roster Item for an explicit Name Setting
		/// </summary>
		public bool HasExplicitName()
		{
			// Name itself never returns empty because it falls back to the JID, so this checks the
			// raw field instead.
			return _name != null && !_name.Equals(string.Empty);
		}

		/// <summary>
		/// Reads the XML for a rosteritem from some <see cref="XmlProperties"/>.
		/// </summary>
		/// <param name="properties">The XmlProperties to read the rosteritem properties from.</param>
		public void SetProperties(XmlNode properties)
		{
			// The node passed here is the item element itself, unlike GetProperties, which takes
			// the document holding iq.
			_jid = new JabberID(((XmlElement)properties).GetAttribute("jid"));

			string nameAttribute = ((XmlElement)properties).GetAttribute("name");

			if (((XmlElement)properties).HasAttribute("subscription"))
			{
				_subscription = ((XmlElement)properties).GetAttribute("subscription");
			}
            else
            {
				_subscription = SubscriptionTypes.none.ToString().ToLowerInvariant();
			}
			_ask = ((XmlElement)properties).GetAttribute("ask");
			
			// A name of the form "membership;name" is split in two: "2;Bob" gives membership "2"
			// and name "Bob". Text after a second ';' is dropped.
			string[] names = nameAttribute.Split(';');
			if (names.Length > 1)
			{
				_membership = names[0];
				_name = names[1];
			}
			else
			{
				// Without a ';', membership falls back to "3" and the whole attribute is the name.
				_membership = "3";
				_name = nameAttribute;
			}

			// Groups are replaced, not merged, so reading the same item twice leaves no
			// duplicates.
			_groups.Clear();

			XmlNodeList groupJIDs = ((XmlElement)properties).GetElementsByTagName("group");
			foreach (XmlNode node in groupJIDs)
			{
				_groups.Add(XMLNodeUtilities.GetNodeText(node));
			}
		}

		/// <summary>
		/// Gets and sets a string value that identifies the subscription request type to send to the contact.
		/// </summary>
		public string Ask
		{
			get { return _ask; }
			set { _ask = value; }
		}

		/// <summary>
		/// Gets or sets the Group text.
		/// </summary>
		public string Group
		{
			get
			{
				// Only the first group is exposed here; the setter overwrites it or adds one when
				// the list is empty.
				if (_groups.Count > 0)
				{
					return Convert.ToString(_groups[0]);
				}

				return string.Empty;
			}
			set
			{
				if (_groups.Count > 0)
					_groups[0] = value;
				else
					_groups.Add(value);
			}
		}

		/// <summary>
		/// Gets a list of the groups that are set to this item.
		/// </summary>
		public List<string> Groups
		{
			// The live list is returned, so changes by callers alter this item directly.
			get { return _groups; }
		}

		/// <summary>
		/// Set or get that the item is local to the IM Router Cluster
		/// </summary>
		public bool IsUserLocalToCluster
		{
			get { return _userIsLocalToCluster; }
			set { _userIsLocalToCluster = value; }
		}

		/// <summary>
		/// Gets and sets the JabberID associated with the roster item in the list.
		/// </summary>
		public JabberID JID
		{
			get { return _jid; }
			set { _jid = value; }
		}

		/// <summary>
		/// Get and set a string containing the membership status for the item.
		/// </summary>
		public string Membership
		{
			get { return _membership; }
			set { _membership = value; }
		}

		/// <summary>
		/// Gets and sets a friendly (associated) name for the <see cref="JabberID"/>.
		/// </summary>
		public string Name
		{
			// An empty or null name shows the JID string instead, so this getter never gives an
			// empty display name.
			get
			{
				if (_name == null) return _jid.ToString();
				if (_name.Length == 0) return _jid.ToString();
				return _name;
			}
			set { _name = value; }
		}

		/// <summary>
		/// Gets and sets the value describing the control status of the roster item relative to the owner.
		/// </summary>
		public string Subscription
		{
			get { return _subscription; }
			set { _subscription = value; }
		}

		#region IPersistable Members

		/// <summary>
		/// Gets a skeleton XML document for a RosterItem.
		/// </summary>
		public XmlDocument XMLSkeleton
		{
			get { return new XmlDocument(); }
		}

		#endregion
	}
}
