/*
 * Represents one disco#info feature by its var string. GetProperties appends a feature element to
 * the child named "query" of the node it receives, so that child must already exist. SetProperties
 * expects the feature element itself and reads its var attribute.
 */
using System;
using System.Xml;
using System.Diagnostics;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Disco
{
	public class DiscoveryInfoFeature : IPersistable, ICloneable
	{
		private string _var;
		
		public object Clone() {return new DiscoveryInfoFeature(_var);}

		public void GetProperties(XmlNode properties)
		{
			XmlElement featureElement = properties.OwnerDocument.CreateElement("feature", "http://jabber.org/protocol/disco#info");
			XMLNodeUtilities.SetAttribute(featureElement, "var", _var);
			properties["query"].AppendChild(featureElement);
		}

		public void SetProperties(XmlNode properties)
		{
			XmlElement propertiesElement = (XmlElement)properties;
			_var = propertiesElement.GetAttribute("var");
		}

		public DiscoveryInfoFeature() {}

		public DiscoveryInfoFeature(string VAR){_var = VAR;}

		public string VAR
		{
			[DebuggerStepThrough]
			set{_var = value;}
			[DebuggerStepThrough]
			get{return _var;}
		}

		public XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("feature"));
				return doc;
			}
		}
	}
}
