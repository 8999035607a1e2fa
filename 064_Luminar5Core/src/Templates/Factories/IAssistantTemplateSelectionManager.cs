/*
 * Marks the given template as the current assistant selection.
 */
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Factories;

public interface IAssistantTemplateSelectionManager
{
    void SelectCurrentTemplate(INewTemplateModel template);
}
