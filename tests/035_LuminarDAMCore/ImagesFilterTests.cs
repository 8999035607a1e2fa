/*
 * Sort settings for the search, recently added and node filters are written to a state settings
 * file in a temporary folder. New settings objects over the same file then read them back, as
 * after a restart. A second test shows that smart search forces search-index order, and that this
 * order persists until a new sort is set.
 */
using System;
using System.ComponentModel;
using System.IO;
using Luminar.DAM.Core.Models.Filtering.ImagesFilters;
using Luminar.DAM.Core.Models.Filtering.NodeFilters;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Interfaces;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class ImagesFilterTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), "state-" + Guid.NewGuid().ToString("N"), "state.xml");

        /// <summary>
        /// Dispose deletes the state file's folder, which the settings create when they write.
        /// </summary>
        public void Dispose() => Directory.Delete(Path.GetDirectoryName(_file), true);

        /// <summary>
        /// Each call gives an independent settings object over the same file, so any value read
        /// back through a new one must have been saved to disk.
        /// </summary>
        private DAMSettings CreateSettings()
        {
            var paths = new Mock<IDAMPathsProvider>();
            paths.Setup(p => p.GetStateSettingsFilePath()).Returns(_file);
            return new DAMSettings(new DAMStateSettings(paths.Object));
        }

        [Fact]
        public void SortOrders_AreSavedPerNode_AndReadBackAfterRestart()
        {
            var byName = new SortSettingsDataModel(SortTypeEnum.FileName, ListSortDirection.Ascending);
            // The search filter's order is kept under its name and the node filter's under its
            // node type; each is written through its own settings object.
            new SearchImagesFilter(CreateSettings(), "search").SetSortSettings(byName);
            new NodeFilter(CreateSettings(), SortSettingType.Album).SetSortSettings(new NodeSortSettingsDataModel(ListSortDirection.Descending));

            var settings = CreateSettings();
            Assert.Equal(SortTypeEnum.FileName, new SearchImagesFilter(settings, "search").GetSortSettings().SortType);
            // Keys never written keep their defaults: the recently added filter sorts by date
            // added, and the Folder node type stays ascending while Album reads back the saved
            // descending.
            Assert.Equal(SortTypeEnum.ByDateAdded, new RecentAddedImagesFilter(settings, "recent").GetSortSettings().SortType);
            Assert.Equal(ListSortDirection.Descending, new NodeFilter(settings, SortSettingType.Album).GetSortSettings().SortDirection);
            Assert.Equal(ListSortDirection.Ascending, new NodeFilter(settings, SortSettingType.Folder).GetSortSettings().SortDirection);
        }

        [Fact]
        public void SmartSearch_PinsBestMatch_AndKeepsTheSavedOrder()
        {
            var filter = new SearchImagesFilter(CreateSettings(), "search") { IsSmartSearch = true };

            // With smart search on, the requested Rating order is replaced by search index.
            filter.SetSortSettings(new SortSettingsDataModel(SortTypeEnum.Rating, ListSortDirection.Ascending));
            Assert.Equal(SortTypeEnum.BySearchIndex, filter.GetSortSettings().SortType);

            // Turning smart search off keeps the search-index order until a new sort is set; after
            // that, Rating is stored as asked.
            filter.IsSmartSearch = false;
            Assert.Equal(SortTypeEnum.BySearchIndex, filter.GetSortSettings().SortType);
            filter.SetSortSettings(new SortSettingsDataModel(SortTypeEnum.Rating, ListSortDirection.Ascending));
            Assert.Equal(SortTypeEnum.Rating, filter.GetSortSettings().SortType);
        }
    }
}
