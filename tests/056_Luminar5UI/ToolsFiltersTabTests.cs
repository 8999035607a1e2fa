using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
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
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The tools tab the tabs factory makes: each group lists its tools, and the user's favourite
    /// tools stand in the favourites group, taken out of their own groups.
    /// </summary>
    public class ToolsFiltersTabTests
    {
        private readonly Mock<IFiltersFactory> _views = new();

        private IItemInfo Item(FilterType type)
        {
            var instrument = new Mock<IInstrument>();
            instrument.SetupAllProperties();
            instrument.SetupGet(x => x.FilterType).Returns(type);
            var view = new Mock<IFilterView>();
            view.SetupGet(x => x.Data).Returns(instrument.Object);
            _views.Setup(x => x.GetOrCreateView(type, It.IsAny<bool>())).Returns(view.Object);
            return new FilterInfo { Identifier = type, FiltersFactory = _views.Object };
        }

        [Fact]
        public void TheToolsTab_ListsEachGroupsTools_WithTheFavouritesInTheirOwnGroup()
        {
            var settings = new Mock<ICommonSettings>();
            settings.Setup(x => x.GetCollapsedFilterGroups()).Returns(new HashSet<string>());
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

            var tab = (ToolsTabViewModel)factory.CreateToolsButton(groups, "Tools").GetTab();
            tab.SetCurrentLayer(new LayerInfo(LayerTypeEnum.Image, false));

            Assert.Equal(new[] { "Favorites", "Essentials" }, tab.FilterGroups.Select(g => g.TypeName));
            Assert.Equal(new[] { FilterType.Tune }, tab.FilterGroups[0].Filters.Select(f => f.Data.FilterType));
            Assert.Equal(new[] { FilterType.Enhance }, tab.FilterGroups[1].Filters.Select(f => f.Data.FilterType));
        }
    }
}
