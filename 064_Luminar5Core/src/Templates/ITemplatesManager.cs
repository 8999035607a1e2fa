/*
 * A suggested-collections provider that also exposes the template categories.
 */
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates;

public interface ITemplatesManager : ISuggestedItemsProvider<INewTemplateCollectionModel>
{
    IEnumerable<INewTemplateCategoryModel> Categories { get; }
}
