using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	#region Documentation
	/// <summary>
	/// Represents a PubSub node configuration form response packet for an existing node
	/// </summary>
	#endregion
	public class ExistingNodeConfigurationFormResponse : NodeConfigurationFormResponseBase
	{
		#region Construction
		public ExistingNodeConfigurationFormResponse():base()
		{
			// NodeID starts empty rather than null, so GetProperties writes an empty node
			// attribute.
			this._nodeID = string.Empty;		
		}

		public ExistingNodeConfigurationFormResponse(ExistingNodeConfigurationFormRequest p, DataForm df) : base(p, df)
		{
			// This empty assignment is overwritten at once by the request's node id.
			this._nodeID = string.Empty;
			this.NodeID = p.NodeID;
		}
		#endregion

	
		#region Methods

		/// <summary>
		/// Return an XML document representing the instance data for the type and all child types contained within
		/// </summary>
		public override void GetProperties(XmlNode properties)
		{
			//Call Base Class
			base.GetProperties (properties);
			
			// This runs after the base call, which has created the configure element that this
			// lookup depends on.
			XmlElement configNode = this.GetConfigureNode(properties);
			
			// SetAttribute with a null NodeID would throw, so keep the value non-null.
			configNode.SetAttribute("node", this.NodeID);			
		}

		/// <summary>
		/// Determine whether or not the XML document matches this message type
		/// </summary>
		/// <param name="XML">The XML document to be tested</param>
		/// <returns>True if working, false if not</returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			if(!base.MatchesXML(XML))
			{
				return false;
			}
						
			// Only the presence of the node attribute separates this response from other configure
			// forms; an empty value still matches.
			return (this.GetConfigureNode(XML).HasAttribute("node"));
		}


		/// <summary>
		/// Populates the type with data from an XmlDocument
		/// </summary>
		/// <param name="properties">the XML Document from which to populate the instance</param>
		public override void SetProperties(XmlNode properties)
		{
			//Call Base Class
			base.SetProperties (properties);
						
			XmlElement configNode = this.GetConfigureNode(properties);
			
			// GetAttribute returns an empty string, not null, when the attribute is missing.
			this.NodeID = configNode.GetAttribute("node");	
		}

		#endregion

		#region Declares
		string _nodeID;
		#endregion
		#region Properties
		public string NodeID
		{
			get
			{
				return this._nodeID;
			}
			set
			{
				this._nodeID = value;
			}
		}
		#endregion
	}
}
