/*
 * Nests translation results two levels deep: TranslationInfo.data holds a TransData, whose
 * translations list holds Translations items, each with the translated text and the detected
 * source language. Every level starts non-null and both strings start empty, so a new object reads
 * as an empty list rather than null.
 */
using System.Collections.Generic;

namespace ChatApp.Model
{
    public class TranslationInfo
    {
        TransData _data = new TransData();

        public TransData data
        {
            get { return _data; }
            set { _data = value; }
        }
    }

    public class TransData
    {
        private List<Translations> _translations = new List<Translations>();

        public List<Translations> translations
        {
            get { return _translations; }
            set { _translations = value; }
        }
    }

    public class Translations
    {
        string _translatedText = string.Empty;
        string _detectedSourceLanguage = string.Empty;

        public string translatedText
        {
            get { return _translatedText; }
            set { _translatedText = value; }
        }
        public string detectedSourceLanguage
        {
            get { return _detectedSourceLanguage;}
            set { _detectedSourceLanguage = value; }
        }
    }
}
