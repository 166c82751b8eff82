/*
 * Represents the register stream feature, which the remote side advertises with a register
 * element. ContainedInFeatures records whether that element appears anywhere in the received
 * features document. LoadFromFeatures takes the first match and hands its parent to SetProperties
 * in Packet mode. XMLSkeleton builds a fresh document holding a single register element in the
 * iq-register namespace.
 */
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// 
	/// </summary>
	public class OpenRegistrationStreamFeature : StreamFeature
	{
		#region Private Constants
		private const string FRIENDLY_NAME = "Open Registration Stream Feature";
		private const string NODE_NAME = "register";
		#endregion

		/// <summary>
		/// 
		/// </summary>
		public OpenRegistrationStreamFeature()
			: base(false, NODE_NAME, FRIENDLY_NAME, null, 
					new string[] { NonSASLAuthStreamFeature.Name, AuthMechanismsStreamFeature.Name })
		{}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="streamFeatures"></param>
		/// <returns></returns>
		public override bool ContainedInFeatures(StreamFeaturesResponse streamFeatures)
		{
			// GetElementsByTagName matches the qualified name at any depth and ignores the
			// namespace, so any element named register counts as support.
			_supportedAtRemoteEndpoint = (streamFeatures.Features.DocumentElement.GetElementsByTagName(NODE_NAME).Count > 0);
			return _supportedAtRemoteEndpoint;			
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="streamFeatures"></param>
		public override void LoadFromFeatures(StreamFeaturesResponse streamFeatures)
		{
			XmlNodeList features = streamFeatures.Features.DocumentElement.GetElementsByTagName(NODE_NAME);
			if (features.Count == 0)
			{
				// A missing register element is reported with the full features XML for diagnosis.
				throw new FeatureNotFoundInXMLException(this, streamFeatures.Features.OuterXml);
			}
			
			XmlElement elem = null;
			elem = (XmlElement)features[0];

			// The mode is set before SetProperties so that parsing runs in Packet mode; the parent
			// node is passed because the element is read from its container.
			this._persistableMode = PersistableModeEnum.Packet;
			//now call SetProperties to actually extract the data
			this.SetProperties(elem.ParentNode);
		}

		/// <summary>
		/// 
		/// </summary>
        public static string Name
		{
			get { return OpenRegistrationStreamFeature.NODE_NAME; }
		}

		/// <summary>
		/// 
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument d = new XmlDocument();
				// A new document is built on every access, so callers can modify the result
				// without affecting later reads.
				d.AppendChild(d.CreateElement(NODE_NAME, "http://jabber.org/features/iq-register"));
				return d;
			}
		}
	}
}
