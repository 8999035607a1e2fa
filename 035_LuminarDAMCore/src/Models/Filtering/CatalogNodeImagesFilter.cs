/*
 * Sorts and filters a catalogue node's images. The sort order is read once from the saved settings
 * by the node's id, or else from the node kind's default, and then cached. Setting the order saves
 * it and replaces the cache. Subclasses choose which images pass by overriding OnFilter and the
 * default order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Models.Filtering
{
    /// <summary>
    /// How a catalogue node's images are sorted: the order saved for the node, else the node
    /// kind's default.
    /// </summary>
    public abstract class CatalogNodeImagesFilter
    {
        private readonly IDAMSettings _settings;
        /// <summary>
        /// Null until first read. From then on, changes to the saved settings are not seen until
        /// SetSortSettings.
        /// </summary>
        private SortSettingsDataModel _sortSettings;
        private readonly FilterSettingsDataModel _filterSettings = new FilterSettingsDataModel();

        protected CatalogNodeImagesFilter(IDAMSettings settings, string extendedId)
        {
            _settings = settings;
            ExtendedId = extendedId;
        }

        /// <summary>
        /// The node's id, under which its order is saved.
        /// </summary>
        public string ExtendedId { get; }

        /// <summary>
        /// The node's filters, as the node sets them.
        /// </summary>
        public FilterSettingsDataModel GetFilterSettings() => _filterSettings;

        public virtual SortSettingsDataModel GetSortSettings()
        {
            return _sortSettings ??=
                _settings.ImagesSortSettings.Original.TryGetValue(ExtendedId, out var value) ? value : GetDefaultSortSettingsDataModel();
        }

        public virtual void SetSortSettings(SortSettingsDataModel sortSettings)
        {
            _settings.SaveImagesSortSettings(ExtendedId, sortSettings);
            // The cache takes a new instance built from the type and direction, not the caller's
            // object.
            _sortSettings = new SortSettingsDataModel(sortSettings.SortType, sortSettings.SortDirection);
        }

        /// <summary>
        /// Whether the node shows the image; every image by default.
        /// </summary>
        /// <summary>
        /// The images the filter lets through, in its sort order.
        /// </summary>
        public IEnumerable<IDAMImageModel> Filter(IEnumerable<IDAMImageModel> images)
        {
            SortSettingsDataModel sortSettings = GetSortSettings();
            // The filter runs once, into a list, before sorting.
            List<IDAMImageModel> filtered = images.Where(OnFilter).ToList();
            // These sort types keep the order the images came in, after filtering.
            if (sortSettings.SortType is SortTypeEnum.None or SortTypeEnum.Relevance or SortTypeEnum.BySearchIndex)
            {
                return filtered;
            }
            Func<IDAMImageModel, IComparable> key = GetSortKey(sortSettings.SortType);
            // Ties are broken by Id in the same direction. Two 3-star images with ids 7 and 9 come
            // as 7, 9 ascending and 9, 7 descending.
            return sortSettings.SortDirection == ListSortDirection.Ascending
                ? filtered.OrderBy(key).ThenBy(x => x.Id)
                : filtered.OrderByDescending(key).ThenByDescending(x => x.Id);
        }

        /// <summary>
        /// Quality is the pixel count computed in long: 6000 by 4000 gives 24,000,000, and the cast
        /// keeps large products from overflowing int.
        /// </summary>
        private static Func<IDAMImageModel, IComparable> GetSortKey(SortTypeEnum sortType)
        {
            // Any other sort type sorts by the date from the image's attributes.
            return sortType switch
            {
                SortTypeEnum.DeletionDate => x => x.DBImage.UserAttributes.TrashedDate,
                SortTypeEnum.EditTime => x => x.LastEditTimestamp,
                SortTypeEnum.Flag => x => (int)x.ImageFlag,
                SortTypeEnum.Rating => x => x.Rating,
                SortTypeEnum.FileName => x => x.GetFileName() ?? string.Empty,
                SortTypeEnum.FileType => x => Path.GetExtension(x.GetFileName() ?? string.Empty),
                SortTypeEnum.FileSize => x => x.DBImage.FileSize,
                SortTypeEnum.ByDateAdded => x => x.DBImage.ImportDate,
                SortTypeEnum.ByImagesQuality => x => (long)x.Width * x.Height,
                _ => x => x.ImageAttributesModel.GetImageDateTime()
            };
        }

        protected virtual bool OnFilter(IDAMImageModel model)
        {
            // By default every image passes.
            return true;
        }

        protected virtual SortSettingsDataModel GetDefaultSortSettingsDataModel()
        {
            // The default order is descending.
            return new SortSettingsDataModel(ListSortDirection.Descending);
        }
    }
}
