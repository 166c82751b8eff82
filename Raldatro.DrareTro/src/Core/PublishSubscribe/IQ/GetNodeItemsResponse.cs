using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// Result carrying the items of a pubsub node.
	/// </summary>
	public class GetNodeItemsResponse : PubSubIQResultPacketWithNodeBase
	{
		private PubSubItemCollection _items = new PubSubItemCollection();
		private string _subscriptionID = string.Empty;

		public GetNodeItemsResponse() : base(PublishSubscribeNamespaces.PubSub, "items")
		{
		}

		/// <summary>
		/// items must not be null, because its NodeId is read here.
		/// </summary>
		public GetNodeItemsResponse(PubSubItemCollection items) : this()
		{
			_items = items;
			// NodeID is copied only when the collection carries one, so an empty NodeId leaves the
			// base value as it was.
			if (!string.IsNullOrEmpty(items.NodeId))
			{
				NodeID = items.NodeId;
			}
		}

		public GetNodeItemsResponse(GetNodeItemsRequest request, PubSubItemCollection items) : base(request)
		{
			// The collection is stored by reference, so later changes to it show up in this
			// response.
			_items = items;
			_subscriptionID = request.SubscriptionId;
		}

		public PubSubItemCollection Items
		{
			get { return _items; }
		}

		public string SubscriptionId
		{
			get { return _subscriptionID; }
			set { _subscriptionID = value; }
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			XmlElement itemsNode = GetCustomNode(properties);
			XMLNodeUtilities.SetAttribute(itemsNode, "subid", _subscriptionID);
			_items.GetProperties(itemsNode);
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			XmlElement itemsNode = GetCustomNode(properties);
			// A missing subid attribute reads as an empty string, which matches the field's
			// default.
			_subscriptionID = itemsNode.GetAttribute("subid");
			_items.SetProperties(GetPubSubNode(properties));
		}
	}
}
