using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// Response to a DiscoverNodeMetadataRequest request.
	/// </summary>
	public class DiscoverNodeMetadataResponse : DiscoveryInfoResponse
	{
		/// <summary>
		/// Message node metadata.
		/// </summary>
		private DataResult _nodeMetadata;

		/// <summary>
		/// Creates a new instance of the DiscoverNodeMetadataResponse class.
		/// </summary>
		public DiscoverNodeMetadataResponse():base()
		{
		}

		/// <summary>
		/// Creates a new instance of the DiscoverNodeMetadataResponse class.
		/// </summary>
		/// <param name="originalPacket">The packet sent to generate the
		/// response.</param>
		public DiscoverNodeMetadataResponse(DiscoveryInfoRequest originalPacket):
			base(originalPacket)
		{
		}

		/// <summary>
		/// Obtains the properties of the DiscoverNodeMetadataResponse class
		/// for storage.
		/// </summary>
		/// <param name="properties">XML node to store the properties
		/// in.</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
			// Assumes the base wrote an iq element containing a query element.
			XmlElement queryElement = properties["iq"]["query"];

			// Metadata is optional; when null no data form is written at all.
			if (_nodeMetadata != null)
			{
				// The form is always marked as a result, since this class only answers a request.
				XmlElement formElement = XMLNodeUtilities.GetCreateElement(queryElement, "x", "jabber:x:data", true);
				formElement.SetAttribute("type", "result");
				_nodeMetadata.WriteFormToXML(formElement);
			}
		}

		/// <summary>
		/// Sets the properties of the DiscoverNodeMetadataResponse class
		/// to match the values in the given node.
		/// </summary>
		/// <param name="properties">XML node containing values for the properties of
		/// the DiscoverNodeMetadataResponse class.</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			XmlElement queryElement = properties["iq"]["query"];
			// Looks up x by local name and the jabber:x:data namespace; a missing form leaves any
			// previous metadata in place.
			XmlElement formElement = queryElement["x", "jabber:x:data"];

			if (formElement != null)
			{
				_nodeMetadata = new DataResult();
				_nodeMetadata.ReadFormFromXML(formElement);
			}
		}

		
		/// <summary>
		/// Retrieves or sets meta data about the node.
		/// </summary>
		public DataResult PubSubNodeMetadata
		{
			get
			{
				return _nodeMetadata;
			}
			set
			{
				_nodeMetadata = value;
			}
		}
	}
}
