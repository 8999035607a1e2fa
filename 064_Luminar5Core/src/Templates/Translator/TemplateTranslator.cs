/*
 * Forwards each translator-interface call, with its arguments unchanged, to the matching static
 * TranslatorExtension method, giving that static helper an instance form that shares an interface
 * with the pass-through translator.
 */
using Common.Localizer.Helpers;

namespace Luminar5.Core.Templates.Translator;

internal class TemplateTranslator : ITemplateTranslator
{
    public string Translate(string original)
    {
        return TranslatorExtension.Translate(original);
    }

    public string Translate(string original, string translationPath)
    {
        return TranslatorExtension.Translate(original, translationPath);
    }

    public string DefaultTranslate(string original, string translationPath)
    {
        return TranslatorExtension.DefaultTranslate(original, translationPath);
    }
}
