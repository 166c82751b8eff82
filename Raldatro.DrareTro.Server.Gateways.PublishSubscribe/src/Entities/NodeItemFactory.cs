/*
 * Static helpers that move a leaf node's items between PubSubItemCollection objects and the
 * NodeContents data layer, always keyed by the node's LeafNodeRecID. Loading reads rows through an
 * IDataReader, turns each row into a NodeItem and disposes the reader in a finally block. Deleting
 * removes every row of the node or rows by item id. Persisting serializes the item with
 * NodeItem.ConvertToString and stores it with one of three publisher identities. No state is kept
 * between calls apart from the type handle used for tracing.
 */
using System;
using System.Data;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.PublishSubscribe;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	

	[Traceable(TraceLevel.Warning)]
	public class NodeItemFactory
	{
        /// <summary>
        /// Passed to every trace call so each message is tagged with this class as its source.
        /// </summary>
        private static Type _myType = typeof(NodeItemFactory);
        public const string TRACE_CATEGORY = "PubSub IQ";

		public static PubSubItemCollection LoadItems(LeafNode n, int maxItems)
		{
			PubSubItemCollection items = new PubSubItemCollection();
            IDataReader rdr = null;
            // A positive maxItems asks the data layer for at most that many rows (maxItems 5 gives
            // the limited read); zero or a negative value takes the other branch and loads every
            // stored item of the node.
            if (maxItems > 0)
            {
                if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Loading '{0}' Items for from node '{1}'", maxItems, n.NodeID);
                rdr = NodeContents.ReadNodeContentsByLeafNodeID(n.LeafNodeRecID, maxItems);
            }
            else
            {
                if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Loading all available items for from node '{0}'", n.NodeID);
                rdr = NodeContents.ReadNodeContentsByLeafNodeID(n.LeafNodeRecID);
            }

            try
            {
                // A reader that comes back already closed is skipped, so the caller gets an empty
                // collection instead of an error.
                if (!rdr.IsClosed)
                {
                    while (rdr.Read())
                    {
                        NodeItem item = NodeItem.CreateFromDataReader(rdr);
			            items.Add(item);
                    }
                }
                return items;
            }
            finally
            {
				// Runs before the method returns and also when CreateFromDataReader throws, so the
				// reader is released on every path.
				rdr.Dispose();
            }
        } 

		public static PubSubItemCollection LoadItems(LeafNode n, System.Collections.ObjectModel.Collection<string> specificItems)
		{
			PubSubItemCollection items = new PubSubItemCollection();
            IDataReader rdr = null;
            // One query per requested id: an empty list returns an empty collection without
            // touching the data layer, an id with no stored row adds nothing, and a repeated id is
            // queried again and its rows added again.
            foreach (string item in specificItems)
            {
                if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Loading Items '{0}' for from node '{1}'", item, n.NodeID);
                rdr = NodeContents.ReadNodeContentByLeafNodeItemID(n.LeafNodeRecID, item);

                try
                {
                    if (!rdr.IsClosed)
                    {
                        while (rdr.Read())
                        {
                            NodeItem nodeItem = NodeItem.CreateFromDataReader(rdr);
			                items.Add(nodeItem);
                        }
                    }
                }
                finally
                {
				    // Each reader is disposed before the next id is queried, so at most one is
				    // open at a time.
				    rdr.Dispose();
                }
            }
            return items;
        } 
        
		public static void DeleteAllNodeItems(LeafNode n)
		{
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Deleting All Node Items for node '{0}'", n.NodeID);
            NodeContents.DeleteNodeContentsByLeafNode(n.LeafNodeRecID);
		} 
        
		public static void DeleteItem(LeafNode n, System.Collections.ArrayList specificItems)
		{
            foreach (string item in specificItems)
            {
                if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Deleting Node Item '{0}' from node '{1}'", item, n.NodeID);
                NodeContents.DeleteNodeContentByLeafNodeItemID(n.LeafNodeRecID, item);
            }
        } 
        
		public static void PersistItem(LeafNode n, PubSubItem item, Affiliation publishingAffiliate)
		{
            string tempXML = NodeItem.ConvertToString(item);
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Persisting Item '{0}' for node '{1}' published by affiliate '{2}'", item.ItemID, n.NodeID, publishingAffiliate.Affiliate.JID);
            // The affiliation's record id is stored, the subscription id is -1 and the jid is
            // empty; the stored length is the character count of the serialized string.
            NodeContents.CreateNodeContent(n.LeafNodeRecID, item.ItemID, publishingAffiliate.AffiliationRecID, -1, string.Empty, tempXML.Length, tempXML);
        }

		public static void PersistItem(LeafNode n, PubSubItem item, Subscription publishingSubscription)
		{
            string tempXML = NodeItem.ConvertToString(item);
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Persisting Item '{0}' for node '{1}' published by subscriber '{2}'", item.ItemID, n.NodeID, publishingSubscription.JID);
            // Mirror of the affiliate overload: the subscription's record id is stored and the
            // affiliation id is -1.
            NodeContents.CreateNodeContent(n.LeafNodeRecID, item.ItemID, -1, publishingSubscription.SubscriptionRecID, string.Empty, tempXML.Length, tempXML);
        }

		public static void PersistItem(LeafNode n, PubSubItem item, JabberID jid)
		{
            string tempXML = NodeItem.ConvertToString(item);
            if (WTrace.TraceEnabled) WTrace.TraceVerbose(TRACE_CATEGORY, _myType, "Persisting Item '{0}' for node '{1}' published by user '{2}'", item.ItemID, n.NodeID, jid);
            NodeContents.CreateNodeContent(
                n.LeafNodeRecID, 
                item.ItemID, 
                -1, -1, //Either of these values being unassigned means that jid values gets set.
                jid.ToString(), 
                tempXML.Length, 
                tempXML);
        }
	}
}
