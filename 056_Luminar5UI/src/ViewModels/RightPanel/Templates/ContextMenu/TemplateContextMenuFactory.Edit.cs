using Luminar5.Core.Templates.Models;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;

public partial class TemplateContextMenuFactory
{
    /// <summary>
    /// Opens the look in the edits view, when the validator allows editing it.
    /// </summary>
    private DelegateCommandBase CreateEditCommand(INewTemplateModel templateModel) =>
        new DelegateCommand(templateModel.Edit, () => _templateCommandValidator.CanEdit(templateModel));
}
