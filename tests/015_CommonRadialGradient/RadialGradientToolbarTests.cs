/*
 * Tests the radial gradient toolbar view model over a RadialGradientModel with no image open. The
 * constructor puts mocked command mediators into the static IOContainer, where the toolbar's code
 * reaches for the commands it wires up. The class shares the IOContainer collection, so it does
 * not run in parallel with other tests that replace the container. The tests check that done and
 * cancel both navigate to the workspace, and that layout name and show-mask events reach the
 * toolbar only between OnNavigateTo and OnNavigateFrom.
 */
using System.Collections.Generic;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Managers.Layers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using Common.RadialGradient.Models;
using Common.RadialGradient.ViewModels;
using Moq;
using Unity;
using Xunit;
using static Common.Infrastructure.Logics.EventContainer;

namespace Tests.CommonRadialGradient
{
    /// <summary>
    /// The radial gradient's toolbar over its model, with no image open.
    /// </summary>
    [Collection("IOContainer")]
    public class RadialGradientToolbarTests
    {
        /// <summary>
        /// A mocked class rather than an interface, so RadialDone must be overridable for SetupGet;
        /// the test later executes RadialDone through this same mock, the instance the container
        /// hands out.
        /// </summary>
        private readonly Mock<ModesCommandManager> _modes = new Mock<ModesCommandManager>();
        private readonly ToolBarViewModel _toolbar;

        public RadialGradientToolbarTests()
        {
            _modes.SetupGet(m => m.RadialDone).Returns(new CommandMediator());
            var masks = new Mock<MaskCommandManager>();
            // Each mask command answers true to CanExecute, so none of them is disabled while the
            // toolbar is built.
            masks.SetupGet(m => m.FillMask).Returns(new CommandMediator { FunctionCanExecute = () => true });
            masks.SetupGet(m => m.CopyMask).Returns(new CommandMediator { FunctionCanExecute = () => true });
            masks.SetupGet(m => m.PasteMask).Returns(new CommandMediator { FunctionCanExecute = () => true });
            masks.SetupGet(m => m.InvertMask).Returns(new CommandMediator { FunctionCanExecute = () => true });
            var mediators = new Mock<ICommonCommandMediatorContainer>();
            mediators.SetupGet(m => m.ModesCommands).Returns(_modes.Object);
            mediators.SetupGet(m => m.MaskCommands).Returns(masks.Object);
            IOContainer.Instance = new UnityContainer().RegisterInstance(mediators.Object);
            // The model gets null for its other arguments and loose mocks for storage and brush
            // history, which leaves it with no image.
            _toolbar = new ToolBarViewModel(new RadialGradientModel(null, Mock.Of<IImageComposerStorage>(), null, null, Mock.Of<IBrushHistoryManager>()));
        }

        [Fact]
        public void RadialDoneAndCancel_LeaveForTheWorkspace()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.RadialGradient);
            // Executing the mediator directly, as a toolbar button would, is expected to move from
            // RadialGradient to Workspace.
            _modes.Object.RadialDone.Execute();
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Workspace));

            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.RadialGradient);
            _toolbar.CancelCommand.Execute();
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Workspace));
        }

        [Fact]
        public void WhileNavigated_TheLayoutNameAndShowMaskReachTheToolbar_AndNotAfter()
        {
            var visibility = new List<bool>();
            _toolbar.MaskVisibilityChanged += visibility.Add;
            var document = new Mock<IImageDocument>();
            document.SetupGet(d => d.CurrentLayout).Returns(Layout("Layer 1"));
            var events = EventInstance.EventAggregator;

            _toolbar.OnNavigateTo(document.Object);
            Assert.Equal("Layer 1", _toolbar.SelectedLayoutName);
            // Entering the toolbar is also expected to set RadialMask as the current mask mode.
            Assert.Equal(NavigationToViewEnum.RadialMask, _toolbar.CurrentMaskMode);
            events.GetEvent<CurrentLayoutChanged>().Publish(Layout("Layer 2"));
            events.GetEvent<ShowMask>().Publish(true);
            Assert.Equal("Layer 2", _toolbar.SelectedLayoutName);
            Assert.True(_toolbar.IsMaskVisible);

            // After OnNavigateFrom, the toolbar keeps Layer 2 and raises no further
            // MaskVisibilityChanged, so the list holds only the true published while it was
            // navigated.
            _toolbar.OnNavigateFrom();
            events.GetEvent<CurrentLayoutChanged>().Publish(Layout("Layer 3"));
            events.GetEvent<ShowMask>().Publish(false);
            Assert.Equal("Layer 2", _toolbar.SelectedLayoutName);
            Assert.Equal(new[] { true }, visibility);
        }

        /// <summary>
        /// Builds a layout whose only set-up member is Name; its other members return Moq defaults.
        /// </summary>
        private static ILayout Layout(string name)
        {
            var layout = new Mock<ILayout>();
            layout.SetupGet(l => l.Name).Returns(name);
            return layout.Object;
        }
    }
}
