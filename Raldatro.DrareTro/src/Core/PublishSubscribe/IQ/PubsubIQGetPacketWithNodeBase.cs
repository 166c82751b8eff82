/*
 * Adds a node ID to the pubsub child element of the base packet. Every constructor seeds NodeID
 * with a fresh GUID string, and the setter rejects null or empty values, so NodeID is never empty.
 * GetProperties writes it as the node attribute after the base has created the child. MatchesXML
 * additionally requires that attribute, and SetProperties reads it back through the setter.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	public abstract class PubsubIQGetPacketWithNodeBase:PubsubIQGetPacketBase
	{
		private string _nodeID;

		public PubsubIQGetPacketWithNodeBase(string customPubSubNode)
			:base(customPubSubNode)
		{
			// The default Guid format is 36 characters of hex digits and hyphens.
			this._nodeID = Guid.NewGuid().ToString();
		}

		public PubsubIQGetPacketWithNodeBase(string customPubSubNode, JabberID toJID)
			: base(customPubSubNode, toJID)
		{
			this._nodeID = Guid.NewGuid().ToString();
		}

		public PubsubIQGetPacketWithNodeBase(string customPubSubNode, string customNodeNamespace)
			: base(customPubSubNode, customNodeNamespace)
		{
			this._nodeID = Guid.NewGuid().ToString();
		}

		public PubsubIQGetPacketWithNodeBase(string customPubSubNode, System.Type responsePacketType)
			: base(customPubSubNode, responsePacketType)
		{
			this._nodeID = Guid.NewGuid().ToString();
		}

		public PubsubIQGetPacketWithNodeBase(string customPubSubNode, JabberID toJID, System.Type responsePacketType)
			: base(customPubSubNode, toJID, responsePacketType)
		{
			this._nodeID = Guid.NewGuid().ToString();
		}

		public PubsubIQGetPacketWithNodeBase(string customPubSubNode, string customNodeNamespace, JabberID toJID)
			: base(customPubSubNode, customNodeNamespace, toJID)
		{
			this._nodeID = Guid.NewGuid().ToString();
		}

		public PubsubIQGetPacketWithNodeBase(string customPubSubNode, string customNodeNamespace, System.Type responsePacketType)
			: base(customPubSubNode,
				customNodeNamespace, responsePacketType)
		{
			this._nodeID = Guid.NewGuid().ToString();
		}

		public PubsubIQGetPacketWithNodeBase(string customPubSubNode, string customNodeNamespace, JabberID toJID, System.Type responsePacketType)
			: base(customPubSubNode, customNodeNamespace, toJID, responsePacketType)
		{
			this._nodeID = Guid.NewGuid().ToString();
		}

		public string NodeID
		{
			get
			{
				return _nodeID;
			}
			set
			{
				if (value == null) { throw new ArgumentNullException("nodeID"); }
				if (value.Equals(string.Empty)) { throw new ArgumentException("nodeID"); }
				_nodeID = value;
			}
		}

		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties(properties);
			// Relies on the base GetProperties having created the child; without it the indexer
			// returns null and SetAttribute throws.
			this.GetPubSubNode(properties)[this.SubNodeName, this.SubNodeNamespace].SetAttribute("node", this.NodeID);
		}

		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			if (base.MatchesXML(XML) == false)
			{
				return false;
			}

			XmlElement x_sub_node =
				this.GetPubSubNode(XML)[this.SubNodeName, this.SubNodeNamespace];

			// A node attribute that is present but empty still counts as a match here.
			return x_sub_node.HasAttribute("node");
		}

		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties(properties);
			// A missing or empty node attribute reads as an empty string, which the NodeID setter
			// rejects with ArgumentException.
			this.NodeID = this.GetPubSubNode(properties)[this.SubNodeName, this.SubNodeNamespace].GetAttribute("node");
		}
	}
}
