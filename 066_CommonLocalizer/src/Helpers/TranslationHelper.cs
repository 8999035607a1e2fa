using System.Collections.Generic;
using Common.Localizer.Enums;

namespace Common.Localizer.Helpers
{
    /// <summary>
    /// Reads the strings files that assets (overlays, templates) bring in their "localizations"
    /// folder: one file a language, one `"Key" = "Value";` (or Key=Value) line a string.
    /// </summary>
    public static class TranslationHelper
    {
        private static readonly Dictionary<TranslationLanguagesEnum, string> Codes = new()
        {
            { TranslationLanguagesEnum.English, "en" },
            { TranslationLanguagesEnum.German, "de" },
            { TranslationLanguagesEnum.French, "fr" },
            { TranslationLanguagesEnum.Italian, "it" },
            { TranslationLanguagesEnum.Spanish, "es" }
        };

        /// <summary>
        /// The language's files, named by its two-letter code ("de.strings").
        /// </summary>
        public static LanguageData GeLanguageData(this TranslationLanguagesEnum language)
        {
            return new LanguageData(Codes[language] + ".strings");
        }

        /// <summary>
        /// The strings of the lines; lines without a key are skipped, a later key wins.
        /// </summary>
        public static Dictionary<string, string> GetStringsDictionary(List<string> lines)
        {
            var strings = new Dictionary<string, string>();
            foreach (var line in lines)
            {
                var separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                var key = Unquote(line.Substring(0, separator));
                if (key.Length > 0)
                {
                    strings[key] = Unquote(line.Substring(separator + 1).TrimEnd().TrimEnd(';'));
                }
            }
            return strings;
        }

        private static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text[0] == '"' && text[^1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }
    }
}
