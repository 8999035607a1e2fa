/*
 * Treats two template collections as the same when their Guid strings match, ignoring case.
 */
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Comparers;

internal class TemplateCollectionComparer : IEqualityComparer<INewTemplateCollectionModel>
{
    public bool Equals(INewTemplateCollectionModel? x, INewTemplateCollectionModel? y)
    {
        // Two null collections count as equal, and so does a null collection with one whose Guid
        // is null.
        return string.Equals(x?.Guid, y?.Guid, StringComparison.InvariantCultureIgnoreCase);
    }

    public int GetHashCode(INewTemplateCollectionModel obj)
    {
        return StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.Guid ?? string.Empty);
    }
}
