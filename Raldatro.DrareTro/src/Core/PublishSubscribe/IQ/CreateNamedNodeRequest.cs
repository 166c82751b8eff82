/*
 * Builds and parses a pubsub create request for a node with a given id. The parameterless
 * constructor assigns a freshly generated Guid string as the id. The request can carry a
 * DataSubmit configuration form: GetProperties writes it as an x form of type submit inside a
 * configure element, and SetProperties reads it back from there. Every constructor passes
 * CreateNodeResponse as the expected response type.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// 
	/// </summary>
	public class CreateNamedNodeRequest : PubsubIQSetPacketWithNodeBase
	{
		/// <summary>
		/// 
		/// </summary>
		private DataSubmit _nodeConfigurationForm = null;

		/// <summary>
		/// 
		/// </summary>
		public CreateNamedNodeRequest() : base("create", typeof(CreateNodeResponse))
		{
			// A new Guid string is generated per instance, so each default-constructed request
			// names a different node.
			this.NodeID = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// 
		/// </summary>
		public CreateNamedNodeRequest(string nodeID) :  base("create", typeof(CreateNodeResponse))
		{
			this.NodeID = nodeID;
		}

		/// <summary>
		/// 
		/// </summary>
		public CreateNamedNodeRequest(JabberID toJID, string nodeID) : base("create", toJID, typeof(CreateNodeResponse))
		{
			this.NodeID = nodeID;
		}


		/// <summary>
		/// 
		/// </summary>
		public CreateNamedNodeRequest(string nodeID, DataSubmit configurationForm) : base("create", typeof(CreateNodeResponse))
		{
			this.NodeID = nodeID;
			this._nodeConfigurationForm = configurationForm;
		}

		/// <summary>
		/// 
		/// </summary>
		public CreateNamedNodeRequest(JabberID toJID, string nodeID, DataSubmit configurationForm) : base("create", toJID, typeof(CreateNodeResponse))
		{
			this.NodeID = nodeID;
			this._nodeConfigurationForm = configurationForm;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			// The configure element is requested whether or not a form is set; only the x form
			// inside it depends on NodeConfigurationForm.
			XmlElement node = XMLNodeUtilities.GetCreateElement(GetPubSubNode(properties), "configure", "http://jabber.org/protocol/pubsub", true);

			if (NodeConfigurationForm != null)
			{
				XmlElement xForm = XMLNodeUtilities.GetCreateElement(node, "x", "jabber:x:data", true);
				xForm.SetAttribute("type", "submit");

				NodeConfigurationForm.WriteFormToXML(xForm);
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="properties"></param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			// Reset before parsing, so a form from an earlier SetProperties call does not survive
			// when the new XML has none.
			this._nodeConfigurationForm = null;

			XmlElement pubSub = GetPubSubNode(properties);

			//
			// extract the data form, if it is present (information needed
			// only when creating a node with instant configuration)
			//
			int nodeChildNodesCount = pubSub.ChildNodes.Count;
			// Every child of the pubsub element is scanned. If several configure elements each
			// contain a form, the last one read replaces the earlier ones.
			for (int i = 0 ; i < nodeChildNodesCount ; i++)
			{
				XmlNode n = pubSub.ChildNodes[i];

				if (n.NodeType == XmlNodeType.Element &&
					n.Name.Equals("configure") &&
					n.NamespaceURI.Equals("http://jabber.org/protocol/pubsub"))
				{
					XmlElement configureElement = (XmlElement)n;
					// The XmlElement indexer with a local name and namespace returns the first
					// matching child element, or null when there is none.
					XmlElement xformElement = configureElement["x", "jabber:x:data"];
					if (xformElement != null)
					{
						this._nodeConfigurationForm = new DataSubmit();
						this._nodeConfigurationForm.ReadFormFromXML(xformElement);
					}
				}
			}
		}

		/// <summary>
		/// A data form providing the configuration details for the
		/// node being created
		/// </summary>
		public DataSubmit NodeConfigurationForm
		{
			get
			{
				return _nodeConfigurationForm;
			}
			set
			{
				_nodeConfigurationForm = value;
			}
		}
	}
}
