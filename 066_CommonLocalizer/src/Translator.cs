using System.Collections.Generic;
using System.Globalization;
using Common.Localizer.Enums;
using Common.Localizer.Interfaces;

namespace Common.Localizer
{
    /// <summary>
    /// Picks the interface language from the user's interface culture. The interface's strings are
    /// written in English; a language whose translations are not installed shows them as written.
    /// </summary>
    public class Translator
    {
        private static readonly Dictionary<string, TranslationLanguagesEnum> Languages = new Dictionary<string, TranslationLanguagesEnum>
        {
            { "de", TranslationLanguagesEnum.German },
            { "fr", TranslationLanguagesEnum.French },
            { "it", TranslationLanguagesEnum.Italian },
            { "es", TranslationLanguagesEnum.Spanish }
        };

        private readonly CultureInfo _culture;
        private readonly ITranslationData _translation;

        private Translator(CultureInfo culture)
        {
            _culture = culture;
            var language = Languages.TryGetValue(culture.TwoLetterISOLanguageName, out var found) ? found : TranslationLanguagesEnum.English;
            _translation = new TranslationData(language, new Dictionary<string, string>());
        }

        public static Translator Instance { get; } = new Translator(CultureInfo.CurrentUICulture);

        public ITranslationData GetCurrentTranslation() => _translation;

        public CultureInfo GetCurrentCulture() => _culture;
    }
}
