using System.Reflection;

namespace Common.Localizer.Helpers
{
    public static class TranslatorExtension
    {
        private const string AppNameToken = "<AppName>";

        /// <summary>
        /// The string in the current interface language.
        /// </summary>
        public static string Translate(this string original)
        {
            return Translator.Instance.GetCurrentTranslation().Translate(original);
        }

        /// <summary>
        /// Puts the running program's product name in place of the &lt;AppName&gt; token.
        /// </summary>
        public static string ReplaceAppName(this string text)
        {
            var product = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            return product == null ? text : text?.Replace(AppNameToken, product);
        }
    }
}
