/*
 * Translates UI labels whose text holds a code of the form Group.Key. Translate caches that code
 * from the Text the first time, looks it up in the current language dictionary and writes the
 * result back. The static TranslateText overloads do the same lookup for plain strings.
 * ConvertIfReverted post-processes every translation for right-to-left cultures, and TranslateAll
 * re-runs Translate over a hierarchy.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Components
{
    public class LocalizationComponent : MonoBehaviour
    {
        private string _code;
        private Text _text;
        public bool FormatToTitleCase;

        public void Start()
        {
            Translate(false);
        }

        public void Translate(bool erase)
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }

            if (_text == null)
            {
                Debug.LogWarning("Pas de Text à traduire !!!");
                return;
            }

            // The code is kept after the first run because the label then shows translated text;
            // erase re-reads it from the current text.
            if (string.IsNullOrEmpty(_code) || erase)
            {
                _code = _text.text;
            }

            string[] splittedName = _code.Split('.');

            // Only codes with exactly one dot are looked up, e.g. "Menu.Title" gives group Menu
            // and key Title; "a.b.c" or a plain word is left untouched.
            if (splittedName.Length == 2)
            {
                string translatedText = Framework.LanguageDictionary.Current.Translate(splittedName[0], splittedName[1]);
                translatedText = ConvertIfReverted(translatedText);

                if (!string.IsNullOrEmpty(translatedText))
                {
                    _text.text = translatedText;
                }

                // Applies to whatever the label shows, translated or not, lowercasing first
                // because ToTitleCase leaves all-uppercase words as they are.
                if (FormatToTitleCase)
                {
                    _text.text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(_text.text.ToLowerInvariant());
                }
            }
        }

        public static string ConvertIfReverted(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return "";
            }

            // Checks the current dictionary's culture, including when called from the overload
            // that takes a culture.
            if (new[] { "ar-AE", "fa-IR", "he-IL", "ur-PK" }.Any(k => k == Framework.LanguageDictionary.Current.CultureName))
            {
                source = ArabicSupport.ArabicFixer.Fix(source, false, false);
                // Rewrites a '}' followed by '{' and digits into a brace-wrapped index, e.g. "}{0"
                // becomes "{0}", so string.Format placeholders stay usable after the fixer.
                string pattern = @"[}][{]([0-9]+)";
                source = Regex.Replace(source, pattern, "{$1}");
            }
            return source;
        }

        public static string TranslateText(string text, params object[] args)
        {
            return string.Format(TranslateText(text), args);
        }

        public static string TranslateText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            string[] splittedName = text.Split('.');

            if (splittedName.Length != 2)
            {
                return text;
            }

            string translatedText = Framework.LanguageDictionary.Current.Translate(splittedName[0], splittedName[1]);
            translatedText = ConvertIfReverted(translatedText);

            // In the editor, a result identical to the input code is reported as untranslated,
            // except for codes containing '@'.
            if (Helpers.ApplicationHelper.IsRunningInEditor && translatedText == text && !text.Contains("@"))
            {
                Debug.LogError("Merci de traduire : " + text);
            }

            return translatedText;
        }

        public static string TranslateText(CultureInfo culture, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            string[] splittedName = text.Split('.');

            if (splittedName.Length != 2)
            {
                return text;
            }

            string translatedText = Framework.LanguageDictionary.GetDictionary(culture).Translate(splittedName[0], splittedName[1]);
            translatedText = ConvertIfReverted(translatedText);

            if (Helpers.ApplicationHelper.IsRunningInEditor && translatedText == text && !text.Contains("@"))
            {
                Debug.LogError("Merci de traduire : " + text);
            }

            return translatedText;
        }

        public static void TranslateAll(Transform root)
        {
            LocalizationComponent[] components = root.GetComponentsInChildren<LocalizationComponent>(true);
            foreach (LocalizationComponent component in components)
            {
                component.Translate(false);
            }
        }
    }
}
