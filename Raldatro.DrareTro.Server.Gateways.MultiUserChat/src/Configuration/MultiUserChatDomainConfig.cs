/*
 * Holds per-domain multi-user chat settings: a flag for whether room configuration is enabled,
 * plus two data forms, one for the default room configuration and one for the default owner form.
 * Both forms start from XML skeletons that are read once from embedded resources into static
 * strings and parsed again in each constructor. OnGetProperties writes the flag as an attribute
 * and each form under its own child element, which holds an x element in the jabber:x:data
 * namespace. OnSetProperties reads them back and falls back to the skeleton when a child element
 * is empty.
 */
using System;
using System.Xml;
using System.Data.SqlClient;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration
{
	/// <summary>
	/// Configuration for a single domain
	/// </summary>
	public class MultiUserChatDomainConfig : ComponentDomainConfigBase
	{
		public const string ELEMENT_NAME="MultiUserChat";
		
		/// <summary>
		/// These strings are shared by the type, but each instance parses its own DataForm from
		/// them, so instances never share a form object.
		/// </summary>
		private static string _defaultRoomConfigForm=Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration.MultiUserChatDefaultConfig.xml", typeof(MultiUserChatDomainConfig).Assembly);
		private static string _defaultOwnerConfigForm=Tools.GetXMLSkeleton("Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration.MultiUserChatDefaultOwnerForm.xml", typeof(MultiUserChatDomainConfig).Assembly);
		
		private bool _enableConfiguration=true;
		private DataForm _defaultRoomConfig;	// Default configuration form for the room
		private DataForm _defaultOwnerForm;		// Default Owner form for the room
		
		public MultiUserChatDomainConfig():base("MultiUserChat", "Raldatro.DrareTro.Server.Gateways.MultiUserChat.dll")
		{
			_defaultRoomConfig=new DataForm();
			_defaultRoomConfig.LoadXML(_defaultRoomConfigForm);

			_defaultOwnerForm=new DataForm();
			_defaultOwnerForm.LoadXML(_defaultOwnerConfigForm);
		}

		public bool EnableConfiguration
		{
			get { return _enableConfiguration; }
			set { _enableConfiguration=value; }
		}

		public DataForm DefaultConfig
		{
			get { return _defaultRoomConfig; }
			set 
			{
				// A null form is rejected here because OnGetProperties and OnSetProperties call
				// into both forms without checking.
				if(value==null) throw new ArgumentNullException("value");
				_defaultRoomConfig=value;
			}
		}

		public DataForm DefaultOwnerForm
		{
			get { return _defaultOwnerForm; }
			set
			{
				if(value==null) throw new ArgumentNullException("value");
				_defaultOwnerForm=value;
			}
		}

		protected override void OnGetProperties(XmlElement ele)
		{
			// Set Root Attribute
			ele.SetAttribute("enableconfiguration", _enableConfiguration.ToString());

			// Save default config form
			XmlElement defaultConfigEle=XMLNodeUtilities.GetCreateElement(ele, "defaultconfig", String.Empty, true);
			// The x element is made sure to exist under defaultconfig before the form writes its
			// own properties into that parent.
			XMLNodeUtilities.GetCreateElement(defaultConfigEle, "x", "jabber:x:data", true);
			_defaultRoomConfig.GetProperties(defaultConfigEle);

			// Save default config Owner Form
			XmlElement ownerConfigEle=XMLNodeUtilities.GetCreateElement(ele, "ownerconfig", String.Empty, true);
			XMLNodeUtilities.GetCreateElement(ownerConfigEle, "x", "jabber:x:data", true);
			_defaultOwnerForm.GetProperties(ownerConfigEle);


		}

		protected override void OnSetProperties(XmlElement ele)
		{
			XmlElement defaultConfigEle=XMLNodeUtilities.GetCreateElement(ele, "defaultconfig", String.Empty, false);
			_enableConfiguration=XMLNodeUtilities.GetBooleanAttribute(ele, "enableconfiguration");
			// When defaultconfig has no child nodes, a fresh form is built from the skeleton.
			// Otherwise the form currently held is updated in place, so a form assigned through
			// DefaultConfig is modified rather than replaced.
			if(defaultConfigEle.ChildNodes.Count==0)
			{
				// get default configuration from file
				_defaultRoomConfig=new DataForm();
				_defaultRoomConfig.LoadXML(_defaultRoomConfigForm);
			}
			else
			{
				_defaultRoomConfig.SetProperties(defaultConfigEle);
			}

			// The owner form follows the same rule: an empty ownerconfig element restores the
			// skeleton, and a non-empty one updates the existing form.
			XmlElement ownerFormEle=XMLNodeUtilities.GetCreateElement(ele, "ownerconfig", String.Empty, false);
			if(ownerFormEle.ChildNodes.Count==0)
			{
				_defaultOwnerForm=new DataForm();
				_defaultOwnerForm.LoadXML(_defaultOwnerConfigForm);
			}
			else
			{
				_defaultOwnerForm.SetProperties(ownerFormEle);
			}
		}

		public static MultiUserChatDomainConfig GetDefaultConfig()
		{
			return new MultiUserChatDomainConfig();
		}
	}
}
