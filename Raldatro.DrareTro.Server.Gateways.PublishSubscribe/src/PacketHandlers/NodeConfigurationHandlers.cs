/*
 * Handles the owner-side pub-sub configuration requests: fetching the domain's default node form,
 * fetching an existing node's form, and submitting a new configuration for an existing node. Each
 * handler first requires the To address to be a server JID and the target domain to have
 * EnableConfiguration set; otherwise it replies with an error packet through the server's
 * exception handler. Nodes are found with NodeFactory.LoadNode. A successful submit for a leaf
 * node is written back with NodeFactory.ReconfigureNode and counted in two performance counters.
 * Every handler marks its transaction handled in a finally block, whichever path it leaves by.
 */
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
	[Traceable(TraceLevel.High)]
	public class NodeConfigurationHandlers : PubSubIQHandlerBase
	{
		/// <summary>
		/// Running total of successful reconfigurations.
		/// </summary>
		SafePerformanceCounter _nodesReconfigured;
		SafePerformanceCounter _nodesReconfiguredPerSecond;

		public NodeConfigurationHandlers(PubSubGateway gw) : base (gw)
		{
			// Both counters are looked up by name from the shared pub-sub monitor instance.
			_nodesReconfigured = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Nodes Reconfigured");
			_nodesReconfiguredPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Nodes Reconfigured / Sec");
			// Only the total is zeroed at construction; the per-second counter is left as the
			// monitor returns it.
			_nodesReconfigured.RawValue = 0;
		}

		/* 4.4 Retrieve Node Configuration
		 * <pubsub xmlns='http://jabber.org/protocol/pubsub#owner'>
     *  <default>
     *  <x xmlns='jabber:x:data' type='form'>
     *      <title>Default Node Configuration</title>
     *       <field type='hidden'
     *              var='FORM_TYPE'
    *          ><value>http://jabber.org/protocol/pubsub#node_config</value></field>
    *  ...
		 */
		[HandlesPacketOfType(typeof(DefaultNodeConfigurationFormRequest))]
		public void DefaultNodeConfigurationForm(PacketTransaction pt)
		{
			// The finally block marks the transaction handled on every exit, including the early
			// error returns and any exception thrown below.
			try
			{
				// Requests not addressed to a server JID are rejected as malformed before any cast
				// or lookup.
				if (!pt.Packet.To.IsServerJID())
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceWarning(TRACE_CATEGORY,MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					this.SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.Error));
					return;
				}

				DefaultNodeConfigurationFormRequest defaultNodeConfigRequest = (DefaultNodeConfigurationFormRequest) pt.Packet;
				// When the domain disables configuration, the reply carries a
				// node-not-configurable element in the pubsub errors namespace as the
				// application-specific error.
				if (!this.Gateway.GetDomainConfiguration(defaultNodeConfigRequest.To.ServerJID).EnableConfiguration)
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Configuration Form request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
					System.Xml.XmlDocument doc = new XmlDocument();
					// The XmlDocument here serves only to create the error element.
					XmlElement err = doc.CreateElement("node-not-configurable", "http://jabber.org/protocol/pubsub#errors");
					FeatureNotImplementedPacketException pe = new FeatureNotImplementedPacketException("Node Configuration is not enabled.", pt.Packet, err, PacketExceptionActionTypeEnum.Error);
					this.SessionManager.Server.HandleException(pe);	
					return;
				}


				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Returning Default Node Configuration Data Form to user '{0}', on domain '{1}'", pt.Packet.From, pt.Packet.To);
				// The domain configuration is fetched again here, and the response form comes from
				// CloneAsDataForm on its DefaultNodeConfig.
				DataForm df = Gateway.GetDomainConfiguration(defaultNodeConfigRequest.To.ServerJID).DefaultNodeConfig.CloneAsDataForm();

				DefaultNodeConfigurationFormResponse defaultNodeConfigurationFormResponse = new Raldatro.DrareTro.Core.PublishSubscribe.IQ.DefaultNodeConfigurationFormResponse(defaultNodeConfigRequest, df);
				this.SendAndForget(defaultNodeConfigurationFormResponse);
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}


		[HandlesPacketOfType(typeof(ExistingNodeConfigurationFormRequest))]
		public void ExistingNodeConfigurationForm(PacketTransaction pt)
		{
			try
			{
				if (!pt.Packet.To.IsServerJID())
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					this.SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.Error));
					return;
				}

				ExistingNodeConfigurationFormRequest existingNodeFormConfigurationRequest = (ExistingNodeConfigurationFormRequest) pt.Packet;

				// Checks the domain of the To address's server JID. All three handlers use the
				// same rejection and the same error element.
				if (!this.Gateway.GetDomainConfiguration(existingNodeFormConfigurationRequest.To.ServerJID).EnableConfiguration)
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Configuration Form request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
					System.Xml.XmlDocument doc = new XmlDocument();
					XmlElement err = doc.CreateElement("node-not-configurable", "http://jabber.org/protocol/pubsub#errors");
					FeatureNotImplementedPacketException pe = new FeatureNotImplementedPacketException("Node Configuration is not enabled.", pt.Packet, err, PacketExceptionActionTypeEnum.Error);
					this.SessionManager.Server.HandleException(pe);	
					return;
				}
				//try and find the node.
				string rootDomain = SessionManager.GetRootDomainName(existingNodeFormConfigurationRequest.To.Server);
				string domain = existingNodeFormConfigurationRequest.To.Server;
				// LoadNode throws an ArgumentException for a null or empty node ID, and that
				// exception escapes this handler after the finally block runs. LoadNode also
				// returns null for any ID without a leaf row, which lands in the not-found branch
				// below.
				Node n = NodeFactory.LoadNode(existingNodeFormConfigurationRequest.NodeID, domain);
					
				// Unknown IDs get item-not-found, with the requested ID named in the message.
				if (n==null)
				{
					//no node!
					if( WTrace.TraceEnabled )
						WTrace.TraceInfo(TRACE_CATEGORY,MyType,"Rejecting Node Configuration Form Request from '{0}', due to unknown node ID '{1}' configuration",pt.Packet.From,existingNodeFormConfigurationRequest.NodeID);
					string errorMessage = string.Format("Node ID '{0}' does not exist", existingNodeFormConfigurationRequest.NodeID);
					this.SessionManager.Server.HandleException(new ItemNotFoundPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.Error));
					return;
				}

				//security handling - only an owner of the node, or a global owner, gets its configuration form.
				if (!n.IsJIDOwner(existingNodeFormConfigurationRequest.From) && !PubSubPolicies.IsGlobalOwner(existingNodeFormConfigurationRequest.From, rootDomain, SessionManager))
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Configuration Form request from non-owner '{0}' for node '{1}'", pt.Packet.From, existingNodeFormConfigurationRequest.NodeID);
					// Forbidden is built from the typed request rather than from pt.Packet; after
					// the cast both refer to the same object.
					this.SessionManager.Server.HandleException(new ForbiddenPacketException("You do not have permission to configure the node.", existingNodeFormConfigurationRequest));
					return;
				}

				//node exists, return the data form.
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Returning Existing Node Configuration Data Form to user '{0}', on domain '{1}' for node '{2}'", pt.Packet.From, pt.Packet.To,existingNodeFormConfigurationRequest.NodeID);
				// The owner form is built from the gateway-wide configuration plus the domain
				// configuration for the To address.
				DataForm df = n.GetOwnerConfigurationForm(this.Gateway.Configuration,
					this.Gateway.GetDomainConfiguration(existingNodeFormConfigurationRequest.To));
				ExistingNodeConfigurationFormResponse existingNodeConfigurationFormResponse = new Raldatro.DrareTro.Core.PublishSubscribe.IQ.ExistingNodeConfigurationFormResponse(existingNodeFormConfigurationRequest, df);
				this.SendAndForget(existingNodeConfigurationFormResponse);
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		[HandlesPacketOfType(typeof(ConfigureNodeRequest))]
		public void ConfigureExistingNode(PacketTransaction pt)
		{
			// Checks run in this order: addressing, domain enablement, permission, node existence,
			// then form handling inside Configure. The first failure sends its reply and returns.
			try
			{
				if (!pt.Packet.To.IsServerJID())
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					this.SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.Error));
					return;
				}
				ConfigureNodeRequest configureNodeRequest = (ConfigureNodeRequest) pt.Packet;

				if (!this.Gateway.GetDomainConfiguration(configureNodeRequest.To.ServerJID).EnableConfiguration)
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Configuration Form request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
					System.Xml.XmlDocument doc = new XmlDocument();
					XmlElement err = doc.CreateElement("node-not-configurable", "http://jabber.org/protocol/pubsub#errors");
					FeatureNotImplementedPacketException pe = new FeatureNotImplementedPacketException("Node Configuration is not enabled.", pt.Packet, err, PacketExceptionActionTypeEnum.Error);
					this.SessionManager.Server.HandleException(pe);	
					return;
				}

				// Permission is checked against the root domain before the node is loaded, so an
				// unauthorised user gets forbidden even for an unknown node ID.
				string rootDomain = SessionManager.GetRootDomainName(configureNodeRequest.To.Server);
				string domain = configureNodeRequest.To.Server;

				//security handling - check to see if the user has permission to configure the existing node.
				if (!PubSubPolicies.CanUserConfigureNode(configureNodeRequest.From,rootDomain,SessionManager,false))
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Configuration Form request from '{0}', on domain '{1}' due to security", pt.Packet.From, pt.Packet.To);
					this.SessionManager.Server.HandleException(new ForbiddenPacketException("You do not have permission to configure the node with the specified options.", configureNodeRequest));
					return;
				}

				//try and find the node.
				Node n = NodeFactory.LoadNode(configureNodeRequest.NodeID, domain);
				if (n==null)
				{
					//no node!
					if( WTrace.TraceEnabled )
						WTrace.TraceInfo(TRACE_CATEGORY,MyType,"Rejecting Node Configuration Form Request from '{0}', due to unknown node ID '{1}' configuration",pt.Packet.From,configureNodeRequest.NodeID);
					string errorMessage = string.Format("Node ID '{0}' does not exist", configureNodeRequest.NodeID);
					this.SessionManager.Server.HandleException(new ItemNotFoundPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.Error));
					// This is reached only after the permission check has passed, so only a
					// permitted user learns that an ID does not exist.
					return;
				}

				if(WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Configuring Base Node '{0}' from '{1}'", configureNodeRequest.NodeID, pt.Packet.From);
				// The submitted form is applied with the domain's default form as the original
				// form and the instant-node flag set to false. A non-null return is an error to
				// send back, and in that case nothing is persisted.
				PacketException ex = n.Configure(configureNodeRequest, 
					this.Gateway.Configuration,
					this.Gateway.GetDomainConfiguration(configureNodeRequest.To.ServerJID),
					configureNodeRequest.NodeConfigurationForm,
					this.Gateway.GetDomainConfiguration(configureNodeRequest.To.ServerJID).DefaultNodeConfig, false, this.SessionManager);
				if (ex!=null)
				{
					//got some problem while configuring, respond to client		
					this.SessionManager.Server.HandleException(ex);
					return;
				}
				
				// Only a LeafNode is written back, through ReconfigureNode, which rewrites both
				// its base and leaf rows.
				if(n is LeafNode)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Configuring Leaf Node '{0}' from '{1}'", configureNodeRequest.NodeID, pt.Packet.From);
					NodeFactory.ReconfigureNode((LeafNode)n);
				}

				// The counters move only after Configure has returned no error, whatever the
				// node's type.
				_nodesReconfigured.Increment();
				_nodesReconfiguredPerSecond.Increment();

				//resp the node was configured
				this.SendAndForget(new IQResultResponse((IQSetPacket)pt.Packet));

			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}//end public void ConfigureExistingNode(PacketTransaction pt)
	}




}
