using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.MultiUserChat
{
	/// <summary>
	/// MUC user namespace properties.
	/// 
	/// http://www.jabber.org/jeps/jep-0045.html#user
	/// 
	/// Defines a class which implements the MUCUserNamespace.
	/// </summary>
	public sealed class MUCUserNamespaceProperties : PacketExtension, IMUCUserNamespace
	{
		/// <summary>
		/// Actors JID.
		/// </summary>
		private JabberID _actorJID = new JabberID();

		/// <summary>
		/// Set/Get Affiliation with the Room.
		/// </summary>
		private MUCAffiliationEnum	_affiliation;

		/// <summary>
		/// Alternative Venue JID.
		/// </summary>
		private JabberID _alternateVenueJID = new JabberID();

		/// <summary>
		/// Determines if the room has been destroyed.
		/// </summary>
		private bool _destroy;

		/// <summary>
		/// Reason room was destroyed.
		/// </summary>
		private string _destroyReason = String.Empty;

		/// <summary>
		/// Item JID.
		/// </summary>
		private JabberID _itemJID = new JabberID();

		/// <summary>
		/// Set/Get Display name in Room.
		/// </summary>
		private string _nickName = String.Empty;

		/// <summary>
		/// Reason for the entities current state (kc etc).
		/// </summary>
		private string _reason = String.Empty;

		/// <summary>
		/// Get/Set Role within the Room.
		/// </summary>
		private MUCRoleEnum	_role;

		/// <summary>
		/// General status from the MUC.
		/// </summary>
		private MUCStatusEnum _statusCode;

		/// <summary>
		/// Defines a copy operation that copies an object.
		/// </summary>
		/// <returns>Returns an deep copy of the namespaces.</returns>
		public override object Clone ()
		{
			// JIDs are cloned so the copy does not share mutable JabberID instances with the
			// original.
			MUCUserNamespaceProperties namespaceInst = new MUCUserNamespaceProperties();

			namespaceInst.StatusCode		= _statusCode;
			namespaceInst.ActorJID			= _actorJID.CloneAsJID();
			namespaceInst.Reason			= (string)_reason.Clone();
			namespaceInst.Affiliation		= _affiliation;
			namespaceInst.NickName			= (string)_nickName.Clone();
			namespaceInst.ItemJID			= _itemJID.CloneAsJID();
			namespaceInst.Role				= _role;
			namespaceInst.Priority			= Priority;
			namespaceInst.Destroy			= _destroy;
			namespaceInst.DestroyReason		= (string)_destroyReason.Clone();
			namespaceInst.AlternateVenueJID	= _alternateVenueJID.CloneAsJID();
			return namespaceInst;
		}

		/// <summary>
		///	Determines whether the given namespace resides
		///	in the serialized representation of the test data.
		/// </summary>
		/// <param name="packetXML">The XML to look through.</param>
		/// <returns>Returns whether the namespace is present
		/// in the given data.</returns>
		public override bool ContainedInXML (XmlDocument packetXML)
		{
			// Matches any x element in the document, at any depth, whose namespace is muc#user.
			XmlNodeList elementsList = packetXML.GetElementsByTagName("x");

			for (int index = 0, count = elementsList.Count; index < count; index++)
			{
				XmlNode currElement = elementsList[index];
				if (currElement.NamespaceURI == "http://jabber.org/protocol/muc#user")
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Creates an instance of MUCUserNamespace.
		/// </summary>
		/// <returns>Returns a new instance of MUCUserNamespaceProperties.</returns>
		public override PacketExtension CreateInstance ()
		{
			return new MUCUserNamespaceProperties();
		}

		/// <summary>
		/// Performs the actual properties to XML operation.
		/// </summary>
		/// <param name="properties">XML node where the properties should
		/// be set.</param>
		public override void PostGetProperties(XmlNode properties)
		{
			// The packet element is taken as the first child of the properties node.
			XmlElement packetNode = (XmlElement)properties.FirstChild;

			// the x element could already exist, but in case it does not, create it
			XmlElement userElement = XMLNodeUtilities.GetCreateElement(packetNode, "x", "http://jabber.org/protocol/muc#user", true);

			// the status element is optional
			if (_statusCode != MUCStatusEnum.NoValue)
			{
				XmlElement statusElement = XMLNodeUtilities.GetCreateElement(userElement, "status", "http://jabber.org/protocol/muc#user", false);
				// The status is written as its numeric enum value.
				statusElement.SetAttribute("code", Convert.ToInt32(_statusCode).ToString());
			}

			XmlElement itemElement = XMLNodeUtilities.GetCreateElement(userElement, "item", "http://jabber.org/protocol/muc#user", false);

			// Empty values are passed through; the cleanup below depends on unset values leaving
			// no attribute.
			XMLNodeUtilities.SetAttribute(itemElement, "affiliation", MUCEnumHelper.AffiliationToString(_affiliation));
			XMLNodeUtilities.SetAttribute(itemElement, "jid", _itemJID);
			XMLNodeUtilities.SetAttribute(itemElement, "nick", _nickName);
			XMLNodeUtilities.SetAttribute(itemElement, "role", MUCEnumHelper.RoleToString(_role));

			// actor is optional
			if ((_actorJID != null) && (!_actorJID.IsEmpty))
			{
				XmlElement actorElement = XMLNodeUtilities.GetCreateElement(itemElement, "actor", "http://jabber.org/protocol/muc#user", false);
				actorElement.SetAttribute("jid", _actorJID.ToString());
			}

			// the reason element is optional
			XMLNodeUtilities.SetElementText(itemElement, "reason", _reason, "http://jabber.org/protocol/muc#user");

			// process the destroy element only if needed to
			if (_destroy)
			{
				// The extra true argument is passed only for destroy.
				XmlElement destroyElement = XMLNodeUtilities.GetCreateElement(userElement, "destroy", "http://jabber.org/protocol/muc#user", true, true);

				XMLNodeUtilities.SetAttribute(destroyElement, "jid", AlternateVenueJID.ToString());
				XMLNodeUtilities.SetElementText(destroyElement, "reason", DestroyReason, "http://jabber.org/protocol/muc#user");
			}

			// clean-up unnecessary elements
			if ((itemElement.HasAttributes == false) && (itemElement.HasChildNodes == false))
			{
				userElement.RemoveChild(itemElement);

				if (userElement.HasChildNodes == false)
				{
					userElement.ParentNode.RemoveChild(userElement);
				}
			}
		}

		/// <summary>
		/// Performs the actual Set properties operation from XML.
		/// </summary>
		/// <param name="properties">XML node with the structured packet.</param>
		public override void PostSetProperties(XmlNode properties)
		{
			XmlElement packetNode = (XmlElement)properties.FirstChild;
			XmlElement userElement = XMLNodeUtilities.GetElement(packetNode, "x", "http://jabber.org/protocol/muc#user");

			// Every field is reset first so values from an earlier parse never survive into a
			// packet that lacks them.
			_actorJID			= new JabberID();
			_affiliation		= MUCAffiliationEnum.NoValue;
			_itemJID			= new JabberID();
			_nickName			= String.Empty;
			_reason				= String.Empty;
			_role				= MUCRoleEnum.NoValue;
			_statusCode			= MUCStatusEnum.NoValue;

			if (userElement != null)
			{
				// status element is optional
				XmlElement statusElement = userElement["status"];
				if (statusElement != null)
				{
					_statusCode = MUCEnumHelper.ParseAsStatus(XMLNodeUtilities.GetIntegerAttribute(statusElement,"code"));
				}

				XmlElement itemElement = userElement["item"];
				if (itemElement != null)
				{
					_itemJID.FullJabberID = itemElement.GetAttribute("jid");
					_nickName = itemElement.GetAttribute("nick");
					_role = MUCEnumHelper.ParseAsRole(itemElement.GetAttribute("role"));
					_affiliation = MUCEnumHelper.ParseAsAffiliation(itemElement.GetAttribute("affiliation"));

					// actor element is optional
					XmlElement actorElement = itemElement["actor"];
					if (actorElement != null)
					{
						_actorJID.FullJabberID = actorElement.GetAttribute("jid");
					}

					// reason is optional
					_reason = XMLNodeUtilities.GetNodeText(XMLNodeUtilities.GetElement(itemElement, "reason", "http://jabber.org/protocol/muc#user"), String.Empty);
				}

				// reset these parm's just in case
				DestroyReason		= String.Empty;
				AlternateVenueJID	= new JabberID();
				Destroy				= false;

				// handle the destroy element
				if (userElement != null)
				{
					XmlElement destroyElement = XMLNodeUtilities.GetElement(userElement, "destroy", "http://jabber.org/protocol/muc#user");
					if (destroyElement != null)
					{
						Destroy				= true;
						DestroyReason		= XMLNodeUtilities.GetNodeText(XMLNodeUtilities.GetElement(destroyElement, "reason", "http://jabber.org/protocol/muc#user"), String.Empty);
						AlternateVenueJID.FullJabberID	= destroyElement.GetAttribute("jid");
					}
				}
			}
		}

		/// <summary>
		/// Get/Set Actor JID.
		/// </summary>
		public JabberID ActorJID 
		{ 
			get
			{ 
				return _actorJID;
			}
			set
			{
				_actorJID = value;
			}
		}

		/// <summary>
		/// Set/Get Affiliation with the Room.
		/// </summary>
		public MUCAffiliationEnum Affiliation 
		{
			get
			{ 
				return _affiliation;
			}
			set
			{ 
				_affiliation = value;
			}
		}

		/// <summary>
		/// Alternative Venue JID.
		/// </summary>
		public JabberID AlternateVenueJID 
		{
			get
			{ 
				return _alternateVenueJID;
			}
			set
			{
				_alternateVenueJID = value;
			}
		}

		/// <summary>
		/// Get/Set whether the room has been destroyed.
		/// </summary>
		public bool Destroy
		{
			get
			{ 
				return _destroy;
			}
			set
			{ 
				_destroy = value;
			}
		}

		/// <summary>
		/// Reason room was destroyed.
		/// </summary>
		public string DestroyReason 
		{
			get
			{ 
				return _destroyReason;
			}
			set
			{
				_destroyReason = value;
			}
		}

		/// <summary>
		/// Item JID.
		/// </summary>
		public JabberID ItemJID 
		{
			get
			{ 
				return _itemJID;
			}
			set
			{ 
				_itemJID = value;
			}
		}

		/// <summary>
		/// Set/Get Display name in Room.
		/// </summary>
		public string NickName
		{ 
			get
			{ 
				return _nickName;
			}
			set
			{ 
				_nickName = value;
			}
		}

		/// <summary>
		/// Reason for the entities current state (kc etc).
		/// </summary>
		public string Reason
		{
			get
			{ 
				return _reason;
			}
			set
			{ 
				_reason = value;
			}
		}

		/// <summary>
		/// Get/Set Role within the Room.
		/// </summary>
		public MUCRoleEnum Role
		{
			get
			{ 
				return _role;
			}
			set
			{ 
				_role = value;
			}
		}

		/// <summary>
		/// General status from the MUC.
		/// </summary>
		public MUCStatusEnum StatusCode 
		{
			get
			{ 
				return _statusCode;
			}
			set
			{ 
				_statusCode = value;
			}
		}
	}
}
