/*
 * Holds one disco#info identity as category, type and name strings, cloneable and persisted to
 * XML. GetProperties builds an identity element in the disco#info namespace with the three
 * attributes and appends it to the query child of the node passed in. SetProperties, by contrast,
 * expects to be given the identity element itself. XMLSkeleton yields a separate document whose
 * root is a bare identity element.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Disco
{
	public class DiscoveryInfoIdentity : IPersistable, ICloneable
	{
		/// <summary>
		/// All three fields start empty, so an unset value is an empty string rather than null.
		/// </summary>
		private string _category = string.Empty;
		private string _type = string.Empty;
		private string _name = string.Empty;

		public DiscoveryInfoIdentity()
		{}

		/// <summary>
		/// Name keeps its empty default.
		/// </summary>
		public DiscoveryInfoIdentity(IdentityType identity)
		{
			_category = identity.category;
			_type = identity.type;
		}

		public DiscoveryInfoIdentity(IdentityType identity, string name)
		{
			_category = identity.category;
			_type = identity.type;
			_name = name;
		}

		public DiscoveryInfoIdentity(string category, string type, string name)
		{
			_category = category;
			_type = type;
			_name = name;
		}

		public string Category
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _category;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_category = value;
			}
		}

		public string Name
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _name;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_name = value;
			}
		}

		public string Type
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _type;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_type = value;
			}
		}

		#region ICloneable Members

		public object Clone()
		{
			return new DiscoveryInfoIdentity(
				this._category,
				this._type,
				this._name);
		}

		#endregion

		#region IPersistable Members

		public void GetProperties(System.Xml.XmlNode properties)
		{
			// properties must belong to a document, since an XmlDocument's own OwnerDocument is
			// null.
			XmlElement x_identity_node =
				properties.OwnerDocument.CreateElement(
				"identity", "http://jabber.org/protocol/disco#info");

			XMLNodeUtilities.SetAttribute(x_identity_node, "category", this._category);
			XMLNodeUtilities.SetAttribute(x_identity_node, "type", this._type);
			XMLNodeUtilities.SetAttribute(x_identity_node, "name", this._name);

			// Throws if properties has no query child, because the indexer then returns null.
			properties["query"].AppendChild(x_identity_node);
		}

		public void SetProperties(System.Xml.XmlNode properties)
		{
			// The cast throws InvalidCastException for any node that is not an element; missing
			// attributes read as empty strings.
			XmlElement x_identityNode =
				(XmlElement)properties;

			this._category = x_identityNode.GetAttribute("category");
			this._type = x_identityNode.GetAttribute("type");
			this._name = x_identityNode.GetAttribute("name");
		}

		/// <summary>
		/// Returns a stand alone XmlDocument with the structute of a DiscoveryInfoIdentity element
		/// </summary>
		public XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument x_xml_skeleton =
					new XmlDocument();

				x_xml_skeleton.AppendChild(
					x_xml_skeleton.CreateElement("identity"));

				return x_xml_skeleton;
			}
		}

		#endregion
	}
}
