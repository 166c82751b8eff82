/*
 * Translation contract: an enabled flag, the supported language pairs, and translation of text
 * between two languages.
 */
namespace Raldatro.DrareTro.Core.IQ.Translation
{
    public interface ITranslator
    {
        bool TranslationEnabled{get;}
        LanguageQueryItemCollection TranslationPairs();

        string Translate(string sourceLanguage, string targetLanguage, string sourcedata);
    }
}
