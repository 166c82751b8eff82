using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// Resource binding stream feature.
	/// </summary>
	public class ResourceBindStreamFeature : StreamFeature
	{
        /// <summary>
        /// Used as the label of the feature for display.
        /// </summary>
        private const string FRIENDLY_NAME = "Resource Binding Stream Feature";
        private const string NODE_NAME = "bind";
        /// <summary>
        /// This field is not set anywhere here, so it remains null unless other code assigns it.
        /// </summary>
        private string _requestedResource = null;

        public ResourceBindStreamFeature()
            : base(false, NODE_NAME, FRIENDLY_NAME, new string[] { AuthMechanismsStreamFeature.Name })
        {
        }

        public ResourceBindStreamFeature(string requestedResource)
            : this()
        {
            _requestedResource = requestedResource;
        }

        /// <remarks>
        /// Override inherited from <see cref="StreamFeature"/>.
        /// </remarks>
        public override
        bool ContainedInFeatures(StreamFeaturesResponse streamFeatures)
        {
            // The match is by local tag name in any namespace, so any element named bind counts as
            // present.
            _supportedAtRemoteEndpoint =
                (streamFeatures.Features.DocumentElement.GetElementsByTagName(NODE_NAME).Count > 0) ? true : false;
            return _supportedAtRemoteEndpoint;
        }

        /// <summary>
        ///   Build a ResourceBindStreamFeature from the xml
        /// </summary>
        /// <exception cref="FeatureNotFoundInXMLException">
        /// Thrown if bind node does not exist
        /// </exception>
        /// <param name="streamFeatures">The stream features node</param>
        public override
        void LoadFromFeatures(StreamFeaturesResponse streamFeatures)
        {
            XmlNodeList nodeList;

            // Searches the whole features document; only the first bind found is used.
            nodeList = streamFeatures.Features.DocumentElement.GetElementsByTagName(NODE_NAME);
            if (nodeList.Count == 0)
            {
                throw new FeatureNotFoundInXMLException(this, streamFeatures.Features.OuterXml);
            }

            //get the bind node
            XmlElement bindElement = null;
            bindElement = (XmlElement)nodeList[0];

            _persistableMode = PersistableModeEnum.Packet;
            // Properties load from the parent of bind, meaning the features element, not the bind
            // element itself.
            SetProperties(bindElement.ParentNode);
		}

        /// <summary>
        /// Copy method used to produce a deep copy of a <b>ResourceBindStreamFeature</b> instance.
        /// </summary>
		/// <param name="newInstance">
		/// The instance that receives the copied values.
		/// </param>
        protected override void OnClone(StreamFeature newInstance)
        {
            base.OnClone(newInstance);
            
            ResourceBindStreamFeature tempCopy = newInstance as ResourceBindStreamFeature;
            tempCopy._requestedResource = _requestedResource;
        }

        /// <summary>
        /// Name of packet element.
        /// </summary>
        public static string Name
        {
            get { return NODE_NAME; }
        }

        /// <summary>
        /// Gets a read only View of the inner-text of the <b>bind</b> element.
        /// </summary>
        public string RequestedResource
        {
            get { return _requestedResource; }
        }

        /// <remarks>
        /// Overriden from <see cref="StreamFeature.XMLSkeleton"/>.
        /// </remarks>
        public override XmlDocument XMLSkeleton
        {
            get
            {
                // Builds a new document on each read, so callers can change it without touching a
                // shared copy.
                XmlDocument value = null;

				value = new XmlDocument();
				// The element carries the xmpp-bind namespace, so any lookup of it must include
				// that namespace.
				value.AppendChild(value.CreateElement(NODE_NAME, "urn:ietf:params:xml:ns:xmpp-bind"));

				return value;
            }
        }
    }
}
