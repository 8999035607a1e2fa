using Common.Localizer.Enums;

namespace Common.Localizer.Interfaces
{
    /// <summary>
    /// One interface language: its id and the translations of the interface's English strings.
    /// </summary>
    public interface ITranslationData
    {
        TranslationLanguagesEnum Language { get; }

        /// <summary>
        /// Returns the string's translation, or the string itself when it has none.
        /// </summary>
        string Translate(string original);
    }
}
