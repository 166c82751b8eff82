using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// The starttls stream feature; a required child marks TLS as mandatory.
	/// </summary>
	public class StartTLSStreamFeature : StreamFeature
	{
		private const string FRIENDLY_NAME = "StartTLS Stream Feature";
		private const string NODE_NAME = "starttls";

		public StartTLSStreamFeature() : base(true, NODE_NAME, FRIENDLY_NAME)
		{
		}

		public override bool ContainedInFeatures(StreamFeaturesResponse streamFeatures)
		{
			_supportedAtRemoteEndpoint = streamFeatures.Features.GetElementsByTagName(NODE_NAME, RegisteredXMPPNamespaces.TLS).Count > 0;
			return _supportedAtRemoteEndpoint;
		}

		public override void LoadFromFeatures(StreamFeaturesResponse streamFeatures)
		{
			XmlNodeList featureRoot = streamFeatures.Features.GetElementsByTagName(NODE_NAME, RegisteredXMPPNamespaces.TLS);
			if (featureRoot.Count == 0)
				throw new FeatureNotFoundInXMLException(this, streamFeatures.Features.OuterXml);
			_persistableMode = PersistableModeEnum.Packet;
			SetProperties(featureRoot[0].ParentNode);
		}

		public override void GetProperties(XmlNode Properties)
		{
			base.GetProperties(Properties);
			if (_required)
				Properties[NODE_NAME].AppendChild(Properties[NODE_NAME].OwnerDocument.CreateElement("required", RegisteredXMPPNamespaces.TLS));
		}

		public override void SetProperties(XmlNode Properties)
		{
			base.SetProperties(Properties);
			if (_persistableMode == PersistableModeEnum.Packet)
				_required = Properties[NODE_NAME]["required"] != null;
		}

		public static new string Name
		{
			get { return NODE_NAME; }
		}

		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement(NODE_NAME, RegisteredXMPPNamespaces.TLS));
				return doc;
			}
		}
	}
}
