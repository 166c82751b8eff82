/*
 * Stream feature for the "auth" element in the iq-auth features namespace. It does not require a
 * new stream afterwards, and it lists the auth-mechanisms feature's name as a dependency that
 * IsAvailable checks. ContainedInFeatures records in the base's remote-support flag whether the
 * peer's features document has any element named auth, and returns that flag. LoadFromFeatures
 * demands such an element, sets Packet mode and passes the element's parent to SetProperties.
 * XMLSkeleton builds a new one-element document on every call.
 */
using System;
using System.IO;
using System.Xml;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Core.Stream
{
    public class NonSASLAuthStreamFeature : StreamFeature
    {        
        /// <summary>
        /// The empty exclusions argument leaves the exclusion list empty. The dependency array
        /// makes IsAvailable return false until the auth-mechanisms feature's name is among the
        /// applied features.
        /// </summary>
        public NonSASLAuthStreamFeature()
            : base(false, NODE_NAME, FRIENDLY_NAME, null, new string[] { AuthMechanismsStreamFeature.Name })
        {
        }

        public override Boolean ContainedInFeatures(StreamFeaturesResponse streamFeatures)
        {
            // GetElementsByTagName matches the tag name at any depth and in any namespace, so a
            // nested "auth" element also counts.
            _supportedAtRemoteEndpoint = (streamFeatures.Features.DocumentElement.GetElementsByTagName(NODE_NAME).Count > 0);
            return _supportedAtRemoteEndpoint;
        }

        public override void LoadFromFeatures(StreamFeaturesResponse streamFeatures)
        {
            XmlNodeList authNodes = streamFeatures.Features.DocumentElement.GetElementsByTagName(NODE_NAME);

            if (authNodes.Count == 0)
            {
                // Unlike ContainedInFeatures, a missing element is an error here, and the outer
                // XML is attached to the exception.
                throw new FeatureNotFoundInXMLException(this, streamFeatures.Features.OuterXml);
            }

            XmlElement element = null;
            element = (XmlElement)authNodes[0];
            // Packet mode makes the base SetProperties skip its Clone-only attribute reading.
            _persistableMode = PersistableModeEnum.Packet;
            SetProperties(element.ParentNode);
        }
        
        public static string Name { get {return NODE_NAME;} }
        public override System.Xml.XmlDocument XMLSkeleton
        {
            get
            {
                XmlDocument doc =  new XmlDocument();
                // A fresh document is built on each access, so callers filling it through
                // GetProperties never share a node tree.
                doc.AppendChild( doc.CreateElement( NODE_NAME, "http://jabber.org/features/iq-auth" ));
                return doc;
            }
        }

        const string FRIENDLY_NAME = "Non SASL Auth Stream Feature";
        const string NODE_NAME = "auth";
    }
}
