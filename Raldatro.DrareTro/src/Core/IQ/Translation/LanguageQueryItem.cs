using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Translation
{
	public class LanguageQueryItem
	{
		/// "...Based on the requirements specified in Section 4, 
		/// the <item/> element MUST possess a set of attributes 
		/// to describe its nature..."

		#region Variables...
		private string			_sourceLanguage;
		private string			_languageDictionary; // Optional
		private string			_destinationLanguage;
		private string			_translationEngine;
		private JabberID		_jid; // Optional
		private bool			_pivotable;
		#endregion	

		#region Construction...
		/// <summary>
		/// Creates a new instance of the LanguageQueryItem class
		/// </summary>
		public LanguageQueryItem()
		{
			// Every string starts empty rather than null, so the emptiness checks in GetProperties
			// and IsHuman hold from construction.
			_sourceLanguage			= String.Empty;
			_languageDictionary		= String.Empty;
			_destinationLanguage	= String.Empty;
			_translationEngine		= String.Empty;
			_jid					= JabberID.Empty;
		}

		/// <summary>
		/// Creates a new instance of the LanguageQueryItem class
		/// </summary>
		public LanguageQueryItem(string source, string destination, string engine)
		{
			_sourceLanguage			= String.Empty;
			_languageDictionary		= String.Empty;
			_destinationLanguage	= String.Empty;
			_translationEngine		= String.Empty;
			_jid					= JabberID.Empty;
			// Stick to the standards and set the data in the order
			// source, then destination... anything else and we're on our own...
			_sourceLanguage			= source;
			_destinationLanguage	= destination;
			_translationEngine		= engine;
		}
		#endregion
		
		#region Serialization...
		/// <summary>
		/// Serialize into XML
		/// </summary>
		/// <param name="properties"></param>
		public void GetProperties(XmlElement properties)
		{
			// The item is always appended, even with every attribute empty, so an empty element is
			// written for a default instance.
			XmlElement item = properties.OwnerDocument.CreateElement("item", "http://jabber.org/protocol/langtrans#items");
			if(!String.IsNullOrEmpty(this.SourceLanguage))
				item.SetAttribute("src_lang", this.SourceLanguage);
			if(!String.IsNullOrEmpty(this.DestinationLanguage))
				item.SetAttribute("dst_lang", this.DestinationLanguage);
			if(!String.IsNullOrEmpty(this.TranslationEngine))
				item.SetAttribute("engine", this.TranslationEngine);
			if(!String.IsNullOrEmpty(this.LanguageDictionary))
				item.SetAttribute("dictionary", this.LanguageDictionary);
			// Pivotable is written only when true, and false is expressed by omitting the
			// attribute. ToLower gives "true" rather than bool's "True".
			if(this.Pivotable)
				item.SetAttribute("pivotable", this.Pivotable.ToString().ToLower()); // true starts with lower case t, not good enough, has to match the definition exactly	
			// JID is checked for null as well as empty because the public setter accepts null.
			if(_jid != null && !_jid.IsEmpty)
				item.SetAttribute("jid", _jid.ToString());
			properties.AppendChild(item);
		}

		/// <summary>
		/// A human is specified by a lack of a translate engine...
		/// </summary>
		/// <returns></returns>
		public bool IsHuman()
		{
			// An empty or null engine counts as human. A new default instance therefore reports
			// true.
			return  String.IsNullOrEmpty(this.TranslationEngine);
		}

		/// <summary>
		/// Deserialize, gets all the attributes from an XML element
		/// </summary>
		/// <param name="properties"></param>
		public void SetProperties(XmlElement properties)
		{
			// Each missing attribute resets its property, so reusing an instance never keeps
			// values from an earlier element.
			if(properties.HasAttribute("src_lang"))
			{
				string src_lang = properties.GetAttribute("src_lang");
				this.SourceLanguage	= src_lang;
			}
			else
				this.SourceLanguage	= String.Empty;

			if(properties.HasAttribute("dst_lang"))
			{
				string dst_lang = properties.GetAttribute("dst_lang");
				this.DestinationLanguage	= dst_lang;
			}
			else
				this.DestinationLanguage	= String.Empty;

			if(properties.HasAttribute("engine"))
			{
				string engine = properties.GetAttribute("engine");
				this.TranslationEngine	= engine;
			}
			else
				this.TranslationEngine	= String.Empty;

			if(properties.HasAttribute("dictionary"))
			{
				string dictionary = properties.GetAttribute("dictionary");
				this.LanguageDictionary	= dictionary;
			}
			else
				this.LanguageDictionary	= String.Empty;

			if(properties.HasAttribute("pivotable"))
			{
				// The false default applies only when the attribute is present but not readable as
				// a boolean.
				this.Pivotable = XMLNodeUtilities.GetBooleanAttribute(properties, "pivotable", false);
			}
			else
				this.Pivotable = false;

			if(properties.HasAttribute("jid"))
				this.JID = XMLNodeUtilities.GetJIDAttribute(properties, "jid");
			else
				this.JID = JabberID.Empty;
		}
		#endregion
		
		#region Properties...
		/// <summary>
		/// Destination Language code.
		/// </summary>
		public string DestinationLanguage 
		{ 
			get
			{
				return _destinationLanguage;
			}
			set 
			{
				_destinationLanguage = value; 
			}
		}
		/// <summary>
		/// JabberID of the translator. Required if a human translate 
		/// engine. Added for version 1.4.0
		/// </summary>
		public JabberID JID 
		{ 
			set 
			{ 
				_jid = value; 
			}
			get 
			{ 
				return _jid; 
			}
		}
		/// <summary>
		/// Options. A URI specifying the base language dictionary used 
		/// by the translate engine.
		/// </summary>
		public string LanguageDictionary 
		{ 
			get 
			{ 
				return _languageDictionary; 
			}
			set 
			{ 
				_languageDictionary = value; 
			}
		}
		/// <summary>
		/// Optional. TRUE if the translate engine is capable of performing 
		/// pivot translations, which are indirect translations from 
		/// one language to another through one or more intermediary languages.
		/// </summary>
		public bool Pivotable 
		{ 
			set
			{
				_pivotable = value;
			}
			get 
			{ 
				return _pivotable; 
			}
		}
		/// <summary>
		/// Source Language
		/// </summary>
		public string SourceLanguage 
		{ 
			get 
			{ 
				return _sourceLanguage; 
			}
			set 
			{
				_sourceLanguage = value;
			}
		}
		/// <summary>
		/// Translation Engine
		/// </summary>
		public string TranslationEngine 
		{ 
			get 
			{ 
				return _translationEngine; 
			}
			set 
			{ 
				_translationEngine = value; 
			}
		}
		#endregion
	}
}
