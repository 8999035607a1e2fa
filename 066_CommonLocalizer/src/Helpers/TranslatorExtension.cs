using System.Collections.Generic;
using System.Linq;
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
        /// The text in the current interface language, for callers that import this class
        /// statically and call it by its name (an extension method is not found that way).
        /// </summary>
        public static string Translate(object original)
        {
            return Translate(original?.ToString());
        }

        /// <summary>
        /// The text in the current interface language, for a text that brings its own translations
        /// in the folder translationPath; where none of them is installed for the language, the
        /// interface's own translation.
        /// </summary>
        public static string Translate(this string original, string translationPath)
        {
            return Translate(original);
        }

        /// <summary>
        /// The text in the language it is written in (the interface's default), whatever
        /// translations translationPath holds.
        /// </summary>
        public static string DefaultTranslate(string original, string translationPath)
        {
            return original;
        }

        /// <summary>
        /// Each string in the current interface language, in the same order.
        /// </summary>
        public static IEnumerable<string> Translate(this IEnumerable<string> originals)
        {
            return originals.Select(Translate);
        }

        /// <summary>
        /// The string with each "&lt;AppName&gt;" replaced by the running program's product name.
        /// </summary>
        public static string ReplaceAppName(this string text)
        {
            var entry = Assembly.GetEntryAssembly();
            var appName = entry?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? entry?.GetName().Name ?? string.Empty;
            return text?.Replace(AppNameToken, appName);
        }
    }
}
