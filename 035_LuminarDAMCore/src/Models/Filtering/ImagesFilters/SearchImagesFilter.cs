/*
 * Sorts search results. In smart search it is locked to search-index order, ascending, and sort
 * changes are ignored. Otherwise it uses the base filter's stored settings.
 */
using System.ComponentModel;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Models.Filtering.ImagesFilters;

public class SearchImagesFilter : AccessibleImagesFilter
{
    public bool IsSmartSearch { get; set; }

    private SortSettingsDataModel _sortSettings = new(SortTypeEnum.BySearchIndex, ListSortDirection.Ascending);

    public SearchImagesFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
    {

    }
    
    protected override SortSettingsDataModel GetDefaultSortSettingsDataModel()
    {
        return _sortSettings;
    }

    /// <summary>
    /// Checked on every call, so toggling IsSmartSearch switches which settings are returned
    /// without a reset.
    /// </summary>
    public override SortSettingsDataModel GetSortSettings()
    {
        if (!IsSmartSearch)
        {
            return base.GetSortSettings();
        }

        return _sortSettings;
    }

    public override void SetSortSettings(SortSettingsDataModel sortSettings)
    {
        // Changes made during smart search are dropped, not stored for later.
        if (!IsSmartSearch)
        {
            base.SetSortSettings(sortSettings);
        }
    }
}
