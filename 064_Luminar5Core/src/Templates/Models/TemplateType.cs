/*
 * Kinds of templates; the GetIs methods and ITemplateTypeResolver work in these values.
 */
namespace Luminar5.Core.Templates.Models;

public enum TemplateType
{
    Default,
    Purchased,
    User,
    Legacy,
    Temporary,
    XMembership,
    AIAssistant
}
