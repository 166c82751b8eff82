using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Translation
{
	/// <summary>
	/// Response listing the languages supported for translation.
	/// </summary>
	public sealed class LanguageSupportResponse : IQResultPacket
	{
		#region Local Data Members

		LanguageQueryItemCollection _languageItems;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new response to a <see cref="LanguageSupportRequest"/>
		/// </summary>
		public LanguageSupportResponse() : base("http://jabber.org/protocol/langtrans#items")
		{
			_languageItems = new LanguageQueryItemCollection();
		}

		/// <summary>
		/// Constructs a new response to a <see cref="LanguageSupportRequest"/>
		/// </summary>
		/// <param name="request">
		/// The <see cref="LanguageSupportRequest"/> this instance is a response
		/// to.
		/// </param>
		public LanguageSupportResponse(LanguageSupportRequest request) : base("http://jabber.org/protocol/langtrans#items", request)
		{
			_languageItems = new LanguageQueryItemCollection();
		}

		#endregion

		/// <summary>
		/// Virtual version of constructor.  Makes it easier to create
		/// new empty LanguageSupportResponse's from a static reference.
		/// </summary>
		/// <returns>
		/// Returns a new instance of a LanguageSupportResponse
		/// for use by static method calls that need an instance reference
		/// that are overriden.
		/// </returns>
		public override Packet CreateInstance()
		{
			// Returns an empty response not tied to any request, for code that needs an instance
			// to call overrides on.
			return new LanguageSupportResponse();
		}

		/// <summary>
		/// GetProperties overrides base class GetProperties to retrieve
		/// properties of an instance into an XML node.
		/// </summary>
		/// <param name="properties">
		/// The properties node to populate with the properties of this
		/// instance.
		/// </param>
		public override void GetProperties(XmlNode properties)
		{
			// first fill with properties of parent
			base.GetProperties(properties);

			// then do the derived class properties
			XmlElement queryElement = properties["iq"]["query", "http://jabber.org/protocol/langtrans#items"];
			// The query element is found by name and namespace, so this namespace must match the
			// one passed to the base constructor.
			_languageItems.GetProperties(queryElement);
		}

		/// <summary>
		/// SetProperties overrides the base class SetProperties to convert the
		/// input XmlNode into the properties of this instance.
		/// </summary>
		/// <param name="properties">
		/// The XML node containing properties to set on this instance based on
		/// the specific node names defined by XMPP.
		/// </param>
		public override void SetProperties(XmlNode properties)
		{
			// first let the base class set properties it's aware of
			base.SetProperties(properties);
			// then set the properties of this class
			XmlElement queryElement = properties["iq"]["query", "http://jabber.org/protocol/langtrans#items"];
			// Uses the same namespace lookup as GetProperties.
			_languageItems.SetProperties(queryElement);
		}

		/// <summary>
		/// The language items that this instance supports.
		/// </summary>
		public LanguageQueryItemCollection Items
		{
			get
			{
				return _languageItems;
			}
		}
	}
}
