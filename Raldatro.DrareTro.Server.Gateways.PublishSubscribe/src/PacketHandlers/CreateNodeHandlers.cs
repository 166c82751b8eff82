/*
 * Handles publish-subscribe IQ requests that create nodes, with one handler for instant nodes and
 * one for named nodes, each tied to a packet type by its attribute. Each handler runs its checks
 * in a fixed order: the packet must be addressed to a server JID, a domain configuration flag must
 * allow creation, the sender must not be a global outcast, and named requests also need a
 * non-empty node ID that is unused on the domain. The first failing check sends an error back to
 * the sender through the server's exception handler and returns without creating anything. A
 * passing request goes to NodeFactory, updates the performance counters fetched in the
 * constructor, and sends a CreateNodeResponse. On every path, including early returns and
 * exceptions, a finally block marks the transaction handled.
 */
namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
	using System;

	using Raldatro.Trace;
	using Raldatro.DrareTro;
	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Core.Extensions;
	using Raldatro.DrareTro.Core.Extensions.Data;
	using Raldatro.DrareTro.Core.Extensions.Data.Forms;
	using Raldatro.DrareTro.Core.PublishSubscribe;
	using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
	using Raldatro.DrareTro.Server.ServerCore;
	using Raldatro.DrareTro.Server.ServerCore.Gateways;
	using Raldatro.DrareTro.Server.Gateways.PublishSubscribe;
	using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
	using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;
	using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;

	[Traceable( TraceLevel.Verbose)]
	public class CreateNodeHandlers : PubSubIQHandlerBase
	{
		/// <summary>
		/// Counters come in pairs, a running total and a per-second rate, for all nodes, instant,
		/// named, leaf and collection nodes.
		/// </summary>
		private Raldatro.DrareTro.Base.SafePerformanceCounter _totalNodesCreated;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _totalNodesCreatedPerSecond;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _instantNodesCreated;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _instantNodesCreatedPerSecond;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _namedNodesCreated;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _namedNodesCreatedPerSecond;
		
		private Raldatro.DrareTro.Base.SafePerformanceCounter _leafNodesCreated;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _leafNodesCreatedPerSecond;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _collectionNodesCreated;
		private Raldatro.DrareTro.Base.SafePerformanceCounter _collectionNodesCreatedPerSecond;

		/// <summary>
		/// Counters are looked up by exact name in the shared PubSubPerformanceMonitors instance.
		/// Only the five total counters are reset to zero here; the per-second counters keep
		/// whatever value they had.
		/// </summary>
		public CreateNodeHandlers( PubSubGateway gw) : base( gw)
		{
			this._totalNodesCreated = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Nodes Created");
			this._totalNodesCreatedPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Nodes Created / Sec");
			this._instantNodesCreated = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Instant Nodes Created");
			this._instantNodesCreatedPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Instant Nodes Created / Sec");
			this._namedNodesCreated = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Names Nodes Created");
			this._namedNodesCreatedPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Names Nodes Created / Sec");
			this._leafNodesCreated = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Leaf Nodes Created");
			this._leafNodesCreatedPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Leaf Nodes Created / Sec");
			this._collectionNodesCreated = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Collection Nodes Created");
			this._collectionNodesCreatedPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter( "Collection Nodes Created / Sec");

			this._totalNodesCreated.RawValue = 0;
			this._instantNodesCreated.RawValue = 0;
			this._namedNodesCreated.RawValue = 0;
			this._leafNodesCreated.RawValue = 0;
			this._collectionNodesCreated.RawValue = 0;
		}

		
		/// <summary>
		/// Serves CreateInstantNodeRequest packets. The node ID is not supplied by the requester;
		/// it is read from the created node and returned in the response.
		/// </summary>
		[ HandlesPacketOfTypeAttribute( typeof( CreateInstantNodeRequest))]
		public void CreateInstantNodeRequestHandler( PacketTransaction pt)
		{
			try
			{
				// Any addressee that is not a server JID is rejected with a JID-malformed error
				// and no node is created.
				if( !pt.Packet.To.IsServerJID())
				{
					if( WTrace.TraceEnabled)
					{
						WTrace.TraceInfo( TRACE_CATEGORY, this.MyType, "Invalidly addressed IQ sent to {0} from {1}" , pt.Packet.To, pt.Packet.From);
					}
					
					SessionManager.Server.HandleException( 
						new JIDMalformedPacketException( 
						"IQ Requests must be addressed to a bare JID",
						pt.Packet,
						PacketExceptionActionTypeEnum.SendBackToSender));

					// Returning inside the try still runs the finally, so the transaction is
					// marked handled after the error is passed on.
					return;
				}

				// Check if instant node creation is allowed on the domain.
				if( !Gateway.GetDomainConfiguration( pt.Packet.To).InstantNodesEnabled)
				{
					if( WTrace.TraceEnabled)
					{
						WTrace.TraceInfo( TRACE_CATEGORY, this.MyType, "Rejecting Create Instant Node request from '{0}', due to domain '{1}' configuration", 
							pt.Packet.From, pt.Packet.To);
					}

					SessionManager.Server.HandleException(
						new NotAcceptablePacketException(
							"Instant Nodes are not enabled on this domain.",
						     pt.Packet,
						     PacketExceptionActionTypeEnum.SendBackToSender));

					return;
				}

				// Now create the node.
				CreateInstantNodeRequest cInstantNodeReq = ( CreateInstantNodeRequest)pt.Packet;

				//Global outcasts may NOT create nodes.
				string StrRootDomainName = SessionManager.GetRootDomainName( cInstantNodeReq.To.Server);
				// Outcast status is checked against the root domain derived from the target
				// server, not the server name itself.
				if( PubSubPolicies.IsGlobalOutcast( 
							cInstantNodeReq.From, StrRootDomainName, base.SessionManager))	
				{
					if( WTrace.TraceEnabled)
					{
						WTrace.TraceInfo( TRACE_CATEGORY, this.MyType, "Rejecting Create Instant Node request from Global Outcast '{0}', on domain '{1}'",
							pt.Packet.From, pt.Packet.To);
					}

					SessionManager.Server.HandleException( 
						new NotAuthorizedPacketException( 
						"Global Outcasts may not created nodes.",
						pt.Packet,
						PacketExceptionActionTypeEnum.SendBackToSender));

					return;
				}
				
				if( WTrace.TraceEnabled)
				{
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "Creating Instant Node on domain '{0}' by user '{1}'" , cInstantNodeReq.To, cInstantNodeReq.From);
				}
	
				// The domain configuration passed here is looked up by the target's ServerJID,
				// while the enablement check above used the full To address.
				Node CreatedNode = NodeFactory.CreateDefaultInstantNode( cInstantNodeReq, 
					cInstantNodeReq.From, 
					Gateway.Configuration, 
					Gateway.GetDomainConfiguration( cInstantNodeReq.To.ServerJID),
					SessionManager);

				// Publish Node Creation Metrics...
				_totalNodesCreated.Increment();
				// Metrics change only after the factory returns; if it throws, no counter moves
				// and no response is sent, though the finally still runs.
				_totalNodesCreatedPerSecond.Increment();
				_instantNodesCreated.Increment();
				_instantNodesCreatedPerSecond.Increment();
				// Each node is counted as exactly one of leaf or collection, decided by
				// IsLeafNode.
				if( CreatedNode.IsLeafNode)
				{
					_leafNodesCreated.Increment();
					_leafNodesCreatedPerSecond.Increment();
				}
				else
				{
					_collectionNodesCreated.Increment();
					_collectionNodesCreatedPerSecond.Increment();
				}				

				
				// Send Response
				CreateNodeResponse cnr = new CreateNodeResponse( 
					cInstantNodeReq, 
					CreatedNode.NodeID);
				
				// The response carries the server-assigned NodeID so the requester learns the new
				// node's identifier.
				base.SendAndForget( cnr);
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Serves CreateNamedNodeRequest packets, where the requester supplies the node ID and may
		/// attach a configuration form.
		/// </summary>
		[ HandlesPacketOfTypeAttribute( typeof( CreateNamedNodeRequest))]
		public void CreateNamedNodeRequestHandler( PacketTransaction pt)
		{
			try
			{
				if( !pt.Packet.To.IsServerJID())
				{
					if( WTrace.TraceEnabled)
					{
						WTrace.TraceWarning( TRACE_CATEGORY, this.MyType, "Invalidly addressed IQ sent to {0} from {1}" , pt.Packet.To, pt.Packet.From);
					}
					
					SessionManager.Server.HandleException( 
						new JIDMalformedPacketException( 
						"IQ Requests must be addressed to a bare JID",
						pt.Packet,
						PacketExceptionActionTypeEnum.SendBackToSender));

					return;
				}

				// Check if node creation is allowed.
				PublishSubscribeDomainConfig domainConfig = Gateway.GetDomainConfiguration( pt.Packet.To);
				// Unlike the instant handler, this uses NodeCreationEnabled and answers with
				// feature-not-implemented rather than not-acceptable.
				if( !domainConfig.NodeCreationEnabled)
				{
					if( WTrace.TraceEnabled)
					{
						WTrace.TraceInfo( TRACE_CATEGORY, this.MyType, "Rejecting Create Named Node request from '{0}', due to domain '{1}' configuration", 
							pt.Packet.From, pt.Packet.To);
					}

					SessionManager.Server.HandleException(
						new FeatureNotImplementedPacketException(
							"Node Creation is not not enabled on this domain.",
							pt.Packet,
							PacketExceptionActionTypeEnum.SendBackToSender));

					return;
				}

				// Now create the node.
				CreateNamedNodeRequest cNamedNodeReq = ( CreateNamedNodeRequest)pt.Packet;

				//Global outcasts may NOT create nodes.
				string StrRootDomainName = SessionManager.GetRootDomainName( cNamedNodeReq.To.Server);
				// The full server name scopes ID uniqueness, while the root domain above scopes
				// the outcast check; the same ID may therefore exist on two different server
				// names.
				string strDomainName = cNamedNodeReq.To.Server;

				if( PubSubPolicies.IsGlobalOutcast( 
					cNamedNodeReq.From, StrRootDomainName, base.SessionManager))	
				{
					if( WTrace.TraceEnabled)
					{
						WTrace.TraceInfo( TRACE_CATEGORY, this.MyType, "Rejecting Create Named Node request from Global Outcast '{0}', on domain '{1}'",
							pt.Packet.From, pt.Packet.To);
					}

					SessionManager.Server.HandleException( 
						new NotAuthorizedPacketException( 
							"Global Outcasts may not created nodes.",
							pt.Packet,
							PacketExceptionActionTypeEnum.SendBackToSender));

					return;
				}
				
				// Check node id specified
				if( cNamedNodeReq.NodeID == null || cNamedNodeReq.NodeID.Equals(string.Empty)==true)
				{					
					// Both null and empty IDs get a bad-request error; a whitespace-only ID is not
					// caught by this test.
					SessionManager.Server.HandleException(
						new BadRequestPacketException(
							"Node ID is required.",
							pt.Packet,
							PacketExceptionActionTypeEnum.SendBackToSender));

					return;
				}

				// Check that the node ID is unique
				if( NodeFactory.NodeIDExists( cNamedNodeReq.NodeID, strDomainName))
				{
					// A conflict error names both the duplicate ID and the domain it collides in.
					string strMessage = string.Format( "Node ID '{0}' already exists for domain '{1}'.", cNamedNodeReq.NodeID, strDomainName);

					SessionManager.Server.HandleException(
						new ConflictPacketException(
						         strMessage,
								 pt.Packet,
							     PacketExceptionActionTypeEnum.SendBackToSender));

					return;
				}				
				
				// Starts as null; both branches below assign it before the metrics use it.
				Node CreatedNode = null;

				if( cNamedNodeReq.NodeConfigurationForm == null)
				{
					if( WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "Creating Default Named Node '{0}' on domain '{1}' by user '{2}'" , 
							cNamedNodeReq.NodeID, cNamedNodeReq.To, cNamedNodeReq.From);
					}

					// Without a form, a leaf node is built from the gateway and domain defaults
					// alone.
					CreatedNode = NodeFactory.CreateLeafNode( 
										cNamedNodeReq, 
										cNamedNodeReq.From, 
										Gateway.Configuration, 
										domainConfig,
										SessionManager,
										cNamedNodeReq.NodeID);	
				}
				else 
				{
					if( WTrace.TraceEnabled)
					{
						WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "Creating Configured Named Node '{0}' on domain '{1}' by user '{2}'" , 
							cNamedNodeReq.NodeID, cNamedNodeReq.To, cNamedNodeReq.From);
					}

					// With a form, the domain's DefaultNodeConfig is passed to the factory
					// alongside the submitted form.
					DataForm defaultNodeConfig = Gateway.GetDomainConfiguration( cNamedNodeReq.To.ServerJID).DefaultNodeConfig;

					CreatedNode = NodeFactory.CreateLeafNode( 
								cNamedNodeReq, 
								cNamedNodeReq.From, 
								Gateway.Configuration, 
								domainConfig,
								SessionManager,
								cNamedNodeReq.NodeID,
								cNamedNodeReq.NodeConfigurationForm,
								defaultNodeConfig);	
				}

				// Publish Node Creation Metrics...
				_totalNodesCreated.Increment();
				_totalNodesCreatedPerSecond.Increment();
				// Named requests move the named counters where the instant handler moves the
				// instant ones; both branches above call CreateLeafNode, yet IsLeafNode still
				// decides the leaf or collection pair.
				_namedNodesCreated.Increment();
				_namedNodesCreatedPerSecond.Increment();
				if( CreatedNode.IsLeafNode)
				{
					_leafNodesCreated.Increment();
					_leafNodesCreatedPerSecond.Increment();
				}
				else
				{
					_collectionNodesCreated.Increment();
					_collectionNodesCreatedPerSecond.Increment();
				}

				// Send Response
				CreateNodeResponse cnr = new CreateNodeResponse( cNamedNodeReq);
				// Unlike the instant handler, no NodeID is given to the constructor, and
				// ClearNodeID is called on the response before it is sent.
				cnr.ClearNodeID();

				base.SendAndForget( cnr);
			}
			finally
			{
				// Runs on every exit, including each early error return above.
				pt.SetHandledTrueAllowFalse();
			}
		}
	}
}
