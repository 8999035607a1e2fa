/*
 * Tests the hot and cold pixels view model through the ShowHideClipping command mediator that the
 * static IOContainer gives it, and through the events it hears. Each run of the command toggles
 * both kinds together, and the published list grows by one ClippingVisibilityChangedEvent per flag
 * changed, true only while both are on. A new document hides both without publishing, and entering
 * certain sections disables the command. The class shares the IOContainer collection because its
 * constructor replaces that static container.
 */
using System.Collections.Generic;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using Common.ShowHotAndColdPixelsPanel.ViewModels;
using Moq;
using Unity;
using Xunit;
using static Common.Infrastructure.Logics.EventContainer;

namespace Tests.CommonShowHotAndColdPixelsPanel
{
    [Collection("IOContainer")]
    public class ShowHotAndColdPixelsViewModelTests
    {
        private readonly CommandMediator _showHideClipping = new CommandMediator();
        /// <summary>
        /// Records every clipping visibility event published while this test's instance is
        /// subscribed.
        /// </summary>
        private readonly List<bool> _published = new List<bool>();
        private readonly ShowHotAndColdPixelsViewModel _viewModel;

        public ShowHotAndColdPixelsViewModelTests()
        {
            var tools = new Mock<ToolsCommandManager>();
            tools.SetupGet(t => t.ShowHideClipping).Returns(_showHideClipping);
            var mediators = new Mock<ICommonCommandMediatorContainer>();
            mediators.Setup(m => m.ToolsCommands).Returns(tools.Object);
            IOContainer.Instance = new UnityContainer().RegisterInstance(mediators.Object);

            // No UI thread here: the model takes these events on the publisher's thread.
            EventInstance.EventAggregator.GetEvent<NewDocumentCreated>().SynchronizationContext = null;
            EventInstance.EventAggregator.GetEvent<NavigationToModuleEvent>().SynchronizationContext = null;
            EventInstance.EventAggregator.GetEvent<ClippingVisibilityChangedEvent>().Subscribe(_published.Add);

            _viewModel = new ShowHotAndColdPixelsViewModel();
        }

        // The layers service's signatures carry WPF types, so no document here has one: the model
        // then leaves the layers alone, and only the flags and the published state are seen.
        [Fact]
        public void ShowHideClipping_ShowsBothKinds_ThenHidesBoth_AndPublishesTrueOnlyWhenBothAreShown()
        {
            _showHideClipping.Execute();

            Assert.True(_viewModel.ShowHotPixels && _viewModel.ShowColdPixels);
            // The flags change one after the other: with only one kind shown the first entry is
            // false, and with both shown the second is true.
            Assert.Equal(new[] { false, true }, _published);

            _showHideClipping.Execute();

            Assert.False(_viewModel.ShowHotPixels || _viewModel.ShowColdPixels);
            // Hiding adds two false entries, since at neither step are both kinds shown.
            Assert.Equal(new[] { false, true, false, false }, _published);
        }

        [Fact]
        public void NewDocument_HidesBothKinds_WithoutPublishing()
        {
            _showHideClipping.Execute();
            var changed = new List<string>();
            _viewModel.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);

            EventInstance.EventAggregator.GetEvent<NewDocumentCreated>().Publish(new Mock<IImageDocument>().Object);

            Assert.False(_viewModel.ShowHotPixels || _viewModel.ShowColdPixels);
            // Cold is cleared before hot, each raising PropertyChanged, while _published still
            // holds only the two entries from the show, so the reset publishes nothing.
            Assert.Equal(new[] { "ShowColdPixels", "ShowHotPixels" }, changed);
            Assert.Equal(new[] { false, true }, _published);
        }

        [Fact]
        public void ShowHideClipping_IsDisabledInTheListedSectionsOnly()
        {
            Assert.True(_showHideClipping.CanExecute());

            // Histogram, Geometric, Local, Others and RecordedAction each disable the command on
            // entry, and Crop afterwards enables it again.
            foreach (var section in new[] { NavigationToViewEnum.Histogram, NavigationToViewEnum.Geometric, NavigationToViewEnum.Local,
                NavigationToViewEnum.Others, NavigationToViewEnum.RecordedAction })
            {
                EventInstance.EventAggregator.GetEvent<NavigationToModuleEvent>().Publish(section);
                Assert.False(_showHideClipping.CanExecute());
            }

            EventInstance.EventAggregator.GetEvent<NavigationToModuleEvent>().Publish(NavigationToViewEnum.Crop);
            Assert.True(_showHideClipping.CanExecute());
        }
    }
}
