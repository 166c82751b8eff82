using System;
using System.Collections.Generic;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Stream;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// The SASL mechanisms stream feature: the mechanisms a server offers, and those a client may use.
	/// </summary>
	public class AuthMechanismsStreamFeature : StreamFeature
	{
		private const string CHILD_NODE_NAME = "mechanism";
		private const string FRIENDLY_NAME = "SASL Authentication Stream Feature";
		private const string NODE_NAME = "mechanisms";
		private AuthMechanisms _clientMechanisms = new AuthMechanisms();
		private List<string> _mechanisms = new List<string>();

		public AuthMechanismsStreamFeature() : base(true, NODE_NAME, FRIENDLY_NAME)
		{
		}

		public static AuthMechanismsStreamFeature CreateFromStreamFeatures(StreamFeaturesResponse features)
		{
			AuthMechanismsStreamFeature feature = new AuthMechanismsStreamFeature();
			// LoadFromFeatures throws FeatureNotFoundInXMLException when mechanisms is absent, so
			// this check comes first. Without it, an empty feature is returned.
			if (feature.ContainedInFeatures(features))
				feature.LoadFromFeatures(features);
			return feature;
		}

		public override bool ContainedInFeatures(StreamFeaturesResponse streamFeatures)
		{
			// This check also records whether the remote end offers SASL. It matches a mechanisms
			// element at any depth, by name and SASL namespace.
			_supportedAtRemoteEndpoint = streamFeatures.Features.GetElementsByTagName(NODE_NAME, RegisteredXMPPNamespaces.SASL).Count > 0;
			return _supportedAtRemoteEndpoint;
		}

		public override void LoadFromFeatures(StreamFeaturesResponse streamFeatures)
		{
			XmlNodeList featureRoot = streamFeatures.Features.GetElementsByTagName(NODE_NAME, RegisteredXMPPNamespaces.SASL);
			if (featureRoot.Count == 0)
				throw new FeatureNotFoundInXMLException(this, streamFeatures.Features.OuterXml);
			_persistableMode = PersistableModeEnum.Packet;
			// Passes the parent because SetProperties indexes Properties[NODE_NAME] to reach the
			// mechanisms element.
			SetProperties(featureRoot[0].ParentNode);
		}

		public override void GetProperties(XmlNode Properties)
		{
			base.GetProperties(Properties);
			foreach (string mechanism in _mechanisms)
			{
				// Mechanisms are appended in list order. The Properties[NODE_NAME] lookup is by
				// name only.
				XmlElement childNode = Properties[NODE_NAME].OwnerDocument.CreateElement(CHILD_NODE_NAME, RegisteredXMPPNamespaces.SASL);
				childNode.InnerText = mechanism;
				Properties[NODE_NAME].AppendChild(childNode);
			}
		}

		public override void SetProperties(XmlNode Properties)
		{
			base.SetProperties(Properties);
			// Cleared first so that a reparse replaces the offered list instead of extending it.
			_mechanisms.Clear();
			// GetElementsByTagName without a namespace matches any descendant named mechanism.
			foreach (XmlNode mechanismNode in Properties[NODE_NAME].GetElementsByTagName(CHILD_NODE_NAME))
				_mechanisms.Add(mechanismNode.InnerText);
		}

		protected override void OnClone(StreamFeature newInstance)
		{
			// The clone receives this instance's client mechanisms. This method does not copy the
			// offered list.
			base.OnClone(newInstance);
			((AuthMechanismsStreamFeature)newInstance)._clientMechanisms = _clientMechanisms;
		}

		public AuthMechanisms ClientMechanisms
		{
			get { return _clientMechanisms; }
		}

		public List<string> Mechanisms
		{
			get { return _mechanisms; }
		}

		/// <summary>
		/// Declared static and new so the name can be read without an instance. It hides the base
		/// member.
		/// </summary>
		public static new string Name
		{
			get { return NODE_NAME; }
		}

		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement(NODE_NAME, RegisteredXMPPNamespaces.SASL));
				return doc;
			}
		}
	}
}
