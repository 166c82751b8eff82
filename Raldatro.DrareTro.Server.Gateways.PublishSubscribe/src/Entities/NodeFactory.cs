/*
 * Stores pub-sub nodes and loads them from storage through the static Nodes data class. Creating a
 * node writes a base node row, then a leaf row keyed by the base row's ID, then an owner
 * affiliation. Reconfiguring a node rewrites those same rows from the node's current properties.
 * New nodes take the built-in defaults and the domain's default configuration form first, and may
 * then take a client-submitted form on top. Lookup goes through a leaf-node read, so LoadNode only
 * ever yields LeafNode instances.
 */
using System;
using System.Data;
using Raldatro.DrareTro.Base;
using PacketException = Raldatro.DrareTro.Base.PacketException;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;

using Raldatro.DrareTro.Core.PublishSubscribe;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	public class NodeFactory
	{
		#region static methods

		/// <summary>
		/// Picks the leaf or the collection delete by the node's runtime type; both delete by
		/// BaseNodeRecID.
		/// </summary>
		public static void DeleteNode(Node n)
		{
			// The subscribers are read before their rows go with the node, so it can still tell them.
			SubscriptionCollection subscribers = n.Subscriptions;
			if(n is LeafNode)
				Nodes.DeleteLeafNodeByBaseNodeID(n.BaseNodeRecID);
			else
				Nodes.DeleteCollectionNodeByBaseNodeID(n.BaseNodeRecID);
		}

		/// <summary>
		/// Writes the base fields and then the leaf fields. The node must have at least one owner,
		/// because Owners[0] supplies the stored owner JID and indexing fails otherwise.
		/// </summary>
		public static void ReconfigureNode(LeafNode n)
		{
			Nodes.UpdateBaseNode(n.BaseNodeRecID, 
				n.NodeID, 
				n.Domain, 
				n.PublicationModelID, 
				n.SubscriptionModelID, 
				n.Owners[0].JabberIDNoResource, 
				-1, 
				n.Name, 
				n.Language, 
				n.Description, 
				n.NotifyConfig, 
				n.NotifyDelete, 
				n.NotifyRetract, 
				n.PresenceBasedDelivery, 
				n.SendItemSubscribe, 
				n.AllowSubscriptions, 
				n.MaxItems, 
				n.MaxPayloadSizeInBytes);

			Nodes.UpdateLeafNode(n.LeafNodeRecID,  
				n.BaseNodeRecID,  
				n.PersistItems,  
				n.DeliverPayloads,
				n.NodeDataType,
				n.PayloadXSLT);
		}

		/// <summary>
		/// Updates only the base node row; the same Owners[0] requirement applies.
		/// </summary>
		public static void ReconfigureNode(CollectionNode n)
		{
			
			Nodes.UpdateBaseNode(
				n.BaseNodeRecID, 
				n.NodeID, 
				n.Domain, 
				n.PublicationModelID, 
				n.SubscriptionModelID, 
				n.Owners[0].JabberIDNoResource, 
				-1, 
				n.Name, 
				n.Language, 
				n.Description, 
				n.NotifyConfig, 
				n.NotifyDelete, 
				n.NotifyRetract, 
				n.PresenceBasedDelivery, 
				n.SendItemSubscribe, 
				n.AllowSubscriptions, 
				n.MaxItems, 
				n.MaxPayloadSizeInBytes);
		}

		/// <summary>
		/// Returns true when the reader is open and yields at least one row. The using block
		/// disposes the reader on every path, including the early return.
		/// </summary>
		public static bool NodeIDExists(string nodeID, string domainName)
		{
			using (IDataReader dr = Nodes.ReadBaseNodeByNodeDomain(nodeID,domainName))
			{
				if (!dr.IsClosed)
					if (dr.Read())
						return true;
				return false;
			}
		}

		/// <summary>
		/// Both arguments must be non-null and non-empty, or an argument exception is thrown.
		/// Returns null when the leaf read comes back closed or with no row; otherwise the base and
		/// leaf fields are filled from the same first row.
		/// </summary>
		public static Node LoadNode(string nodeID, string rootDomain)
		{
			if (nodeID == null)
				throw new ArgumentNullException("nodeID");
			if (nodeID.Equals(string.Empty))
				throw new ArgumentException("nodeID");
			if (rootDomain == null)
				throw new ArgumentNullException("domain");
			if (rootDomain.Equals(string.Empty))
				throw new ArgumentException("domain");

			LeafNode n = new LeafNode(rootDomain);

			using (IDataReader dr = Nodes.ReadLeafNodeByNodeDomain(nodeID, rootDomain))
				if (!dr.IsClosed && dr.Read())
				{
					n.ConfigureBaseNodeFromDataReader(dr);
					n.ConfigureLeafNodeFromDataReader(dr);
				}
				else
					return null;

			return n;
		}

		public static Node CreateDefaultInstantNode(Packet createRequest, 
			JabberID ownerJID,
			PublishSubscribeGatewayConfig config,
			PublishSubscribeDomainConfig domainConfig,
			SessionManager sm)
		{
			// A fresh GUID string becomes the instant node's ID, so the caller supplies none.
			string generatedNodeID = Guid.NewGuid().ToString();
			return CreateLeafNodeInternal(createRequest, 
				ownerJID, 
				config,
				domainConfig,
				sm,
				generatedNodeID,
				true,
				null,
				null);
		}

		public static Node CreateLeafNode(Packet createRequest, 
			JabberID ownerJID,
			PublishSubscribeGatewayConfig config,
			PublishSubscribeDomainConfig domainConfig,
			SessionManager sm,
			string nodeID)
		{
			// Null or empty IDs are rejected here, because the internal builder does no such
			// check.
			if(nodeID == null || nodeID.Equals(string.Empty))
				throw new ArgumentException("nodeID");
			return CreateLeafNodeInternal(createRequest, 
				ownerJID, 
				config,
				domainConfig,
				sm,
				nodeID,
				false,
				null,
				null);
		}


		public static Node CreateLeafNode(Packet createRequest, 
			JabberID ownerJID,
			PublishSubscribeGatewayConfig config,
			PublishSubscribeDomainConfig domainConfig,
			SessionManager sm,
			string nodeID,
			DataSubmit configurationForm,
			DataForm originalForm)
		{
			if(nodeID == null || nodeID.Equals(string.Empty))
				throw new ArgumentException("nodeID");
			return CreateLeafNodeInternal(createRequest, 
				ownerJID, 
				config,
				domainConfig,
				sm,
				nodeID,
				false,
				configurationForm,
				originalForm);
		}

		private static Node CreateLeafNodeInternal(Packet createRequest, 
			JabberID ownerJID,
			PublishSubscribeGatewayConfig config,
			PublishSubscribeDomainConfig domainConfig,
			SessionManager sm,
			string nodeID,
			bool instantNode,
			DataSubmit configurationForm,
			DataForm originalForm)
		{
			// The owner is stored by bare JID, and the node lives on the server part of the
			// request's To address.
			JabberID jidNoResource = ownerJID.BareJID;
			string domain = createRequest.To.Server;
			LeafNode n = new LeafNode(domain);
			n.NodeID = nodeID;

			//create base node record.
			Affiliate own = AffiliateFactory.GetCreateAffiliate(jidNoResource);
			SetDefaults(createRequest, n, config,domainConfig,sm,instantNode);
			// The client form is applied only when both it and the original form are given;
			// otherwise the node keeps the values set by SetDefaults.
			if (configurationForm!=null && originalForm!=null)
				n.Configure(createRequest,
					config, 
					domainConfig, 
					configurationForm, 
					originalForm,
                    false, 
					sm);
			
			int baseNodeRecID = Nodes.CreateBaseNode(n.NodeID, 
				domain, 
				n.PublicationModelID, 
				n.SubscriptionModelID, 
				jidNoResource.ToString(), 
				-1, 
				n.Name, 
				n.Language, 
				n.Description, 
				n.NotifyConfig, 
				n.NotifyDelete, 
				n.NotifyRetract, 
				n.PresenceBasedDelivery, 
				n.SendItemSubscribe,
				n.AllowSubscriptions,
				n.MaxItems, 
				n.MaxPayloadSizeInBytes);

			// The base row's ID must be set before the leaf row and the owner affiliation are
			// created, because both reference it.
			n.BaseNodeRecID = baseNodeRecID;

			//create leaf node record.
			int leafNodeRecID = Nodes.CreateLeafNode(n.BaseNodeRecID, 
				n.PersistItems,
				n.DeliverPayloads,
				n.NodeDataType,
				n.PayloadXSLT);

			n.LeafNodeRecID = leafNodeRecID;

			//Affiliate this user with the node

			//Owner
			AffiliationFactory.CreateAffiliationForNode(baseNodeRecID, own, PubSubNodeAffiliationsEnum.Owner);

			return n;
		}

		/// <summary>
		/// Built-in defaults are applied first. The domain's DefaultNodeConfig is then submitted
		/// against itself, so its values override them. Returns the same node instance.
		/// </summary>
		public static Node SetDefaults(Packet createRequest, Node n,
			PublishSubscribeGatewayConfig config,
			PublishSubscribeDomainConfig domainConfig,
			SessionManager sm,
			bool instantNode)
		{
			n.SetDefaults();
			DataForm defaultForm = domainConfig.DefaultNodeConfig;
			n.Configure(createRequest, 
				config, 
				domainConfig,
				defaultForm.CreateSubmitForm(), 
				defaultForm,
				instantNode, 
				sm);
			return n;
		}
		#endregion
	}
}
