using System;
using System.Globalization;
using System.Collections.Generic;

using Raldatro.Licensing;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Translation;

namespace Raldatro.DrareTro.Server.ServerCore.Translation
{
	/// <summary>
	/// Enterprise and greater Editions (Standard and Express may not use the
	/// XMLLang packet translation module. Using this functionality for translation
	/// of packet, automatic translation of offline messages, MUC history, message
	/// archive and the like, depends on presence or availability of translators.
	/// </summary>
	public class XMLLangPacketTranslator
	{
		/// <summary>
		/// Translates the specified sub-element of a packet using an ITranslator object.
		/// </summary>
		/// <param name="translator">The ITranslator object to perform the translation.</param>
		/// <param name="targetCulture">The Culture to translate the specified text into.</param>
		/// <param name="target">The TranslationStore that contains the master copy and the cache
		/// of translated versions of the specified element.</param>
		/// <param name="outgoingPacket">The Packet that contains the sub-element to be translated.		/// </param>
		/// <remarks>This method will select a Master Copy, and a source language to translate from, and then crate a translation
		/// version for the desired Language, Country combination</remarks>
		public static void TranslateElementsByHashtable(
			/*[in]*/ ITranslator translator,
			/*[in]*/ CultureInfo targetCulture,
			/*[in,out]*/ Dictionary<string, string> target,
			/*[in]*/ Packet outgoingPacket)
		{
			// Editions other than Enterprise and Gold return without touching the dictionary.
			if (LicenseInfo.Edition != ProductEdition.Enterprise &&
				LicenseInfo.Edition != ProductEdition.Gold)
			{
				// Translation module only works with the Enterprise and Gold editions.
				return;
			}
			if (translator == null)
			{
				return;
			}
			// The cache key is the lowercased full culture name, for example "fr-ca" for fr-CA.
			string targetLang = targetCulture.Name.ToLowerInvariant();

			// only attempt to cache new translations
			bool isTranslationRequired = true;
			// The empty key holds the master copy; the other keys are earlier translations.
			if (target.ContainsKey(targetLang))
			{
				// No translation is required, the cache already has a value in it
				isTranslationRequired = false;
			}
			else if (target.ContainsKey(string.Empty))
			{
				// Source text is specified
				if (outgoingPacket.Culture.Name.Equals(targetLang))
				{
					// No translation required.
					//
					// The master copy of the translation is already in the required
					// Culture, so we are all finished
					isTranslationRequired = false;
				}
			}

			if (isTranslationRequired)
			{
				// We need to translate the request
				foreach (string sourceCulture in target.Keys)
				{
					string sourceText = string.Empty;
					string sourceLang = string.Empty;
					// The master copy can be used only if the packet declares xml:lang; otherwise
					// its language is unknown.
					if (sourceCulture.Equals(string.Empty))
					{
						if (outgoingPacket.HasXMLLangAttribute())
						{
							sourceLang = outgoingPacket.Culture.TwoLetterISOLanguageName;
							sourceText = target[string.Empty];
						}
						else
						{
							// The source language of the master copy is unknown, so it is skipped.
							sourceText = string.Empty;
						}
					}
					else
					{
						// Cached keys are full culture names like "de-de", but they are passed as
						// the source language as-is.
						sourceLang = sourceCulture;
						sourceText = target[sourceCulture];
					}
					if (!sourceText.Equals(string.Empty))
					{
						// The target is passed as a two-letter code, for example "fr", while the
						// result is cached under the full culture name.
						string translatedText = translator.Translate(sourceLang, targetCulture.TwoLetterISOLanguageName, sourceText);
						if (!translatedText.Equals(string.Empty))
						{
							// The first non-empty translation is cached and the loop stops; key
							// order decides which source is used.
							target.Add(targetLang, translatedText);
							break;
						}
					}
				}
			}
		}
	}
}
