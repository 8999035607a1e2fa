/*
 * A catalog node filter whose default sort is by edit time, ascending. The sort settings object is
 * created once per filter and the same instance is returned on each call.
 */
using System.ComponentModel;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Models.Filtering.ImagesFilters;

public class RecentEditsImagesFilter : CatalogNodeImagesSingleFilter
{
    private readonly SortSettingsDataModel _sortSettings =
        new(SortTypeEnum.EditTime, ListSortDirection.Ascending);

    public RecentEditsImagesFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
    {
    }

    protected override SortSettingsDataModel GetDefaultSortSettingsDataModel()
    {
        return _sortSettings;
    }
}
