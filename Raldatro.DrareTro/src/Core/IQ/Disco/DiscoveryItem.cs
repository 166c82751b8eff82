using System;
using System.Diagnostics;
using System.Xml;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Disco
{
	/// <summary>
	/// Class for defining a discovery information item
	/// used in service discovery.
	/// 
	/// http://www.jabber.org/jeps/jep-0030.html
	/// 
	///	Attributes:
	///		JID - The JID for this item (REQUIRED)
	///		Name - Node name for the item (OPTIONAL)
	///		Node - Node for the item as a standard JID (OPTIONAL)
	///	
	/// Children:
	///		NONE
	/// </summary>
	public class DiscoveryItem : IPersistable, ICloneable
	{
		
		private JabberID _JID;
		private string _name;
		private string _node;

		/// <summary>
		/// Creates a new instance of the DiscoveryItem
		/// class.
		/// </summary>
		public DiscoveryItem()
		{
			_name = string.Empty;
			_node = string.Empty;
		}

		/// <summary>
		/// Creates a new instance of the DiscoveryItem
		/// class.
		/// </summary>
		/// <param name="JID">The JID of the item (required)
		/// </param>
		public DiscoveryItem(JabberID JID)
		{
			_name = string.Empty;
			_node = string.Empty;
			_JID = JID;
		}

		/// <summary>
		/// Creates a new instance of the DiscoveryItem
		/// class.
		/// </summary>
		/// <param name="JID">The JID of the item (required)
		/// </param>
		/// <param name="name">The name of the node (OPTIONAL)
		/// </param>
		public DiscoveryItem(JabberID JID, string name)
		{
			_name = string.Empty;
			_node = string.Empty;
			_JID = JID;
			_name = name;
		}

		/// <summary>
		/// Creates a new instance of the DiscoveryItem
		/// class.
		/// </summary>
		/// <param name="JID">The JID of the item (required)
		/// </param>
		/// <param name="name">The name of the node (OPTIONAL)
		/// </param>
		/// <param name="node">The node (OPTIONAL)
		/// </param>
		public DiscoveryItem(
			JabberID JID, 
			string name, 
			string node)
		{
			_name = string.Empty;
			_node = string.Empty;
			_JID = JID;
			_name = name;
			_node = node;
		}

		/// <summary>
		/// Obtains the properties of the DiscoveryItem
		/// class for storage.
		/// </summary>
		/// <param name="properties">XML node to store the properties
		/// in.</param>
		public void GetProperties(XmlNode properties)
		{
			// We're skipping over the node given so it
			// doesn't get child items.
			XmlElement itemNode = (XmlElement)properties;
			// Throws if the JID was never set, as the parameterless constructor leaves it null.
			XMLNodeUtilities.SetAttribute(itemNode, "jid", _JID.ToString());
			XMLNodeUtilities.SetAttribute(itemNode, "name", _name);
			XMLNodeUtilities.SetAttribute(itemNode, "node", _node);
		}

		/// <summary>
		/// Sets the properties of the DiscoveryItem
		/// class to match the values in the given node.
		/// </summary>
		/// <param name="properties">XML node containing values for the properties of
		/// the DiscoveryItem class.</param>
		public void SetProperties(XmlNode properties)
		{
			// We're skipping over the given node
			// so we don't erroneously pick up any children.
			XmlElement itemNode = (XmlElement)properties;
			// Missing attributes come back as empty strings from GetAttribute, never null.
			_JID = new JabberID (itemNode.GetAttribute("jid"));
			_name = itemNode.GetAttribute("name");
			_node = itemNode.GetAttribute("node");
		}

		/// <summary>
		/// Obtains and sets the JID of this discovery item
		/// </summary>
		public JabberID JID
		{
			[DebuggerStepThrough]
			get
			{
				return _JID;
			}
			[DebuggerStepThrough]
			set
			{
				_JID = value;
			}
		}

		/// <summary>
		/// Obtains and sets the name of this discovery item
		/// </summary>
		public string Name
		{
			[DebuggerStepThrough]
			get
			{
				return _name;
			}
			[DebuggerStepThrough]
			set
			{
				_name = value;
			}
		}

		/// <summary>
		/// Obtains and sets the node of this discovery item
		/// </summary>
		public string Node
		{
			[DebuggerStepThrough]
			get
			{
				return _node;
			}
			[DebuggerStepThrough]
			set
			{
				_node = value;
			}
		}

		/// <summary>
		/// Returns a base XML skeleton document for the item
		/// </summary>
		public XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument DiscoveryItemXML = new XmlDocument();

				// Supplies the bare item element that GetProperties writes attributes onto.
				DiscoveryItemXML.AppendChild(DiscoveryItemXML.CreateElement ("item"));

				return DiscoveryItemXML;
			}
		}

		#region ICloneable Members

		/// <summary>
		/// Clones an instance of the DiscoveryItem class with the same settings
		/// as this instance.
		/// </summary>
		/// <returns>Returns a cloned version of the DiscoveryItem class.</returns>
		public object Clone()
		{
			// The JID reference is shared, not cloned, so both items point at the same JabberID.
			return new DiscoveryItem(_JID, _name, _node);
		}

		#endregion
	}
}
