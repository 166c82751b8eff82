namespace Raldatro.DrareTro.Core.MultiUserChat
{
	using System.Xml;
	using Raldatro.DrareTro.Base;

	/// <summary>
	/// An item of a MUC admin or owner query: affiliation, role, jid, nick and reason.
	/// </summary>
	public class AdminItem
	{
		private MUCAffiliationEnum _affiliation = MUCAffiliationEnum.NoValue;
		private MUCRoleEnum _role = MUCRoleEnum.NoValue;
		/// <summary>
		/// Starts as an empty JabberID, not null, and SetProperties restores that when the item has
		/// no jid attribute.
		/// </summary>
		private JabberID _itemJID = new JabberID();
		private string _nickName = string.Empty;
		private string _reason = string.Empty;

		public AdminItem()
		{
		}

		public AdminItem(MUCAffiliationEnum affiliation)
		{
			_affiliation = affiliation;
		}

		public AdminItem(MUCRoleEnum role)
		{
			_role = role;
		}

		/// <summary>
		/// itemNamespace applies only to the reason child, because the attributes carry no
		/// namespace.
		/// </summary>
		public void GetProperties(XmlElement item, string itemNamespace)
		{
			XMLNodeUtilities.SetAttribute(item, "affiliation", MUCEnumHelper.AffiliationToString(_affiliation));
			XMLNodeUtilities.SetAttribute(item, "role", MUCEnumHelper.RoleToString(_role));
			XMLNodeUtilities.SetAttribute(item, "jid", _itemJID);
			XMLNodeUtilities.SetAttribute(item, "nick", _nickName);
			// An empty or null Reason writes no reason element at all.
			if (!string.IsNullOrEmpty(_reason))
			{
				XMLNodeUtilities.SetElementText(item, "reason", _reason, itemNamespace);
			}
		}

		public void SetProperties(XmlElement item, string itemNamespace)
		{
			_affiliation = MUCEnumHelper.ParseAsAffiliation(item.GetAttribute("affiliation"));
			_role = MUCEnumHelper.ParseAsRole(item.GetAttribute("role"));
			_itemJID = item.HasAttribute("jid") ? XMLNodeUtilities.GetJIDAttribute(item, "jid") : new JabberID();
			// A missing nick attribute is read as an empty string, which matches the field's
			// default.
			_nickName = item.GetAttribute("nick");
			// An absent reason element is read with string.Empty as the default, which matches the
			// field's initial value.
			_reason = XMLNodeUtilities.GetNodeText(item["reason", itemNamespace], string.Empty);
		}

		public MUCAffiliationEnum Affiliation
		{
			get { return _affiliation; }
			set { _affiliation = value; }
		}

		public JabberID ItemJID
		{
			get { return _itemJID; }
			set { _itemJID = value; }
		}

		public string NickName
		{
			get { return _nickName; }
			set { _nickName = value; }
		}

		public string Reason
		{
			get { return _reason; }
			set { _reason = value; }
		}

		public MUCRoleEnum Role
		{
			get { return _role; }
			set { _role = value; }
		}
	}
}
