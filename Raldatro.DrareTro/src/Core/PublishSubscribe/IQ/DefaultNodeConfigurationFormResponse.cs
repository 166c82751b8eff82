/*
 * Response carrying the default configuration form for a publish-subscribe node. It adds a node
 * type that is written to, and read from, the type attribute of the configure element.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ {
	public class DefaultNodeConfigurationFormResponse : NodeConfigurationFormResponseBase {
		private PubSubNodeTypesEnum _nodeType;
		public DefaultNodeConfigurationFormResponse() {
			// LeafNode is the type until a request or parsed XML supplies another one.
			_nodeType = PubSubNodeTypesEnum.LeafNode;
		}

		public DefaultNodeConfigurationFormResponse(DefaultNodeConfigurationFormRequest p, DataForm df)
			: base(p, df) {
			_nodeType = PubSubNodeTypesEnum.LeafNode;
			// Copies the type from the request so the answer describes the same kind of node that
			// was asked about.
			NodeType = p.NodeType;
		}

		//// <summary>
		//// The type of the node
		//// </summary>
		public PubSubNodeTypesEnum NodeType {
			get { return _nodeType; }
			set { _nodeType = value; }
		}

		public override void GetProperties(XmlNode properties) {
			base.GetProperties(properties);
			this.GetConfigureNode(properties).SetAttribute("type", Enumerations.NodeTypeAsString(this.NodeType));
		}

		public override bool MatchesXML(XmlDocument XML) {
			// Besides the base checks, the configure element must carry a type attribute.
			return base.MatchesXML(XML) && GetConfigureNode(XML).HasAttribute("type");
		}

		public override void SetProperties(XmlNode properties) {
			base.SetProperties(properties);
			this.NodeType = Enumerations.ParseAsNodeType(GetConfigureNode(properties).GetAttribute("type"));
		}
	}
}
