using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Translation
{
	/// <summary>
	/// Result of a TranslationRequest, carrying the translated items.
	/// </summary>
	public sealed class TranslationResponse : IQResultPacket
	{
		private TranslationItemCollection _translationItems = new TranslationItemCollection();

		public TranslationResponse() : base(MividorNamespaces.TranslateItems, "translation")
		{
		}

		public TranslationResponse(TranslationRequest request) : base(MividorNamespaces.TranslateItems, "translation", request)
		{
		}

		public override Packet CreateInstance()
		{
			return new TranslationResponse();
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			// The lookup matches both name and namespace, so a translation element in any other
			// namespace is treated as absent.
			_translationItems.GetProperties(properties["iq"]["translation", MividorNamespaces.TranslateItems]);
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			_translationItems.SetProperties(properties["iq"]["translation", MividorNamespaces.TranslateItems]);
		}

		/// <summary>
		/// The property is read-only, and the collection is filled in place by SetProperties.
		/// </summary>
		public TranslationItemCollection Items
		{
			get { return _translationItems; }
		}
	}
}
