/*
 * Builds and reads a pubsub unsubscribe request. The constructors set the node, the subscribing
 * JID and an optional subscription id. GetProperties writes the JID and id as jid and subid
 * attributes on the custom element after the base class writes the packet. SetProperties reads
 * them back.
 */
using System;
using System.Xml;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// Summary description for NodeUnSubscribeRequest.
	/// </summary>
	public class NodeUnSubscribeRequest : PubsubIQSetPacketWithNodeBase
	{
		JabberID _jid;
		string _subscriptionId;

		public NodeUnSubscribeRequest(): base("unsubscribe")
		{
			// The parameterless constructor leaves _jid null, so GetProperties writes an empty jid
			// attribute until a JID is set.
			_subscriptionId = string.Empty;
		}
		/// <summary>
		///<param name="toJID"></param>
		/// <param name="nodeID"></param>  
		///<param name="subscribingJID"></param> /* may be different from the to or from attribute on iq element*/
		/// </summary>
		public NodeUnSubscribeRequest(JabberID toJID, string nodeID, JabberID subscribingJID) : base("unsubscribe", toJID)
		{
			_subscriptionId = string.Empty;
			// A null subscribing JID is refused here, in the other constructor and in the
			// SubscribingJID setter.
			if (subscribingJID == null)
			{
				throw new ArgumentException("subscribingJID");
			}
			NodeID = nodeID;
			_jid = subscribingJID;

		}
		/// <summary>
		/// 
		///<param name="toJID"></param>
		/// <param name="nodeID"></param>  
		///<param name="subscribingJID"></param> /* may be different from the to or from attribute on iq element*/
		/// <param name="subID"></param>
		/// </summary>
		public NodeUnSubscribeRequest(JabberID toJID, string nodeID, JabberID subscribingJID, string subID) : base("unsubscribe",toJID)
		{
			_subscriptionId = string.Empty;
			if (subscribingJID == null)
			{
				throw new ArgumentException("subscribingJID");
			}
			NodeID = nodeID;
			SubscriptionId = subID;
			_jid = subscribingJID;
		}
		
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
			XmlElement unsubscribe = GetCustomNode(properties);
			
			if (_jid != null)
			{
				unsubscribe.SetAttribute("jid", _jid.ToString());
			}
			else
			{
				unsubscribe.SetAttribute("jid", string.Empty);
			}

			// subid is written only for a non-null, non-empty id, so the default empty id leaves
			// the attribute out.
			if(_subscriptionId != null && !_subscriptionId.Equals(string.Empty))
			{
				unsubscribe.SetAttribute("subid", _subscriptionId);
			}
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);

			XmlElement pubsub = GetPubSubNode(properties);
			XmlElement unsubscribe = GetCustomNode(properties);
            
			if (unsubscribe.HasAttribute("jid"))
			{
				try
				{
					// If parsing throws, the packet is marked non-compliant instead of failing,
					// and _jid keeps its previous value.
					_jid = JabberID.Parse(unsubscribe.GetAttribute("jid"));
				}
				catch(Exception)
				{
					IsCompliant = false;
				}
			}
			else
			{
				// A missing jid attribute clears the JID, even though the setter refuses null.
				_jid = null; 
			}
			// Without a subid attribute the previous subscription id is kept, not reset.
			if(unsubscribe.HasAttribute("subid"))
			{
				_subscriptionId = unsubscribe.GetAttribute("subid");
			}
		}

		public JabberID SubscribingJID 
		{
			get
			{
				return _jid;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentException("jid");
				}
				_jid = value;
			}
		}

		public string SubscriptionId
		{
			get
			{
				return _subscriptionId;
			}
			set
			{
				_subscriptionId = value;
			}
		}
	}
}
