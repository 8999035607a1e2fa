/*
 * Locks image sorting to image quality, best first. Default and current settings share one
 * instance, and SetSortSettings ignores every request.
 */
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using System.ComponentModel;

namespace Luminar.DAM.Core.Models.Filtering.ImagesFilters;

public class TutorialImagesFilter : AccessibleImagesFilter
{
    private readonly SortSettingsDataModel _sortSettings = new(SortTypeEnum.ByImagesQuality, ListSortDirection.Descending);

    public TutorialImagesFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
    {

    }

    protected override SortSettingsDataModel GetDefaultSortSettingsDataModel()
    {
        return _sortSettings;
    }

    public override SortSettingsDataModel GetSortSettings()
    {
        return _sortSettings;
    }

    public override void SetSortSettings(SortSettingsDataModel sortSettings)
    {

    }
}
