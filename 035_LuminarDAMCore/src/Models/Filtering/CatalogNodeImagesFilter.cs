using System.ComponentModel;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;

namespace Luminar.DAM.Core.Models.Filtering
{
    /// <summary>
    /// How a catalogue node's images are sorted: the order saved for the node, else the node
    /// kind's default.
    /// </summary>
    public abstract class CatalogNodeImagesFilter
    {
        private readonly IDAMSettings _settings;
        private SortSettingsDataModel _sortSettings;

        protected CatalogNodeImagesFilter(IDAMSettings settings, string extendedId)
        {
            _settings = settings;
            ExtendedId = extendedId;
        }

        /// <summary>
        /// The node's id, under which its order is saved.
        /// </summary>
        public string ExtendedId { get; }

        public virtual SortSettingsDataModel GetSortSettings()
        {
            return _sortSettings ??=
                _settings.ImagesSortSettings.Original.TryGetValue(ExtendedId, out var value) ? value : GetDefaultSortSettingsDataModel();
        }

        public virtual void SetSortSettings(SortSettingsDataModel sortSettings)
        {
            _settings.SaveImagesSortSettings(ExtendedId, sortSettings);
            _sortSettings = new SortSettingsDataModel(sortSettings.SortType, sortSettings.SortDirection);
        }

        /// <summary>
        /// Whether the node shows the image; every image by default.
        /// </summary>
        protected virtual bool OnFilter(IDAMImageModel model)
        {
            return true;
        }

        protected virtual SortSettingsDataModel GetDefaultSortSettingsDataModel()
        {
            return new SortSettingsDataModel(ListSortDirection.Descending);
        }
    }
}
