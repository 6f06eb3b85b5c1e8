/*
 * LoadRessource empties the language dictionaries, loads the text resource and hands it to Parse,
 * which registers one LanguageDictionary per culture header and fills it line by line.
 * SetCultureInfo applies a culture to the language context and to the current thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Assets.Scripts.Framework
{
    /// <summary>
    /// Reads the language resource "Languages/Languages": blocks that start with a "[culture]"
    /// line, followed by "Section.Key=Text" lines ("\n" in a text is a line break; "#" starts a
    /// comment line).
    /// </summary>
    public static class LanguageLoader
    {
        private const string ResourcePath = "Languages/Languages";

        public static void LoadRessource()
        {
            // Cleared first, so a missing resource leaves no language loaded.
            LanguageDictionary.Clear();

            var asset = Resources.Load<TextAsset>(ResourcePath);
            if (asset == null)
            {
                UnityEngine.Debug.LogError("Language resource not found: " + ResourcePath);
                return;
            }

            Parse(asset.text);
        }

        public static void SetCultureInfo(CultureInfo culture)
        {
            // A null culture changes nothing.
            if (culture == null)
            {
                return;
            }

            LanguageContext.Instance.Culture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        private static void Parse(string text)
        {
            // The dictionary that receives key lines; it is null before the first header and after
            // an unknown culture, so those lines are skipped until the next valid header.
            LanguageDictionary current = null;
            using (var reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        // "[fr-FR]" gives "fr-FR", and CreateSpecificCulture also turns a neutral
                        // name into a specific culture.
                        var name = line.Substring(1, line.Length - 2).Trim();
                        try
                        {
                            current = new LanguageDictionary(CultureInfo.CreateSpecificCulture(name));
                            LanguageDictionary.Add(current);
                        }
                        catch (CultureNotFoundException)
                        {
                            UnityEngine.Debug.LogError("Unknown culture in the language resource: " + name);
                            current = null;
                        }
                        continue;
                    }

                    var separator = line.IndexOf('=');
                    // Skips lines without "=" and lines whose key would be empty, such as "=Text".
                    if (current == null || separator <= 0)
                    {
                        continue;
                    }

                    // Only the first "=" splits, so "A.B=x=y" gives key "A.B" and value "x=y".
                    var key = line.Substring(0, separator).Trim();
                    var value = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
                    current.Set(key, value);
                }
            }
        }
    }
}
