/*
 * Builds tool groups from mocked items whose views carry instruments with all properties set up,
 * so the values a group writes onto each instrument can be read back. One test drives a group
 * directly; the other goes through the tools tab, where mocked settings record which groups are
 * collapsed.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Settings;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Luminar.RightPanel.ViewModels.Tabs;
using Luminar.RightPanel.ViewModels.TabsContent;
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.LuminarRightPanel
{
    /// <summary>
    /// The tools tab: each group shows the tools of its layout that this machine supports, marked
    /// with the group's name, paid mark and icon colours, and the groups left collapsed are saved.
    /// </summary>
    public class ToolsTabTests
    {
        /// <summary>
        /// The item's Identifier and its instrument's FilterType hold the same value, so the tests
        /// can read the type back from Data. SetupAllProperties makes the instrument keep
        /// IconColor, IsPaidTool and GroupIdentifier as the group sets them.
        /// </summary>
        private static IItemInfo Item(FilterType type)
        {
            var instrument = new Mock<IInstrument>();
            instrument.SetupAllProperties();
            instrument.SetupGet(x => x.FilterType).Returns(type);
            var view = new Mock<IFilterView>();
            view.SetupGet(x => x.Data).Returns(instrument.Object);
            var item = new Mock<IItemInfo>();
            item.SetupGet(x => x.Identifier).Returns(type);
            item.Setup(x => x.CreateView(It.IsAny<bool>())).Returns(view.Object);
            return item.Object;
        }

        /// <summary>
        /// The colour provider returns a string made from an IconColor's upper and lower colours
        /// and its index and total count, so the asserts can see the position each tool got. The
        /// asserts show that #A and #B become the upper and lower colours.
        /// </summary>
        private static FiltersGroupViewModel Group(string identifier, string hint, IFiltersAvailabilityProvider availability, params FilterType[] tools)
        {
            var colors = new Mock<IFilterIconsColorProvider>();
            colors.Setup(x => x.GetIconColor(It.IsAny<IconColor>()))
                .Returns((IconColor c) => $"{c.UpperColor}-{c.LowerColor}:{c.Index}/{c.TotalCount}");
            var info = new ExtendedGroupInfo(identifier, "type", hint, "#A", "#B", tools.Select(Item).ToList());
            // The group only keeps the services its tools use; none is called here.
            return new FiltersGroupViewModel(null, null, null, colors.Object, availability, info, null, null, null);
        }

        [Fact]
        public void AGroup_ShowsItsSupportedTools_MarkedWithTheGroupsNamePaidMarkAndColours()
        {
            var availability = new Mock<IFiltersAvailabilityProvider>();
            // Crop is reported as not supported, so Extensions keeps two of its three tools.
            availability.SetupGet(x => x.NotSupportedFilters).Returns(new[] { FilterType.Crop });
            FiltersGroupViewModel extensions = Group("Extensions", "Extensions", availability.Object, FilterType.Crop, FilterType.Enhance, FilterType.Tune);
            FiltersGroupViewModel essentials = Group("Essentials", "Essentials", availability.Object, FilterType.Enhance);

            extensions.SetCurrentLayer(new LayerInfo(LayerTypeEnum.Image, false));
            // The layer is set twice on the same group, and the tool list must still hold each
            // supported tool once, not twice.
            extensions.SetCurrentLayer(new LayerInfo(LayerTypeEnum.Image, false));
            essentials.SetCurrentLayer(new LayerInfo(LayerTypeEnum.Image, false));

            Assert.Equal(new[] { FilterType.Enhance, FilterType.Tune }, extensions.Filters.Select(x => x.Data.FilterType));
            // Colours count only the tools that are shown. Two tools give indexes 0 and 1 out of a
            // total of 2, so the dropped Crop takes no position.
            Assert.Equal(new[] { "#A-#B:0/2", "#A-#B:1/2" }, extensions.Filters.Select(x => x.Data.IconColor));
            // Enhance is paid in Extensions but not in Essentials with the same layer, so the paid
            // mark depends on the group and not on the tool.
            Assert.All(extensions.Filters, x => Assert.True(x.Data.IsPaidTool));
            Assert.All(extensions.Filters, x => Assert.Equal("Extensions", x.Data.GroupIdentifier));
            Assert.False(essentials.Filters.Single().Data.IsPaidTool);
        }

        [Fact]
        public void TheToolsTab_PassesTheLayerToItsGroups_AndSavesWhichOfThemAreCollapsed()
        {
            var settings = new Mock<ICommonSettings>();
            var composers = new Mock<IImageComposerStorage>();
            // Only the composer storage, the settings and an aggregator are given; the other
            // services stay null for these two calls.
            var tab = new ToolsTabViewModel(null, composers.Object, null, null, settings.Object, null, new EventAggregator(), "Tools");
            FiltersGroupViewModel open = Group("Essentials", "Essentials", null, FilterType.Enhance);
            FiltersGroupViewModel closed = Group("Creative", "Creative", null, FilterType.Tune);
            // Creative is marked collapsed. Essentials keeps its default, which the save treats as
            // expanded.
            closed.IsExpanded = false;
            tab.FilterGroups.Add(open);
            tab.FilterGroups.Add(closed);

            // The groups here have no availability provider, and each still shows its one tool.
            tab.SetCurrentLayer(new LayerInfo(LayerTypeEnum.Image, false));
            tab.SaveFiltersGroupsExpandedStates();

            Assert.Equal(ButtonType.Tools, tab.Type);
            Assert.Single(open.Filters);
            Assert.Single(closed.Filters);
            // Saving writes every group: the expanded group is removed from the collapsed list,
            // the collapsed one is added, and the expanded one is never added.
            settings.Verify(x => x.DeleteCollapsedFilterGroup("Essentials"));
            settings.Verify(x => x.AddCollapsedFilterGroup("Creative"));
            settings.Verify(x => x.AddCollapsedFilterGroup("Essentials"), Times.Never);
        }
    }
}
