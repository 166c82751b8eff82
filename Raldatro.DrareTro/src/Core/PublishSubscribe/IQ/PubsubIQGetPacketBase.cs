/*
 * Base for pubsub IQ get packets whose pubsub element holds one named child, such as items. Each
 * constructor records that child's name and namespace and passes the same namespace to the base
 * constructor along with the name pubsub; the pubsub namespace and IQResultResponse are the
 * defaults. GetProperties ensures the child exists, and GetPubSubNode and GetCustomNode look up
 * the pubsub element and the child. MatchesXML rejects documents that lack the child. Derived
 * classes use these lookups to read and write their own attributes.
 */
using System;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Base;
using System.Xml;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	public abstract class PubsubIQGetPacketBase : IQGetPacket
	{
		/// <summary>
		/// Both fields are fixed by the constructors; the properties below have no setters.
		/// </summary>
		private string _subNodeName;
		private string _subNodeNamespace;


		public PubsubIQGetPacketBase(string customPubSubNode)
			: base("http://jabber.org/protocol/pubsub", "pubsub", typeof(IQResultResponse))
		{
			_subNodeNamespace = "http://jabber.org/protocol/pubsub";
			_subNodeName = customPubSubNode;
		}

		public PubsubIQGetPacketBase(string customPubSubNode, JabberID toJID)
			: base("http://jabber.org/protocol/pubsub", "pubsub", typeof(IQResultResponse), toJID)
		{
			_subNodeNamespace = "http://jabber.org/protocol/pubsub";
			_subNodeName = customPubSubNode;
		}

		public PubsubIQGetPacketBase(string customPubSubNode, string customNodeNamespace)
			: base(customNodeNamespace, "pubsub", typeof(IQResultResponse))
		{
			_subNodeNamespace = "http://jabber.org/protocol/pubsub";
			_subNodeName = customPubSubNode;
			// Overrides the default assigned above, so with a custom namespace N both the pubsub
			// element and its child are looked up in N.
			_subNodeNamespace = customNodeNamespace;
		}

		public PubsubIQGetPacketBase(string customPubSubNode, System.Type responsePacketType)
			: base("http://jabber.org/protocol/pubsub", "pubsub", responsePacketType)
		{
			_subNodeNamespace = "http://jabber.org/protocol/pubsub";
			_subNodeName = customPubSubNode;
		}

		public PubsubIQGetPacketBase(string customPubSubNode, JabberID toJID, System.Type responsePacketType)
			: base("http://jabber.org/protocol/pubsub", "pubsub", responsePacketType, toJID)
		{
			_subNodeNamespace = "http://jabber.org/protocol/pubsub";
			_subNodeName = customPubSubNode;
		}

		public PubsubIQGetPacketBase(string customPubSubNode, string customNodeNamespace, JabberID toJID)
			: base(customNodeNamespace, "pubsub", typeof(IQResultResponse), toJID)
		{
			_subNodeNamespace = "http://jabber.org/protocol/pubsub";
			_subNodeName = customPubSubNode;
			_subNodeNamespace = customNodeNamespace;
		}

		public PubsubIQGetPacketBase(string customPubSubNode, string customNodeNamespace, System.Type responsePacketType)
			: base(customNodeNamespace, "pubsub", responsePacketType)
		{
			_subNodeNamespace = "http://jabber.org/protocol/pubsub";
			_subNodeName = customPubSubNode;
			_subNodeNamespace = customNodeNamespace;
		}

		public PubsubIQGetPacketBase(string customPubSubNode, string customNodeNamespace, JabberID toJID, System.Type responsePacketType)
			: base(customNodeNamespace, "pubsub", responsePacketType, toJID)
		{
			_subNodeNamespace = "http://jabber.org/protocol/pubsub";
			_subNodeName = customPubSubNode;
			_subNodeNamespace = customNodeNamespace;
		}

		/// <summary>
		/// Returns the xml element that contains the nodeID, items elements, etc...
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		public XmlElement GetCustomNode(XmlNode properties)
		{
			XmlElement x_pubsub_node =
				this.GetPubSubNode(properties);

			// The two-argument indexer returns the first child with that local name and namespace,
			// or null when there is none.
			XmlElement x_items_node =
				x_pubsub_node[this.SubNodeName, SubNodeNamespace];

			return x_items_node;
		}

		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties(properties);
			XmlElement x_pub_sub_node =
				GetPubSubNode(properties);

			// Derived overrides call this first and then index the child under pubsub directly, so
			// the child must exist once this returns.
			XmlElement x_item_node =
				XMLNodeUtilities.GetCreateElement(x_pub_sub_node, SubNodeName, this.SubNodeNamespace, true);
		}

		/// <summary>
		/// Returns the pubsub xml element
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		public XmlElement GetPubSubNode(System.Xml.XmlNode properties)
		{
			// If properties is an XmlDocument, "iq" matches its root element. A missing pubsub
			// element gives null, and a missing iq element makes the second lookup throw.
			XmlElement x_pub_sub_node =
				properties["iq"]["pubsub", this.SubNodeNamespace];

			return x_pub_sub_node;
		}

		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			if(base.MatchesXML(XML) == false)
				return false;

			// Packets that share the pubsub wrapper but carry a different child fail here.
			if(this.GetPubSubNode(XML)[this.SubNodeName, this.SubNodeNamespace]==null)
				return false;

			return true;
		}

		public override void SetProperties(System.Xml.XmlNode properties)
		{
			// Only forwards to the base; each derived class reads its own child through
			// GetCustomNode or GetPubSubNode.
			base.SetProperties(properties);
		}

		public string SubNodeName
		{
			get
			{
				return _subNodeName;
			}
		}

		public string SubNodeNamespace
		{
			get
			{
				return _subNodeNamespace;
			}
		}
	}
}
