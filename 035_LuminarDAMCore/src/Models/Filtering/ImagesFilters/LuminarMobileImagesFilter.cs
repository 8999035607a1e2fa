using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using System.ComponentModel;

namespace Luminar.DAM.Core.Models.Filtering.ImagesFilters
{
    /// <summary>
    /// Fixes image sorting to capture time, newest first. Both the default and current sort
    /// settings return the same instance, and SetSortSettings discards the request, so the order
    /// cannot be changed.
    /// </summary>
    public class LuminarMobileImagesFilter : AccessibleImagesFilter
    {
        private readonly SortSettingsDataModel _sortSettings = new(SortTypeEnum.CaptureTime, ListSortDirection.Descending);
        public LuminarMobileImagesFilter(IDAMSettings settings, string extendedId) : base(settings, extendedId)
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
}
