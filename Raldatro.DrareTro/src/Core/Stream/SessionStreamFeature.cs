using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// Specifies ability to add granular permissions to the instant messaging session.
	/// It's not clear what is actually there (for example could allow you to deny file transfer).
	/// </summary>
	public class SessionStreamFeature : StreamFeature
	{
		private const string FRIENDLY_NAME = "IM Session Initiation Feature";
		private const string NODE_NAME = "session";

		public SessionStreamFeature() : base(false, NODE_NAME, FRIENDLY_NAME, new string[] { AuthMechanismsStreamFeature.Name })
		{
		}

		#region StreamFeature Members

		public override bool ContainedInFeatures(StreamFeaturesResponse streamFeatures)
		{
			// A side effect records whether the remote end supports the feature; any session
			// element in the document counts.
			this._supportedAtRemoteEndpoint = streamFeatures.Features.DocumentElement.GetElementsByTagName(NODE_NAME).Count > 0;
			return this._supportedAtRemoteEndpoint;		
		}

		public override void LoadFromFeatures(StreamFeaturesResponse streamFeatures)
		{
			XmlNodeList sessionNodes				= streamFeatures.Features.DocumentElement.GetElementsByTagName(NODE_NAME);
			
			if(sessionNodes.Count == 0)
			{
				throw new FeatureNotFoundInXMLException(this, streamFeatures.Features.OuterXml);
			}
			XmlElement sessionElement				= null;

			// Only the first session element is used, and properties are read from its parent
			// node.
			sessionElement							= (XmlElement)sessionNodes[0];
			this._persistableMode					= PersistableModeEnum.Packet;

			this.SetProperties(sessionElement.ParentNode);
		}

		/// <summary>
		/// The name of the element that defines the stream feature.
		/// </summary>
		public static string Name
		{
			get
			{
				return SessionStreamFeature.NODE_NAME;
			}
		}

		/// <summary>
		/// The XML fragment used to package up this stream feature.
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument skeleton				= new XmlDocument();

				skeleton.AppendChild(skeleton.CreateElement(SessionStreamFeature.NODE_NAME, "urn:ietf:params:xml:ns:xmpp-session"));

				return skeleton;
			}
		}
		#endregion
	}
}
