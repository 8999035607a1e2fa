/*
 * Exercises the panel view-model base classes. The first test drives two collapsible panels
 * through a shared InstrumentCollapser by calling the commands a view raises at the start and end
 * of each animation. It checks that expanding a second panel collapses the first, keeps the
 * collapser busy until both animations end and makes the new model current. The second test builds
 * a tabbed view model over two tabs and checks that a tab change moves the selection and calls the
 * navigate-to and navigate-from hooks in order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Luminar.Filters.Models;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Base;
using Luminar.Filters.Tabs.Buttons;
using Luminar.Filters.ViewModels.Base;
using Moq;
using Xunit;

namespace Tests.LuminarFilters
{
    public class InstrumentPanelsTests
    {
        private class Panel : CollapsibleViewModel
        {
            public Panel(IInstrumentCollapser collapser, IInstrumentModel model) : base(collapser, model) { }
            protected override void ExpandFinished() { }
            protected override Task FinishCollapseAsync() => Task.CompletedTask;
        }

        private static async Task WaitUntil(Func<bool> condition)
        {
            // Polls every 10 ms for at most 200 tries, about 2 s, then asserts once more, so a
            // timeout fails while the condition is still false.
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(10);
            }

            Assert.True(condition());
        }

        [Fact]
        public async Task ExpandingATool_CollapsesTheOpenOne_AndMakesItsModelCurrent()
        {
            var collapser = new InstrumentCollapser();
            IInstrumentModel light = new Mock<IInstrumentModel>().Object, color = new Mock<IInstrumentModel>().Object;
            Panel first = new Panel(collapser, light), second = new Panel(collapser, color);

            // The view starts an expand and reports the end of each animation.
            first.ExpandStartedCommand.Execute();
            // The panel finishes expanding asynchronously after this command, hence the wait.
            first.ExpandFinishedCommand.Execute();
            await WaitUntil(() => !first.IsCollapsedWithAnimationCompleted);
            Assert.Same(light, collapser.CurrentInstrument);

            second.ExpandStartedCommand.Execute();
            // Starting the second expand collapses the first panel at once, and the collapser
            // stays busy until that collapse is reported finished.
            Assert.True(first.IsCollapsed);
            Assert.True(collapser.IsBusy);
            first.CollapseFinishedCommand.Execute();
            // The second panel expands only after the first one's collapse has finished.
            await WaitUntil(() => !second.IsCollapsed);
            second.ExpandFinishedCommand.Execute();
            await WaitUntil(() => !collapser.IsBusy);

            Assert.Same(color, collapser.CurrentInstrument);

            // A fast collapse of the current panel clears the current instrument without any
            // animation commands.
            second.FastCollapse();
            Assert.Null(collapser.CurrentInstrument);
        }

        private class Tab : BaseTabContent
        {
            public readonly List<string> Visits = new List<string>();
            public Tab(string typeName) : base(typeName, typeName) { }
            public override void OnNavigateTo() => Visits.Add("to");
            public override void OnNavigateFrom() => Visits.Add("from");
        }

        private class TabButton : TabButtonViewModel<Tab>
        {
            public TabButton(Tab tab) : base(tab) { }
            /// <summary>
            /// Maps the button's checked state onto the tab's IsSelected, which the test reads.
            /// </summary>
            protected override void SetTabIsChecked(bool value) => GetTab().IsSelected = value;
        }

        private class Tabs : TabbedViewModel<Tab>
        {
            private readonly List<ITabButton<Tab>> _buttons;
            public Tabs(params Tab[] tabs) : base(null, new Mock<IImageComposerStorage>().Object)
            {
                _buttons = new List<ITabButton<Tab>>();
                foreach (var tab in tabs) _buttons.Add(new TabButton(tab));
                // The buttons must exist before SetFirstTab, which takes them from GetTabButtons;
                // this selects Tools and navigates to it.
                SetFirstTab();
            }
            protected override List<ITabButton<Tab>> GetTabButtons() => _buttons;
        }

        [Fact]
        public void TabSwitch_ShowsTheChosenTab_AndLeavesTheOldOne()
        {
            Tab tools = new Tab("Tools"), edits = new Tab("Edits");
            var panel = new Tabs(tools, edits);
            Assert.Same(tools, panel.CurrentTab);
            Assert.True(tools.IsSelected);

            panel.ChangeTabCommand.Execute(panel.TabButtons[1]);

            Assert.Same(edits, panel.CurrentTab);
            Assert.True(edits.IsSelected);
            Assert.False(tools.IsSelected);
            // Tools was entered and then left, while Edits was only entered.
            Assert.Equal(new[] { "to", "from" }, tools.Visits);
            Assert.Equal(new[] { "to" }, edits.Visits);
        }
    }
}
