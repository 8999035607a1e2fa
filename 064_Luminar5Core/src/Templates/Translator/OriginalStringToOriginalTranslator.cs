/*
 * Implements the translator interface without translating: every overload returns the original
 * string unchanged, and two-argument Translate goes through DefaultTranslate, ignoring
 * translationPath.
 */
namespace Luminar5.Core.Templates.Translator;

internal class OriginalStringToOriginalTranslator : ITemplateTranslator
{
    public string Translate(string original)
    {
        return original;
    }

    public string Translate(string original, string translationPath)
    {
        return DefaultTranslate(original, translationPath);
    }

    public string DefaultTranslate(string original, string translationPath)
    {
        return original;
    }
}
