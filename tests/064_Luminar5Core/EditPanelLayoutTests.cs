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
            var group = Assert.Single(tools.Items);
            Assert.Equal("Essentials", group.Identifier);
            Assert.Equal(new[] { FilterType.RAW, FilterType.LensCorrections }, group.Items.Select(x => x.Identifier));

            group.Items[1].CreateView();
            filtersFactory.Verify(x => x.GetOrCreateView(FilterType.LensCorrections, false));

            buttons[0].Create();
            buttons[1].Create();
            tabsFactory.Verify(x => x.CreateToolsButton(It.Is<List<IExtendedGroupInfo>>(g => g.Single() == group), "Tools"));
            tabsFactory.Verify(x => x.CreateEditsButton("Edits"));
        }
    }
}
