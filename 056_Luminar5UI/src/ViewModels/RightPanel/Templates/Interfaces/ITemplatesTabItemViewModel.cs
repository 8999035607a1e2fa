/*
 * Pairs a template category with the collection view models shown under it.
 */
using System.Collections.Generic;
using Luminar5.Core.Templates.Models;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces
{
    public interface ITemplatesTabItemViewModel
    {
        INewTemplateCategoryModel TemplateCategory { get; }

        IEnumerable<ITemplateCollectionViewModel> TemplatesCollection { get; }
    }
}
