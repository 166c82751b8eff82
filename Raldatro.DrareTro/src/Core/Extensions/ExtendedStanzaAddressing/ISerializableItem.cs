/*
 * Contract for cloneable items that carry an element name and exchange their properties with an
 * XmlElement.
 */
using System;
using System.Xml;

namespace Raldatro.DrareTro.Core.Extensions.ExtendedStanzaAddressing
{
	public interface ISerializableItem : ICloneable
	{
        string ElementName { get;set;} 
		void GetProperties(XmlElement properties);
		void SetProperties(XmlElement properties);
	}
}
