/*
 * Declares string translation, optionally within a given translation path, plus a separate default
 * variant.
 */
namespace Luminar5.Core.Templates.Translator
{
    public interface ITemplateTranslator
    {
        string Translate(string original);
        
        string Translate(string original, string translationPath);

        string DefaultTranslate(string original, string translationPath);
    }
}
