/*
 * Drives the tool keys through the tools command manager taken from the registered command
 * mediator container, with a ToolsMediatorCommandManager built over test doubles as the handler
 * behind those commands. The constructor registers a fresh mediator container in the static
 * IOContainer and switches navigation to Develop. Because that is shared static state, the class
 * joins the IOContainer collection, and xUnit runs the classes in one collection one after
 * another. MakeHandler must run before the keys are used; the handler instance is not kept, so it
 * works through what its constructor does. One test checks when the clone key is enabled and which
 * panels it expands. The other checks that the brush and radial keys reach the mask navigator only
 * when the open tool is unlocked.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Luminar.Core.Logics;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators.CommandManagers;
using Luminar.DAM.Core.Models;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Luminar5.Core.Filters;
using Luminar5.Core.Filters.Factories;
using Moq;
using Unity;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The tools' keys as 038's shortcuts bind them (the mediators' delegate commands), through the
    /// handler the main content makes at start, 035's tools command manager: the open tool's panel is
    /// found by its kind in the filters factory's instruments and expanded, and the masks are chosen
    /// for the open tool.
    /// </summary>
    [Collection("IOContainer")]
    public class ToolsMediatorCommandManagerTests
    {
        /// <summary>
        /// A tool panel of the kind given, on the base the clone and erase panels have.
        /// </summary>
        private class Panel : InstrumentViewModel
        {
            /// <summary>
            /// Builds a real InstrumentViewModel whose model is a Moq stub that reports only the
            /// given filter type, the kind the handler uses to find the panel; the other services
            /// are loose mocks.
            /// </summary>
            public Panel(NavigationToViewEnum mode, FilterType kind, IInstrumentCollapser collapser)
                : base(mode, collapser, Mock.Of<IInstrumentModel>(m => m.FilterType == kind), null,
                    Mock.Of<ICommonSettings>(), Mock.Of<IFeaturesDiscoverabilityHelper>(), Mock.Of<IFreemiumFeatureHelper>(), Mock.Of<IApplicationInfo>())
            {
            }

            /// <summary>
            /// The abstract command bodies are empty because these tests only use collapse and
            /// expand.
            /// </summary>
            protected override void DeleteCommandExecute() { }
            protected override void RemoveEditCommandExecute() { }
            protected override void QuickCompareCommandExecute(bool? isQuickCompare) { }
        }

        /// <summary>
        /// One collapser is shared by the panels and the handler; in the clone test it is also
        /// passed as the open-tool storage, so the current tool is whatever it last expanded.
        /// </summary>
        private readonly InstrumentCollapser _collapser = new InstrumentCollapser();
        private readonly GalleryManager _gallery = new GalleryManager();
        private readonly Mock<IMaskNavigator> _masks = new Mock<IMaskNavigator>();
        /// <summary>
        /// A mock, so the mask test can switch the open tool between a locked one and an unlocked
        /// one.
        /// </summary>
        private readonly Mock<ICurrentInstrumentStorage> _openTool = new Mock<ICurrentInstrumentStorage>();
        /// <summary>
        /// Holds the panels that the expander searches by kind; the clone test adds them before the
        /// handler is made.
        /// </summary>
        private readonly InstrumentsStorage _instruments = new InstrumentsStorage();
        private readonly ToolsCommandManager _tools;

        public ToolsMediatorCommandManagerTests()
        {
            // Gives each test fresh command mediators in the static container, so commands wired
            // by earlier handlers are not reused.
            IOContainer.Instance = new UnityContainer().RegisterInstance<ICommonCommandMediatorContainer>(new LuminarCommandMediatorContainer(null));
            _tools = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ToolsCommands;
            // Every test starts in the Develop module; the clone test later checks that navigation
            // has moved to the clone view.
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Develop);
        }

        private void MakeHandler(ICurrentInstrumentStorage openTool)
        {
            // The edit panel is the right panel's tools panel.
            var rightPanel = Mock.Of<IRightPanelNavigationModel>(r => r.IsCurrentMode(NavigationToViewRightPanelEnum.Develop));
            // The right-panel mock reports Develop as its current mode, and the expander is built
            // over this test's instrument storage, so the handler finds the panels added there.
            new ToolsMediatorCommandManager(_gallery, Mock.Of<IPluginHelper>(), new InstrumentExpander(_instruments), _collapser,
                NavigationManager.Instance, _masks.Object, openTool, rightPanel, Mock.Of<IToolsFiltersTabStateNotifier>());
        }

        [Fact]
        public void CloneKey_ExpandsTheClonePanel_OnlyWhileAnImageIsOpenAndOutOfTheTrash()
        {
            var erase = new Panel(NavigationToViewEnum.Erase, FilterType.Erase, _collapser);
            var clone = new Panel(NavigationToViewEnum.CloneStampInstrument, FilterType.CloneStamp, _collapser);
            _instruments.TryAdd(erase);
            _instruments.TryAdd(clone);
            MakeHandler(_collapser);
            // A delegate command gives the test the same CanExecute and Execute that a key binding
            // calls.
            var sKey = _tools.CloneNStamp.ToDelegateCommand();

            // With no image selected the key is disabled, and selecting a trashed image keeps it
            // disabled.
            Assert.False(sKey.CanExecute());
            _gallery.SelectImage(Mock.Of<IDAMImageModel>(i => i.IsTrashed));
            Assert.False(sKey.CanExecute());
            // Executing while disabled expands nothing: the clone panel stays collapsed.
            sKey.Execute();
            Assert.True(clone.IsCollapsed);

            _gallery.SelectImage(Mock.Of<IDAMImageModel>());
            // With an ordinary open image the key expands the clone panel, collapses the erase
            // panel and makes the clone model current in the collapser.
            sKey.Execute();

            Assert.False(clone.IsCollapsed);
            Assert.True(erase.IsCollapsed);
            Assert.Same(clone.InstrumentModel, _collapser.CurrentInstrument);
            // The panel's view reports its expansion; the panel then opens its view, the clone view.
            clone.ExpandFinishedCommand.Execute();
            Assert.True(NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.CloneStamp));
            // With the CloneStamp module now open, the key is disabled again.
            Assert.False(sKey.CanExecute());
        }

        [Fact]
        public void BrushAndRadialKeys_ChooseTheOpenToolsMask_UnlessTheToolIsLocked()
        {
            MakeHandler(_openTool.Object);
            _gallery.SelectImage(Mock.Of<IDAMImageModel>());
            var bKey = _tools.Brush.ToDelegateCommand();
            var gKey = _tools.Radial.ToDelegateCommand();

            // The brush key is disabled while there is no open tool, and it stays disabled once
            // the open tool is locked.
            Assert.False(bKey.CanExecute());
            _openTool.SetupGet(s => s.CurrentInstrument).Returns(Mock.Of<IInstrumentModel>(m => m.IsFilterTypeInLockedTools));
            Assert.False(bKey.CanExecute());
            Assert.False(gKey.CanExecute());

            _openTool.SetupGet(s => s.CurrentInstrument).Returns(Mock.Of<IInstrumentModel>());
            // Any unlocked open tool enables both keys, and each key asks the mask navigator for
            // its own mask mode, which the two Verify calls check.
            bKey.Execute();
            gKey.Execute();

            _masks.Verify(m => m.SelectMaskMode(NavigationToViewEnum.Brush));
            _masks.Verify(m => m.SelectMaskMode(NavigationToViewEnum.RadialMask));
        }
    }
}
