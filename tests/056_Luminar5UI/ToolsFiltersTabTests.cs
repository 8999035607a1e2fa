/*
 * Builds the tools tab with L5FiltersTabsFactory from groups of FilterInfo items, plus settings
 * that list the favourite tools by name. The tests then read the tab's groups and the filters each
 * group shows. Item gives every FilterType a Moq instrument and a view, which the shared
 * IFiltersFactory returns for that type. It also keeps the instrument in _tools so that a test can
 * later raise FavoritesChanged on it. Each test calls SetCurrentLayer with an image layer before
 * it reads the groups. The second test reads the tab's crop view by reflection and polls with
 * CatalogueFixture.WaitUntilAsync until a favourite change shows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Models;
using Common.Settings;
using Common.Web.Licensing;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Luminar.RightPanel.ViewModels.Tabs;
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using Luminar5.UI.ViewModels.RightPanel.Tabs.Factories;
using Moq;
using Prism.Events;
using Tests.LuminarDAMCore;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The tools tab the tabs factory makes: each group lists its tools, and the user's favourite
    /// tools stand in the favourites group, taken out of their own groups.
    /// </summary>
    public class ToolsFiltersTabTests
    {
        /// <summary>
        /// One views factory is shared by all items; each call to Item adds a setup for its own
        /// FilterType.
        /// </summary>
        private readonly Mock<IFiltersFactory> _views = new();
        /// <summary>
        /// Holds the instrument made for each FilterType; a second Item call for the same type
        /// replaces the entry.
        /// </summary>
        private readonly Dictionary<FilterType, Mock<IInstrument>> _tools = new();

        private IItemInfo Item(FilterType type)
        {
            var instrument = new Mock<IInstrument>();
            // SetupAllProperties lets the instrument keep the values the tab sets on it, while
            // FilterType stays fixed to type.
            instrument.SetupAllProperties();
            instrument.SetupGet(x => x.FilterType).Returns(type);
            _tools[type] = instrument;
            var view = new Mock<IFilterView>();
            view.SetupGet(x => x.Data).Returns(instrument.Object);
            // The same view is returned for this type whatever the bool argument is.
            _views.Setup(x => x.GetOrCreateView(type, It.IsAny<bool>())).Returns(view.Object);
            return new FilterInfo { Identifier = type, FiltersFactory = _views.Object };
        }

        [Fact]
        public void TheToolsTab_ListsEachGroupsTools_WithTheFavouritesInTheirOwnGroup()
        {
            var settings = new Mock<ICommonSettings>();
            settings.Setup(x => x.GetCollapsedFilterGroups()).Returns(new HashSet<string>());
            // Favourites are stored as the FilterType's name string; here Tune is the only one.
            settings.Setup(x => x.GetFavoriteTools()).Returns(new[] { FilterType.Tune.ToString() });
            settings.SetupGet(x => x.IsDefaultFavoriteToolsAdded).Returns(true);
            settings.SetupGet(x => x.IsFavoriteToolsOrdered).Returns(true);
            var colors = Mock.Of<IFilterIconsColorProvider>(c => c.GetIconColor(It.IsAny<Common.Core.DataModels.IconColor>()) == "#FFFFFF");
            var groups = new List<IExtendedGroupInfo>
            {
                new ExtendedGroupInfo(string.Empty, "Group", "First", "#A", "#B", new List<IItemInfo> { Item(FilterType.Crop) }),
                new ExtendedGroupInfo("Essentials", "Group", "Essentials", "#A", "#B", new List<IItemInfo> { Item(FilterType.Enhance), Item(FilterType.Tune) }),
            };
            var factory = new L5FiltersTabsFactory(new EventAggregator(), null, null, null, null, colors, null, null, null,
                Mock.Of<IImageComposerStorage>(), settings.Object, null, null, Mock.Of<IFiltersAvailabilityProvider>(), null, null, null,
                Mock.Of<ILicenseChecker>());

            // The button's tab is cast to ToolsTabViewModel so that FilterGroups can be read.
            var tab = (ToolsTabViewModel)factory.CreateToolsButton(groups, "Tools").GetTab();
            tab.SetCurrentLayer(new LayerInfo(LayerTypeEnum.Image, false));

            // Worked through: Essentials lists Enhance and Tune, and Tune is a favourite, so
            // Favorites holds Tune and Essentials keeps only Enhance.
            Assert.Equal(new[] { "Favorites", "Essentials" }, tab.FilterGroups.Select(g => g.TypeName));
            Assert.Equal(new[] { FilterType.Tune }, tab.FilterGroups[0].Filters.Select(f => f.Data.FilterType));
            Assert.Equal(new[] { FilterType.Enhance }, tab.FilterGroups[1].Filters.Select(f => f.Data.FilterType));
        }

        /// <summary>
        /// Crop (a favourite from the start) taken out of the favourites goes back to the group of no
        /// name, where the tools page shows it, and goes back on adding it.
        /// </summary>
        [Fact]
        public async Task CropTakenOutOfTheFavourites_ShowsOnTheToolsPage_AndGoesBackOnAdding()
        {
            var settings = new Mock<ICommonSettings>();
            settings.Setup(x => x.GetCollapsedFilterGroups()).Returns(new HashSet<string>());
            // Crop is the only favourite at the start.
            settings.Setup(x => x.GetFavoriteTools()).Returns(new[] { FilterType.Crop.ToString() });
            settings.SetupGet(x => x.IsDefaultFavoriteToolsAdded).Returns(true);
            settings.SetupGet(x => x.IsFavoriteToolsOrdered).Returns(true);
            var colors = Mock.Of<IFilterIconsColorProvider>(c => c.GetIconColor(It.IsAny<Common.Core.DataModels.IconColor>()) == "#FFFFFF");
            // newViews builds a view for any instrument, with that instrument as its Data.
            var newViews = new Mock<IFilterViewFactory>();
            newViews.Setup(x => x.GetFilterView(It.IsAny<IInstrument>(), It.IsAny<bool>())).Returns<IInstrument, bool>((data, _) => Mock.Of<IFilterView>(v => v.Data == data));
            var groups = new List<IExtendedGroupInfo>
            {
                new ExtendedGroupInfo(string.Empty, "Group", string.Empty, "#A", "#B", new List<IItemInfo> { Item(FilterType.Crop), Item(FilterType.LayerProperties) }),
                new ExtendedGroupInfo("Essentials", "Group", "Essentials", "#A", "#B", new List<IItemInfo> { Item(FilterType.Enhance) }),
            };
            // Unlike the first test, this factory also gets the shared views factory and newViews.
            var factory = new L5FiltersTabsFactory(new EventAggregator(), null, null, _views.Object, newViews.Object, colors, null, null, null,
                Mock.Of<IImageComposerStorage>(), settings.Object, null, null, Mock.Of<IFiltersAvailabilityProvider>(), null, null, null,
                Mock.Of<ILicenseChecker>());
            var tab = (ToolsTabViewModel)factory.CreateToolsButton(groups, "Tools").GetTab();
            // The page's bindings (the tab is internal to its part).
            IFilterView Shown(string view) => (IFilterView)tab.GetType().GetProperty(view).GetValue(tab);
            tab.SetCurrentLayer(new LayerInfo(LayerTypeEnum.Image, false));
            // While Crop is a favourite, CropFilterView is null.
            Assert.Null(Shown("CropFilterView"));

            // FavoritesChanged(Crop, true) sets CropFilterView and empties the first group; the
            // wait polls until both are true.
            _tools[FilterType.Crop].Raise(x => x.FavoritesChanged += null, FilterType.Crop, true);
            await CatalogueFixture.WaitUntilAsync(() => Shown("CropFilterView") != null && tab.FilterGroups[0].Filters.Count == 0);

            // With false, CropFilterView is cleared again and Crop is back as the first group's
            // only filter.
            _tools[FilterType.Crop].Raise(x => x.FavoritesChanged += null, FilterType.Crop, false);
            await CatalogueFixture.WaitUntilAsync(() => Shown("CropFilterView") == null);
            Assert.Equal(FilterType.Crop, Assert.Single(tab.FilterGroups[0].Filters).Data.FilterType);
        }
    }
}
