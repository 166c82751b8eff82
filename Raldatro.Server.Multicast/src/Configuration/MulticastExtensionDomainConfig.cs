/*
 * Holds the per-domain settings for the multicast component: a set of boolean feature switches and
 * three default data forms. Every switch starts true, so a freshly built instance enables every
 * feature. The three forms start null and can be replaced but never cleared. The base class is
 * given the element name and an assembly file name. GetDefaultConfig builds such an instance with
 * no further changes.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Server.ServerCore.Configuration;

namespace Raldatro.Server.Multicast.Configuration
{

	/// <summary>
	/// Each property reads and writes its backing field directly, so changes apply to this instance
	/// only.
	/// </summary>
	public class MulticastExtensionDomainConfig : ComponentDomainConfigBase
	{
		/// <summary>
		/// Public constant, so other code can name the same XML element that the constructor passes
		/// to the base class.
		/// </summary>
		public const string ELEMENT_NAME = "Multicast";
		/// <summary>
		/// These three forms stay null until first assigned, so readers of the matching properties
		/// must allow for null on a default instance.
		/// </summary>
		private DataForm _defaultNodeConfig;
		private DataForm _defaultNodeMetaData;
		private DataForm _defaultNodeSubscriptionOptions;

		/// <summary>
		/// Every switch defaults to true; turning a feature off takes an explicit set to false.
		/// </summary>
		private bool _enableConfiguration = true;

		private bool _enableInstantNodes = true;
		private bool _enableNodeCreation = true;
		private bool _enableMultipleSubscriptions = true;
		private bool _enableNodeMetaData = true;
		private bool _enableNodeDeletion = true;
		private bool _enableAffiliationRetrieval = true;
		private bool _enablePersistantNodeItems = true;
		private bool _enableItemRetraction = true;

		#region Constructors
		/// <summary>
		/// MulticastExtensionDomainConfig.
		/// </summary>

		public MulticastExtensionDomainConfig() : base( ELEMENT_NAME, "Raldatro.Server.Multicast.dll" )
		{
		}
		#endregion


		#region Public Properties
		/// <summary>
		/// MultipleSubscriptionsEnabled.
		/// </summary>
		public bool MultipleSubscriptionsEnabled
		{
			get { return _enableMultipleSubscriptions; }
			set { _enableMultipleSubscriptions = value; }
		}

		/// <summary>
		/// InstantNodesEnabled.
		/// </summary>
		public bool InstantNodesEnabled
		{
			get { return _enableInstantNodes; }
			set { _enableInstantNodes = value; }
		}

		/// <summary>
		/// NodeDeletionEnabled.
		/// </summary>
		public bool NodeDeletionEnabled
		{
			get { return _enableNodeDeletion; }
			set { _enableNodeDeletion = value; }
		}

		/// <summary>
		/// NodeCreationEnabled.
		/// </summary>
		public bool NodeCreationEnabled
		{
			get { return _enableNodeCreation; }
			set { _enableNodeCreation = value; }
		}

		/// <summary>
		/// NodeMetaDataEnabled.
		/// </summary>
		public bool NodeMetaDataEnabled
		{
			get { return _enableNodeMetaData; }
			set { _enableNodeMetaData = value; }
		}

		/// <summary>
		/// EnableConfiguration.
		/// </summary>
		public bool EnableConfiguration
		{
			get { return _enableConfiguration; }
			set { _enableConfiguration = value; }
		}

		/// <summary>
		/// EnableAffiliationRetrieval.
		/// </summary>
		public bool EnableAffiliationRetrieval
		{
			get { return _enableAffiliationRetrieval; }
			set { _enableAffiliationRetrieval = value; }
		}

		/// <summary>
		/// EnablePersistantNodeItems.
		/// </summary>
		public bool EnablePersistantNodeItems
		{
			get { return _enablePersistantNodeItems; }
			set { _enablePersistantNodeItems = value; }
		}

		/// <summary>
		/// EnableItemRetraction.
		/// </summary>
		public bool EnableItemRetraction
		{
			get { return _enableItemRetraction; }
			set { _enableItemRetraction = value; }
		}

		/// <summary>
		/// DefaultNodeConfig.
		/// </summary>
		public DataForm DefaultNodeConfig
		{
			get { return _defaultNodeConfig; }
			set
			{
				// Null is rejected rather than stored, so once a form is assigned the property can
				// never return null again.
				if ( value == null )
				{
					throw new ArgumentNullException("value");
				}
				_defaultNodeConfig = value;
			}
		}

		/// <summary>
		/// DefaultNodeMetaData.
		/// </summary>
		public DataForm DefaultNodeMetaData
		{
			get { return _defaultNodeMetaData; }
			set
			{
				// Same rule as DefaultNodeConfig: assigning null throws ArgumentNullException and
				// leaves the previous form in place.
				if ( value == null )
				{
					throw new ArgumentNullException("value");
				}
				_defaultNodeMetaData = value;
			}
		}

		/// <summary>
		/// DefaultSubscriptionOptions.
		/// </summary>
		public DataForm DefaultSubscriptionOptions
		{
			get { return _defaultNodeSubscriptionOptions; }
			set
			{
				// Same null rule: a rejected assignment leaves the earlier subscription options
				// unchanged.
				if ( value == null )
				{
					throw new ArgumentNullException("value");
				}
				_defaultNodeSubscriptionOptions = value;
			}
		}
		#endregion


		#region Protected Instance Methods
		/// <summary>
		/// OnGetProperties.
		/// </summary>
		protected override void OnGetProperties( XmlElement ele )
		{
		}

		/// <summary>
		/// OnSetProperties.
		/// </summary>
		protected override void OnSetProperties( XmlElement ele )
		{
		}
		#endregion


		#region Public Static Methods
		/// <summary>
		/// GetDefaultConfig.
		/// </summary>
		public static MulticastExtensionDomainConfig GetDefaultConfig()
		{
			// Each call returns a new instance with every switch true and no forms set, so callers
			// can change it without affecting other callers.
			return new MulticastExtensionDomainConfig();
		}
		#endregion
	}
}
