/*
 * Requests one private XML data item from "jabber:iq:private" storage by naming its element and
 * namespace, with PrivateGetResponse given to the base as the response type. GetProperties adds an
 * empty element with that name and namespace to the query. SetProperties reads the name and
 * namespace back from an incoming query. Packets that break the rule of exactly one namespaced
 * child are flagged through IsCompliant and ComplianceFailureMessage.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Private {
    /// <summary>
    /// Request for getting Private XML Data
    /// specified in JEP-49.
    /// </summary>
    public class PrivateGetRequest : IQGetPacket {
        #region Fields

        private string _packageNamespaceURI;
        private string _packageNodeName;

        #endregion Fields

        #region ContructorAndDestructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PrivateGetRequest()
            : base("jabber:iq:private", typeof(PrivateGetResponse)) {
            _packageNodeName = string.Empty;
            _packageNamespaceURI = string.Empty;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="packageName">Package Name</param>
        /// <param name="packageNamespace">Package Namespace</param>
        public PrivateGetRequest(string packageName, string packageNamespace) : base("jabber:iq:private", typeof(PrivateGetResponse)) {
            _packageNodeName = string.Empty;
            _packageNamespaceURI = string.Empty;
           // The arguments are stored without the null check applied by the property setters.
           _packageNodeName = packageName;
           _packageNamespaceURI = packageNamespace;
        }

        #endregion ContructorAndDestructor

        #region Methods

        /// <summary>
        /// Gets a the properties of packet
        /// </summary>
        /// <param name="properties">Properties XmlNode collection</param>
        public override void GetProperties(XmlNode properties) {
            base.GetProperties(properties);
            // The child is written only when both the name and the namespace are non-empty;
            // otherwise the query is sent with no child.
            if(!_packageNodeName.Equals(string.Empty) && !_packageNamespaceURI.Equals(string.Empty)) {
                properties["iq"]["query"].GetCreateElement(_packageNodeName, _packageNamespaceURI, false);
            }
        }

        /// <summary>
        /// Sets the properties of packet
        /// </summary>
        /// <param name="properties">Properties XmlNode collection</param>
        public override void SetProperties(XmlNode properties) {
            base.SetProperties(properties);
            // ChildNodes counts every node type, so text or comment nodes inside the query also
            // count toward the exactly-one rule.
            if(properties["iq"]["query"].ChildNodes.Count == 1) {
                _packageNamespaceURI = properties["iq"]["query"].ChildNodes[0].NamespaceURI;
                _packageNodeName = properties["iq"]["query"].ChildNodes[0].Name;
                // A child with no namespace is still recorded as the package, but the packet is
                // marked non-compliant.
                if(_packageNamespaceURI == string.Empty) {
                    IsCompliant = false;
                    ComplianceFailureMessage = "The child node of a private get request must have a namespace.";
                }
                return;
            }
            // Reached for zero children or several; in that case the package name and namespace
            // keep their earlier values.
            IsCompliant = false;
            ComplianceFailureMessage = "One and only one child node must be present on private storage get request.";
        }

        #endregion Methods

        #region PublicAttributes

        /// <summary>
        /// PackageNamespace
        /// </summary>
        public string PackageNamespaceURI {
            get { return _packageNamespaceURI; }

            set {
                // Null is refused, but an empty string is accepted, and it makes GetProperties
                // omit the child element.
                if(value == null) {
                    throw new ArgumentNullException("Value");
                }

                _packageNamespaceURI = value;
            }
        }

        /// <summary>
        /// PackageName
        /// </summary>
        public string PackageNodeName {
            get { return _packageNodeName; }

            set {
                // As with the namespace, an empty node name passes this check and suppresses the
                // child element in GetProperties.
                if(value == null) {
                    throw new ArgumentNullException("Value");
                }

                _packageNodeName = value;
            }
        }
        #endregion PublicAttributes
    }
}
