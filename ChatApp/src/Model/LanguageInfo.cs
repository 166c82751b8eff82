/*
 * Nests a list of language entries two levels deep: LanguageInfo.data holds a Lang, whose
 * languages list holds LangData items, each with a language string and a name. Every level starts
 * non-null and every string starts empty, so a new object can be walked without null checks.
 */
using System.Collections.Generic;

namespace ChatApp.Model
{
    public class LanguageInfo
    {
        Lang _data = new Lang();

        public Lang data
        {
            get { return _data; }
            set { _data = value; }
        }

    }

    public class Lang
    {
        private List<LangData> _languages = new List<LangData>();

        public List<LangData> languages
        {
            get { return _languages; }
            set { _languages = value; }
        }
    }

    public class LangData
    {
        string lang = string.Empty;
        string _name = string.Empty;

        public string language
        {
            get { return  lang; }
            set { lang = value; }
        }
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
