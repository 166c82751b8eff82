/*
 * Asks a PubSub service for the default configuration form of a node type, which defaults to
 * LeafNode. GetProperties writes the node type as a "type" attribute on the configure element
 * after the base has written the XML. SetProperties reads it back through
 * Enumerations.ParseAsNodeType. MatchesXML accepts XML only if the base matches and that attribute
 * is present.
 */
using System.Xml;

using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// This request queries the PubSub service for the default node configuration form
	/// for a given node type.
	/// </summary>
	public class DefaultNodeConfigurationFormRequest : NodeConfigurationFormRequestBase
	{
		PubSubNodeTypesEnum _nodeType;

		#region Constructors
		public DefaultNodeConfigurationFormRequest() : base(typeof(DefaultNodeConfigurationFormResponse))
		{
			_nodeType = PubSubNodeTypesEnum.LeafNode;
		}
		public DefaultNodeConfigurationFormRequest(JabberID toJID, PubSubNodeTypesEnum typeOfNode)
			: base(typeof(DefaultNodeConfigurationFormResponse), toJID)
		{
			_nodeType = PubSubNodeTypesEnum.LeafNode;
			_nodeType = typeOfNode;
		}
		#endregion

		#region Packet Implementation
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
			// This runs after the base call so the attribute is set on XML the base has already
			// written. The enum is turned into its string form by Enumerations.NodeTypeAsString.
			this.GetConfigureNode(properties).SetAttribute("type", Enumerations.NodeTypeAsString(this.NodeType));
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			if(!base.MatchesXML(XML))
				return false;

			// Only the presence of the attribute is checked. Any value passes here and is parsed
			// later in SetProperties.
			return this.GetConfigureNode(XML).HasAttribute("type");
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			// Replaces the node type given at construction with the one read from the XML.
			this.NodeType = Enumerations.ParseAsNodeType(this.GetConfigureNode(properties).GetAttribute("type"));
		}
		#endregion

		public PubSubNodeTypesEnum NodeType
		{
			get { return _nodeType; }
			set { _nodeType = value; }
		}
	}
}
