/*
 * Holds one text to translate, its source and target languages, an identifier and the translated
 * result, and converts it to and from an item element in the translateitems namespace.
 * GetProperties appends a new item under the element it is given, while SetProperties reads from
 * the item element itself, so a round trip must pass the created child back in, not its parent.
 */
namespace Raldatro.DrareTro.Core.IQ.Translation
{
    using System;
    using System.Xml;

    public class TranslationItem
    {
        private string _fromLanguage;
        private string _id;
        private string _originalText;
        private string _toLanguage;
        private string _translatedText;

        /// <summary>
        /// Starts every field as an empty string so an item filled later through SetProperties
        /// holds no nulls before it is read.
        /// </summary>
        internal TranslationItem()
        {
            this._fromLanguage = string.Empty;
            this._toLanguage = string.Empty;
            this._originalText = string.Empty;
            this._translatedText = string.Empty;
            this._id = string.Empty;
        }

        /// <summary>
        /// Both languages are required and a null for either throws; originalText and id from the
        /// longer constructors may still be null.
        /// </summary>
        public TranslationItem(string toLanguage, string fromLanguage) : this()
        {
            if (toLanguage == null)
            {
                throw new ArgumentNullException("toLanguage");
            }
            if (fromLanguage == null)
            {
                throw new ArgumentNullException("fromLanguage");
            }
            this._toLanguage = toLanguage;
            this._fromLanguage = fromLanguage;
        }

        public TranslationItem(string toLanguage, string fromLanguage, string originalText) : this(toLanguage, fromLanguage)
        {
            this._originalText = originalText;
        }

        public TranslationItem(string toLanguage, string fromLanguage, string originalText, string id) : this(toLanguage, fromLanguage, originalText)
        {
            this._originalText = originalText;
            this._id = id;
        }

        /// <summary>
        /// Each call appends another item element, so calling it twice on the same parent yields
        /// two items. Empty original or translated text is left out rather than written as an empty
        /// child.
        /// </summary>
        public void GetProperties(XmlElement properties)
        {
            XmlElement child = properties.OwnerDocument.CreateElement("item", "http://raldatro/protocol/translateitems");
            properties.AppendChild(child);
            child.SetAttribute("tolanguage", this.ToLanguage);
            child.SetAttribute("fromlanguage", this.FromLanguage);
            child.SetAttribute("id", this.Id);
            if (!string.IsNullOrEmpty(this.OriginalText))
            {
                XmlElement originalElement = properties.OwnerDocument.CreateElement("original", "http://raldatro/protocol/translateitems");
                child.AppendChild(originalElement);
                originalElement.InnerText = this.OriginalText;
            }
            if (!string.IsNullOrEmpty(this.TranslatedText))
            {
                XmlElement translatedElement = properties.OwnerDocument.CreateElement("translated", "http://raldatro/protocol/translateitems");
                child.AppendChild(translatedElement);
                translatedElement.InnerText = this.TranslatedText;
            }
        }

        /// <summary>
        /// Attributes are read directly from this element, and a missing one gives an empty string.
        /// A missing original or translated child resets that text to empty, so values from an
        /// earlier read never survive.
        /// </summary>
        public void SetProperties(XmlElement properties)
        {
            this._toLanguage = properties.GetAttribute("tolanguage");
            this._fromLanguage = properties.GetAttribute("fromlanguage");
            this._id = properties.GetAttribute("id");
            XmlElement originalElement = properties["original", "http://raldatro/protocol/translateitems"];
            if (originalElement != null)
            {
                this.OriginalText = originalElement.InnerText;
            }
            else
            {
                this.OriginalText = string.Empty;
            }
            XmlElement translatedElement = properties["translated", "http://raldatro/protocol/translateitems"];
            if (translatedElement != null)
            {
                this.TranslatedText = translatedElement.InnerText;
            }
            else
            {
                this.TranslatedText = string.Empty;
            }
        }

        /// <summary>
        /// Has no setter, so after construction only SetProperties can change it; the same holds
        /// for ToLanguage.
        /// </summary>
        public string FromLanguage
        {
            get
            {
                return this._fromLanguage;
            }
        }

        public string Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public string OriginalText
        {
            get
            {
                return this._originalText;
            }
            set
            {
                this._originalText = value;
            }
        }

        public string ToLanguage
        {
            get
            {
                return this._toLanguage;
            }
        }

        public string TranslatedText
        {
            get
            {
                return this._translatedText;
            }
            set
            {
                this._translatedText = value;
            }
        }
    }
}
