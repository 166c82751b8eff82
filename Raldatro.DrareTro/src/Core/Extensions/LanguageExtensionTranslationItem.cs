using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Extensions
{
	/// <summary>
	/// Represents a single translation in in <see cref="LanguageExtension"/>
	/// </summary>
	public class LanguageExtensionTranslationItem : ICloneable
	{
		/// <summary>
		/// Defaults constructor.
		/// </summary>
		public LanguageExtensionTranslationItem()
		{ }

        /// <summary>
        /// Makes a copy of the object.
		/// </summary>
        /// <returns>The copy of the object</returns>
		public object Clone()
		{
			// A shallow copy is enough here, since every field is a string or a bool.
			return new LanguageExtensionTranslationItem
			           	{
			           		Charset = this.Charset,
			           		DerivedFrom = this.DerivedFrom,
			           		Destination = this.Destination,
			           		Engine = this.Engine,
			           		LanguageDictionary = this.LanguageDictionary,
			           		Reviewed = this.Reviewed
			           	};
		}

		/// <summary>
		/// Returns an XMLNode that represents this LanguageExtensionItem.
		/// </summary>
		/// <param name="properties">The node to which the LanguageExtensionItem 
		/// will be be added.</param>
		public void GetProperties(XmlElement properties)
		{
			XmlElement translationEl
				= properties.OwnerDocument.CreateElement("translation",
														 "http://jabber.org/protocol/langtrans");
			// Empty and null values are both left out, so after reading back a missing attribute
			// turns into string.Empty, never null.
			if (!string.IsNullOrEmpty(this.Charset))
				translationEl.SetAttribute("charset", this.Charset);

			if (!string.IsNullOrEmpty(this.DerivedFrom))
				translationEl.SetAttribute("derived_from", this.DerivedFrom);

			if (!string.IsNullOrEmpty(this.Destination))
				translationEl.SetAttribute("destination", this.Destination);

			if (!string.IsNullOrEmpty(this.LanguageDictionary))
				translationEl.SetAttribute("dictionary", this.LanguageDictionary);

			if (!string.IsNullOrEmpty(this.Engine))
				translationEl.SetAttribute("engine", this.Engine);

			// Reviewed is only written when true, and as lower-case "true"; false is shown by the
			// attribute being absent.
			if (this.Reviewed)
				translationEl.SetAttribute("reviewed", this.Reviewed.ToString().ToLower());

			// The new element is appended, so calling this twice on the same parent adds two
			// translation elements.
			properties.AppendChild(translationEl);
		}

		/// <summary>
		/// Sets the properties within the current instance given the XMLNode
		/// passed in.
		/// </summary>
		/// <param name="properties">The node to read from.</param>
		public void SetProperties(XmlElement properties)
		{
			// Every attribute that is absent resets its property to empty, so reading again fully
			// overwrites the earlier state.
			if (properties.HasAttribute("charset"))
			{
				string charset = properties.GetAttribute("charset");

				this.Charset = charset;
			}
			else
			{
				this.Charset = string.Empty;
			}

			if (properties.HasAttribute("derived_from"))
			{
				string derivedFrom = properties.GetAttribute("derived_from");

				this.DerivedFrom = derivedFrom;
			}
			else
			{
				this.DerivedFrom = string.Empty;
			}

			if (properties.HasAttribute("destination"))
			{
				string destination = properties.GetAttribute("destination");

				this.Destination = destination;
			}
			else
			{
				this.Destination = string.Empty;
			}

			if (properties.HasAttribute("dictionary"))
			{
				string dictionary = properties.GetAttribute("dictionary");

				this.LanguageDictionary = dictionary;
			}
			else
			{
				this.LanguageDictionary = string.Empty;
			}

			if (properties.HasAttribute("engine"))
			{
				string engine = properties.GetAttribute("engine");

				this.Engine = engine;
			}
			else
			{
				this.Engine = string.Empty;
			}

			if (properties.HasAttribute("reviewed"))
			{
				// The false default applies when the attribute is present but cannot be read as a
				// boolean.
				this.Reviewed = XMLNodeUtilities.GetBooleanAttribute(properties, "reviewed", false);
			}
			else
			{
				this.Reviewed = false;
			}
		}

		#region Properties
		/// <summary>
		/// Access to the character set of this translation item.
		/// </summary>
		public string Charset
		{
			get
			{
				return this._charset;
			}
			set
			{
				this._charset = value;
			}
		}
		
		/// <summary>
		/// Access to the derived locale attribute of the 
		/// langauge extension translation item.
		/// </summary>
		public string DerivedFrom
		{
			get
			{
				return this._derivedFrom;
			}

			set
			{
				this._derivedFrom = value;
			}
		}
		
		/// <summary>
		/// Access to the Destination attribute of the 
		/// langauge extension translation item.
		/// </summary>
		public string Destination
		{
			get
			{
				return this._destination;
			}

			set
			{
				this._destination = value;
			}
		}

		/// <summary>
		/// Access to the engine attribute of the 
		/// langauge extension translation item.
		/// </summary>
		public string Engine
		{
			get
			{
				return this._engine;
			}

			set
			{
				this._engine = value;
			}
		}

		/// <summary>
		/// Access to the language dictionary attribute of the 
		/// langauge extension translation item.
		/// </summary>
		public string LanguageDictionary
		{
			get
			{
				return this._dictionary;
			}
			set
			{
				this._dictionary = value;
			}
		}
		
		/// <summary>
		/// Access to the reviewed attribute of the 
		/// langauge extension translation item.
		/// </summary>
		public bool Reviewed
		{
			get
			{
				return this._reviewed;
			}

			set
			{
				this._reviewed = value;
			}
		}
		#endregion

		#region Variables
		/// <summary>
		/// Starting from empty strings means GetProperties emits no attributes for an item that has
		/// never been set.
		/// </summary>
		private string _charset			= string.Empty;
		private string _derivedFrom		= string.Empty;
		private string _destination		= string.Empty;
		private string _dictionary		= string.Empty;
		private string _engine			= string.Empty;
		private bool _reviewed;
		#endregion
	}
}
