/*
 * Configures the file transfer proxy gateway: a title, a description and a collection of
 * listeners, added to the base gateway settings. The constructor fixes the prefix and assembly
 * name and takes the component and config type names from typeof. The title and description are
 * stored as child element text, and the listeners sit under a "listeners" element. As with the
 * other gateway configs, the base class serializes or parses first, then this class handles its
 * own part of the same XML.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore.Gateways.FileTransferProxy;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	public class FileTransferProxyConfig : GatewayConfig
	{
		public const string DEFAULT_TITLE = "DrareTro File Transfer Proxy";
		public const string DEFAULT_DESCRIPTION = "Provides a file transfer proxy for performing file transfers across firewalls and enforcing file transfer policies";
		public const string DEFAULT_PREFIX = "proxy";

		public const string ASSEMBLY_FILE_NAME = "Raldatro.DrareTro.Server.ServerCore.dll";

		private string _title = DEFAULT_TITLE;
		private string _description = DEFAULT_DESCRIPTION;
		private FileTransferListenerConfigCollection _listenerConfigs = new FileTransferListenerConfigCollection();


		/// <summary>
		/// Full type names come from typeof, so they follow any rename of either class.
		/// </summary>
		public FileTransferProxyConfig() : 
			base(DEFAULT_PREFIX, ASSEMBLY_FILE_NAME, typeof(FileTransferProxyComponent).FullName, typeof(FileTransferProxyConfig).FullName)
		{
		}

		public FileTransferListenerConfigCollection Listeners
		{
			get { return _listenerConfigs; }
		}

		public string Title
		{
			get { return _title; }
			set
			{
				// Null is rejected, and SetProperties assigns through this setter, so a null node
				// text during load throws here.
				if (value == null) throw new ArgumentNullException("Value");
				_title = value;
			}
		}

		public string Description
		{
			get { return _description; }
			set
			{
				if (value == null) throw new ArgumentNullException("Value");
				_description = value;
			}
		}

		/// <summary>
		/// Base attributes first, then title, description and listeners on the same element.
		/// </summary>
		public override void AppendProperties(XmlElement element)
		{
			base.AppendProperties (element);
			GetProperties(element);
		}

		public override void SetProperties(string xml)
		{
			base.SetProperties (xml);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);

			SetProperties(doc.DocumentElement);
		}

		public void GetProperties(XmlElement xml)
		{
			XMLNodeUtilities.SetElementText(xml, "title", _title);
			XMLNodeUtilities.SetElementText(xml, "description", this._description);

			XmlElement listenersEle = XMLNodeUtilities.GetCreateElement(xml, "listeners", string.Empty, true);
			_listenerConfigs.GetProperties(listenersEle);
		}

		public void SetProperties(XmlElement xml)
		{
			// Assigned through the properties, not the fields, so the null checks in the setters
			// also apply to loaded values.
			Title = XMLNodeUtilities.GetNodeText(xml["title"]);
			Description = XMLNodeUtilities.GetNodeText(xml["description"]);

			// The collection clears itself and rebuilds from the "listener" elements under this
			// child.
			XmlElement listenersEle = XMLNodeUtilities.GetCreateElement(xml, "listeners", string.Empty, false);
			_listenerConfigs.SetProperties(listenersEle);
		}
	}
}
