using System;
using System.Globalization;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// LanguageTranslationExtension delineates an XMPP language extension for
	/// translations upon linguistic tags. This is not for translations
	/// of message bodies -- use the bodies node for that and the CultureInfo
	/// object for language.
	/// </summary>
	public class LanguageTranslationExtension : PacketExtension
	{
		/// <summary>
		/// Specific identifier of the translation request and response.
		/// Client will send GUID to translator for initial request, will then display
		/// and should recieve corresponding GUID in translator response and should
		/// correlate translation responses defined in the same id.
		/// </summary>
		private string _id;

		/// <summary>
		/// Translation extension items. 
		/// from is only necessary to send in requests, servers may discover
		/// langage from other nodes.
		/// </summary>
		private LanguageExtensionTranslationItemCollection _translationItems;

		#region Constructor(s)

		/// <summary>
		/// Default Construcotr
		/// </summary>
		public LanguageTranslationExtension()
		{
			_translationItems = new LanguageExtensionTranslationItemCollection();
			// The "N" format gives 32 hex digits with no hyphens, used to pair a request with its
			// translated response.
			_id = Guid.NewGuid().ToString("N");;
		}

		/// <summary>
		/// Constructor for the translation response being returned 
		/// to the original recipient
		/// </summary>
		/// <param name="translationRequest">Original LanguageTranslationExtension.</param>
		/// <param name="translatedItems">Translated XML that was performed.</param>
		public LanguageTranslationExtension( LanguageTranslationExtension translationRequest, LanguageExtensionTranslationItemCollection translatedItems)
		{
			_translationItems = new LanguageExtensionTranslationItemCollection();
			//id is transfered
			this._id = translationRequest._id;
			
			//import translated items
			this._translationItems.AddRange(translatedItems);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Clone the LanguageTranslationExtension.
		/// </summary>
		/// <returns>Raldatro.DrareTro.Core.Extensions.LanguageTranslationExtension cloned packet</returns>
		public override System.Object Clone()
		{
			LanguageTranslationExtension newPacket = new LanguageTranslationExtension();
			// The clone keeps this packet's id.
			newPacket._id = this._id;
			newPacket._translationItems = this._translationItems.Clone() as LanguageExtensionTranslationItemCollection;

			return newPacket;
		}

		/// <summary>
		/// Determines if the packet is contained within the XML
		/// </summary>
		/// <param name="packetXML">A XmlDocument containing the packet XML</param>
		/// <returns>Whether or not an element matching this definition matches the packetXML</returns>
		public override bool ContainedInXML( XmlDocument packetXML )
		{
			XmlNodeList elements = packetXML.GetElementsByTagName("x", "http://jabber.org/protocol/langtrans");
			// GetElementsByTagName returns an empty list rather than null, so the count test is
			// what decides.
			if(elements == null)
				return false;
			
			return (elements.Count > 0);
		}

		/// <summary>
		/// Create an instance of this packet extension
		/// </summary>
		/// <returns>A PacketExtension</returns>
		public override PacketExtension CreateInstance()
		{
			return new LanguageTranslationExtension();
		}

		/// <summary>
		/// Post get of properties to Node
		/// </summary>
		/// <param name="properties">XmlNode to set the properties on</param>
		public override void PostGetProperties(XmlNode properties)
		{
			// Assumes the first child of the node set is the stanza element; the cast throws
			// otherwise.
			XmlElement parent = (XmlElement)properties.FirstChild;
			XmlElement Node = XMLNodeUtilities.GetCreateElement(parent, "x", "http://jabber.org/protocol/langtrans", true);
            if(Node != null)
			{
				this._translationItems.GetProperties(Node);
				// Items are written before the id attribute is set on the same x element.
				XMLNodeUtilities.SetAttribute(Node, "id", _id);
			}
		}

		/// <summary>
		/// Post get of xml into properties
		/// </summary>
		/// <param name="properties">XmlNode to get the properties from</param>
		public override void PostSetProperties(XmlNode properties)
		{
			XmlElement parent = (XmlElement)properties.FirstChild;
			XmlElement Node = XMLNodeUtilities.GetElement(parent,"x", "http://jabber.org/protocol/langtrans");
			if( Node != null)
			{
				this._translationItems.SetProperties( Node );
             	// An x element without an id attribute sets the id to an empty string, replacing
             	// the generated GUID.
             	_id			= Node.GetAttribute("id");;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// ID of LanguageTranslationExtension GUID.
		/// </summary>
		public string Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		/// <summary>
		/// Collection of LanguageExtensionTranslationItem's
		/// </summary>
		public LanguageExtensionTranslationItemCollection Items
		{
			get
			{
				return _translationItems;
			}
		}
		#endregion
	}
}
