namespace Common.Localizer.Helpers
{
    public static class TranslatorExtension
    {
        /// <summary>
        /// The string in the current interface language.
        /// </summary>
        public static string Translate(this string original)
        {
            return Translator.Instance.GetCurrentTranslation().Translate(original);
        }
    }
}
