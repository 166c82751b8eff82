using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration
{
	/// <summary>
	/// Per-domain settings for the publish/subscribe component. All feature flags start true, and
	/// each flag is written to and read from an attribute of the component's configuration element.
	/// </summary>
	public class PublishSubscribeDomainConfig : ComponentDomainConfigBase
	{
		public const string ELEMENT_NAME = "PublishSubscribe";
		 
		/// <summary>
		/// Each embedded form is read once per type load and kept as a string. Every instance then
		/// parses its own DataForm from that string, so instances never share a form object.
		/// </summary>
		private static string _defaultNodeConfigForm = (Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration.PublishSubscribeDefaultNodeConfig.xml", typeof(PublishSubscribeDomainConfig).Assembly));
		private static string _defaultNodeMetadataForm = (Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration.PublishSubscribeDefaultNodeMetadata.xml", typeof(PublishSubscribeDomainConfig).Assembly));
		private static string _defaultNodeSubscriptionForm = (Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration.PublishSubscribeDefaultSubscriptionOptions.xml", typeof(PublishSubscribeDomainConfig).Assembly));
		
		private DataForm _defaultNodeConfig;
		private DataForm _defaultNodeMetaData;
		private DataForm _defaultNodeSubscriptionOptions;
		private bool _enableConfiguration = true;
		private bool _enableInstantNodes = true;
		private bool _enableNodeCreation = true;
		private bool _enableMultipleSubscriptions = true;
		private bool _enableNodeMetaData = true;
		private bool _enableNodeDeletion = true;
		
		
		private bool _enableAffiliationRetrieval = true;
		private bool _enablePersistantNodeItems = true;
		private bool _enableItemRetraction = true;

		/// <summary>
		/// The component name passed to the base here matches ELEMENT_NAME. The three default forms
		/// are loaded at once, so the DataForm getters never return null on a new instance.
		/// </summary>
		public PublishSubscribeDomainConfig() : base("PublishSubscribe", "Raldatro.DrareTro.Server.Gateways.PublishSubscribe.dll")
		{
			this._defaultNodeConfig = new DataForm();
			this._defaultNodeConfig.LoadXML(_defaultNodeConfigForm);

			this._defaultNodeMetaData = new DataForm();
            this._defaultNodeMetaData.LoadXML(_defaultNodeMetadataForm);

			this._defaultNodeSubscriptionOptions = new DataForm();
			this._defaultNodeSubscriptionOptions.LoadXML(_defaultNodeSubscriptionForm);
		}

		/// <summary>
		/// Returns whether a subscriber is allowed to 'sign-up' for
		/// more than once (for differnet node collections).  A value
		/// of true means that a user can subscribe more than once - a value
		/// of false means that a user can only subscribe once to one
		/// collection to one of its descendents.
		/// </summary>
		public bool MultipleSubscriptionsEnabled
		{
			get { return this._enableMultipleSubscriptions; }
			set { this._enableMultipleSubscriptions = value; }
		}

		/// <summary>
		/// Returns whether instant nodes are enabled.  An instant node
		/// is a node with an empty string as a name.  The DrareTro server
		/// will generate a node-id for the newly created node, and return
		/// the id to the client.  A value of true means that instant nodes
		/// are enabled, and a value of false means that client creation
		/// of nodes without names is not allowed.
		/// </summary>
		public bool InstantNodesEnabled
		{
			get { return this._enableInstantNodes; }
			set { this._enableInstantNodes = value; }
		}

		/// <summary>
		/// Returns whether a node, once created, can be deleted.  A value
		/// of false means that to delete a node the server would have to
		/// be shut down and an SQL query used to manually delete the node.
		/// A value of true means that a user with sufficient privilege can
		/// delete a node at any time.
		/// </summary>
		public bool NodeDeletionEnabled
		{
			get { return this._enableNodeDeletion; }
			set { this._enableNodeDeletion = value; }
		}

		/// <summary>
		/// Returns whether a user can create more nodes in the hierarchy
		/// using the PubSub component.  A value of true means that a user
		/// can create new nodes to extend the collaboration hierarchy.
		/// </summary>
		public bool NodeCreationEnabled
		{
			get { return this._enableNodeCreation; }
			set { this._enableNodeCreation = value; }
		}

		/// <summary>
		/// Returns whether a user can retrieve a JForm containing the
		/// relevant meta-data about a node.  A value of true means that
		/// the user can retrieve a JForm containing the metadata for a
		/// particular node.  
		/// </summary>
		public bool NodeMetaDataEnabled
		{
			get { return this._enableNodeMetaData; }
			set { this._enableNodeMetaData = value; }
		}

		/// <summary>
		/// Returns whether a user can retrieve a JForm containing the 
		/// configuration of a particular node.  This configuration form
		/// includes flags such as 'collection', 'max_items', and such
		/// </summary>
		public bool EnableConfiguration
		{
			get { return this._enableConfiguration; }
			set { this._enableConfiguration = value; }
		}


		/// <summary>
		/// Returns whether a user can retrieve a list of users and other
		/// entities currently affiliated with this node. 
		/// <see cref="Affiliation" />
		/// </summary>
		public bool EnableAffiliationRetrieval
		{
			get { return this._enableAffiliationRetrieval; }
			set { this._enableAffiliationRetrieval = value; }
		}

		/// <summary>
		/// Returns whether PubSub node items are persisted within the
		/// DrareTro server, or just broadcasted to those subscribed to
		/// receive notification events.  A value of true means that the
		/// PubSub component's node items are persisted, a value of false
		/// means that node items are simply transient.
		/// </summary>

		public bool EnablePersistantNodeItems
		{
			get { return this._enablePersistantNodeItems; }
			set { this._enablePersistantNodeItems = value; }
		}

		/// <summary>
		/// Returns whether a user can retract a single node item, or
		/// delete all node items contained in a collection.  A value
		/// of true means that only the user (or server administrator)
		/// who created the node can retract node items, and a value of
		/// false means that no user can retract node items.
		/// </summary>

		public bool EnableItemRetraction
		{
			get { return this._enableItemRetraction; }
			set { this._enableItemRetraction = value; }
		}
		
		/// <summary>
		/// The setter rejects null so that OnGetProperties and other users of this form can rely on
		/// it being present.
		/// </summary>
		public DataForm DefaultNodeConfig
		{
			get { return this._defaultNodeConfig; }
			set 
			{
				if (value == null) throw new ArgumentNullException("value");
				this._defaultNodeConfig = value; 
			}
		}

		public DataForm DefaultNodeMetaData
		{
			get { return this._defaultNodeMetaData; }
			set 
			{
				if (value == null) throw new ArgumentNullException("value");
				this._defaultNodeMetaData = value;
			}
		}

		public DataForm DefaultSubscriptionOptions
		{
			get { return this._defaultNodeSubscriptionOptions; }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				this._defaultNodeSubscriptionOptions = value;
			}
		}

		/// <summary>
		/// Writes each flag as a bool string ("True"/"False") and then the default node
		/// configuration form. Only the node configuration form is written. The metadata and
		/// subscription option forms are not saved here.
		/// </summary>
		protected override void OnGetProperties(System.Xml.XmlElement ele)
		{
			ele.SetAttribute("enableconfiguration", this._enableConfiguration.ToString());
			ele.SetAttribute("enableinstantnodes",  this._enableInstantNodes.ToString());
			ele.SetAttribute("enablenodecreation",  this._enableNodeCreation.ToString());
			ele.SetAttribute("enablemultiplesubscriptions",  this._enableMultipleSubscriptions.ToString());
			ele.SetAttribute("enablenodemetadata",	    this._enableNodeMetaData.ToString());
			ele.SetAttribute("enablenodedeletion",      this._enableNodeDeletion.ToString());
			
			
			ele.SetAttribute("enableaffiliationretrieval", this._enableAffiliationRetrieval.ToString());
			ele.SetAttribute("enablepersistantnodeitems", this._enablePersistantNodeItems.ToString());
			ele.SetAttribute("enableitemretraction", this._enableItemRetraction.ToString());

			// The final true argument means that the defaultnodeconfig element and its
			// jabber:x:data "x" child are created when they are missing, so the form always has a
			// container to write into.
			XmlElement defaultConfigEle = XMLNodeUtilities.GetCreateElement(ele, "defaultnodeconfig", string.Empty, true);
            XMLNodeUtilities.GetCreateElement(defaultConfigEle, "x", "jabber:x:data", true);

			this._defaultNodeConfig.GetProperties(defaultConfigEle);
		}

		/// <summary>
		/// Only attributes that are present overwrite a flag. A flag that is absent keeps its
		/// current value, which is true on a new instance.
		/// </summary>
		protected override void OnSetProperties(System.Xml.XmlElement ele)
		{
            // The false argument here differs from the writer, which passes true. The ChildNodes
            // check below relies on this call returning an element.
            XmlElement defaultConfigEle = XMLNodeUtilities.GetCreateElement(ele, "defaultnodeconfig", string.Empty, false);

			if (ele.HasAttribute("enableconfiguration")) 
				this._enableConfiguration = XMLNodeUtilities.GetBooleanAttribute(ele, "enableconfiguration");
			if (ele.HasAttribute("enableinstantnodes")	) 
				this._enableInstantNodes = XMLNodeUtilities.GetBooleanAttribute(ele, "enableinstantnodes");
			if (ele.HasAttribute("enablenodecreation")  ) 
				this._enableNodeCreation = XMLNodeUtilities.GetBooleanAttribute(ele, "enablenodecreation");
			if (ele.HasAttribute("enablemultiplesubscriptions") ) 
				this._enableMultipleSubscriptions = XMLNodeUtilities.GetBooleanAttribute(ele, "enablemultiplesubscriptions");
			if (ele.HasAttribute("enablenodemetadata")  ) 
				this._enableNodeMetaData = XMLNodeUtilities.GetBooleanAttribute(ele, "enablenodemetadata");
			if (ele.HasAttribute("enablenodedeletion")  ) 
				this._enableNodeDeletion = XMLNodeUtilities.GetBooleanAttribute(ele, "enablenodedeletion");


			if (ele.HasAttribute("enableaffiliationretrieval") ) 
				this._enableAffiliationRetrieval = XMLNodeUtilities.GetBooleanAttribute(ele, "enableaffiliationretrieval");
			if (ele.HasAttribute("enablepersistantnodeitems") ) 
				this._enablePersistantNodeItems = XMLNodeUtilities.GetBooleanAttribute(ele, "enablepersistantnodeitems");
			if (ele.HasAttribute("enableitemretraction") ) 
				this._enableItemRetraction			= XMLNodeUtilities.GetBooleanAttribute(ele, "enableitemretraction");

			// An empty defaultnodeconfig element resets the form to the embedded default instead
			// of keeping whatever form this instance held before.
			if (defaultConfigEle.ChildNodes.Count == 0)
			{
				this._defaultNodeConfig = new DataForm();
				this._defaultNodeConfig.LoadXML(_defaultNodeConfigForm);
			}
			else
			{
				this._defaultNodeConfig.SetProperties(defaultConfigEle);
			}
		}

		/// <summary>
		/// Gives a config with every flag true and the embedded default forms loaded.
		/// </summary>
		public static PublishSubscribeDomainConfig GetDefaultConfig()
		{
			return new PublishSubscribeDomainConfig();
		}
	}
}
