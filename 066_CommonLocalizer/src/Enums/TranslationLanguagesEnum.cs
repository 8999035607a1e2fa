/*
 * The languages a TranslationData can carry; English is value zero.
 */
namespace Common.Localizer.Enums
{
    public enum TranslationLanguagesEnum
    {
        English,
        German,
        French,
        Italian,
        Spanish
    }
}
