/*
 * One language's lookup from original text to translation. Translate returns the input for a null
 * or unknown key; for example, a "Cancel" with no entry comes back as "Cancel". The null check
 * runs first, so the dictionary is never searched with a null key.
 */
using System.Collections.Generic;
using Common.Localizer.Enums;
using Common.Localizer.Interfaces;

namespace Common.Localizer
{
    public class TranslationData : ITranslationData
    {
        private readonly IReadOnlyDictionary<string, string> _translations;

        public TranslationData(TranslationLanguagesEnum language, IReadOnlyDictionary<string, string> translations)
        {
            Language = language;
            _translations = translations;
        }

        public TranslationLanguagesEnum Language { get; }

        public string Translate(string original)
        {
            return original != null && _translations.TryGetValue(original, out var translation) ? translation : original;
        }
    }
}
