using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Enums;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Tabs;
using Luminar5.Core.Effects.EffectsGroups;
using Luminar5.Core.Effects.JsonConverters;
using Luminar5.Core.Providers;
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// The edit panel's layout as the program ships it: its buttons, the groups of tools under
    /// them, and the tab buttons they make.
    /// </summary>
    public class EditPanelLayoutTests
    {
        [Fact]
        public void TheShippedLayoutGivesTheToolsAndEditsButtonsWithTheirTools()
        {
            var filtersFactory = new Mock<IFiltersFactory>();
            var tabsFactory = new Mock<IFiltersTabsFactory>();
            var deserializer = new EditPanelLayoutDeserializer(new EffectsGroupsProvider(),
                new ItemInfoConverter(filtersFactory.Object), tabsFactory.Object);

            var buttons = deserializer.GetButtonsInfo();

            Assert.Equal(new[] { ButtonType.Tools, ButtonType.Edits }, buttons.Select(x => x.Identifier));
            var tools = Assert.IsAssignableFrom<IExtendedButtonInfo>(buttons[0]);
            // The first group, of no identifier, holds the tools the tools tab shows apart (crop,
            // the layer's properties).
            Assert.Equal(new[] { "", "Essentials", "Creative", "Portrait", "Professional" }, tools.Items.Select(x => x.Identifier));
            Assert.Equal(new[] { FilterType.Crop, FilterType.LayerProperties }, tools.Items[0].Items.Select(x => x.Identifier));
            var group = tools.Items[1];
            Assert.Equal(new[] { FilterType.RAW, FilterType.Develop }, group.Items.Take(2).Select(x => x.Identifier));

            group.Items[1].CreateView();
            filtersFactory.Verify(x => x.GetOrCreateView(FilterType.Develop, false));

            buttons[0].Create();
            buttons[1].Create();
            tabsFactory.Verify(x => x.CreateToolsButton(It.Is<List<IExtendedGroupInfo>>(g => g.SequenceEqual(tools.Items)), "Tools"));
            tabsFactory.Verify(x => x.CreateEditsButton("Edits"));
        }
    }
}
