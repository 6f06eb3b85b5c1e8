using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Assets.Scripts.Framework
{
    /// <summary>
    /// The translations of one culture, by section and key. A missing entry is taken from en-US,
    /// or else translates to "Section.Key", the key itself.
    /// </summary>
    public class LanguageDictionary
    {
        private static readonly Dictionary<string, LanguageDictionary> Dictionaries =
            new Dictionary<string, LanguageDictionary>(StringComparer.OrdinalIgnoreCase);

        private static readonly LanguageDictionary Empty = new LanguageDictionary(CultureInfo.CreateSpecificCulture("en-US"));

        private readonly Dictionary<string, string> _entries = new Dictionary<string, string>();

        public LanguageDictionary(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; private set; }

        public string CultureName
        {
            get { return Culture.Name; }
        }

        /// <summary>
        /// The dictionary of the current culture (LanguageContext), or of en-US when that culture
        /// has none.
        /// </summary>
        public static LanguageDictionary Current
        {
            get
            {
                var culture = LanguageContext.Instance.Culture;
                return GetDictionary(culture ?? CultureInfo.CreateSpecificCulture("en-US"));
            }
        }

        public static LanguageDictionary GetDictionary(CultureInfo culture)
        {
            LanguageDictionary dictionary;
            if (culture != null && Dictionaries.TryGetValue(culture.Name, out dictionary))
            {
                return dictionary;
            }

            if (Dictionaries.TryGetValue("en-US", out dictionary))
            {
                return dictionary;
            }

            return Empty;
        }

        /// <summary>
        /// The cultures that have a dictionary, in the order they were loaded.
        /// </summary>
        public static IEnumerable<CultureInfo> GetLanguages()
        {
            return Dictionaries.Values.Select(k => k.Culture).ToList();
        }

        public string Translate(string section, string key)
        {
            string value;
            if (_entries.TryGetValue(section + "." + key, out value))
            {
                return value;
            }

            // A text not translated yet in this culture is shown in English.
            LanguageDictionary english;
            if (CultureName != "en-US" && Dictionaries.TryGetValue("en-US", out english))
            {
                return english.Translate(section, key);
            }

            return section + "." + key;
        }

        internal void Set(string key, string value)
        {
            _entries[key] = value;
        }

        internal static void Clear()
        {
            Dictionaries.Clear();
        }

        internal static void Add(LanguageDictionary dictionary)
        {
            Dictionaries[dictionary.CultureName] = dictionary;
        }
    }
}
