using System;
using System.Collections.Generic;
using System.IO;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar5.Core.Managers;
using Luminar5.Core.Settings;
using Moq;
using Unity;
using Xunit;
using static Common.Infrastructure.Logics.EventContainer;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// The histogram's show/hide toggle of the edit panel, kept in the state settings between launches.
    /// </summary>
    [Collection("IOContainer")]
    public class PanelsVisibilityTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("panels-visibility-tests").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void HistogramToggle_IsSavedAndPublishedOncePerChange_AndDisabledWithNoImage()
        {
            var histogram = new CommandMediator();
            var panels = new Mock<PanelsVisibiltyCommandManager>();
            panels.Setup(p => p.HistogramPanelVisibilityChange).Returns(histogram);
            panels.Setup(p => p.SearchDialogVisibilityChange).Returns(new CommandMediator());
            var mediators = new Mock<ICommonCommandMediatorContainer>();
            mediators.Setup(m => m.PanelsVisibilityCommands).Returns(panels.Object);
            IOContainer.Instance = new UnityContainer().RegisterInstance(mediators.Object);
            var paths = Mock.Of<IDAMPathsProvider>(x => x.GetStateSettingsFilePath() == Path.Combine(_root, "state.xml"));
            var settings = new DAMSettings(new L5StateSettings(paths));
            var published = new List<bool>();
            var visibility = EventInstance.EventAggregator.GetEvent<HistogramVisibilityChangedEvent>();
            visibility.SynchronizationContext = null;
            Action<bool> onVisibility = published.Add;
            visibility.Subscribe(onVisibility);
            var rightPanel = Mock.Of<IRightPanelNavigationModel>(r => r.IsCurrentMode(NavigationToViewRightPanelEnum.Edit) == true);

            var manager = new L5PanelsVisibilityManager(new MainContainer(LicenseChecker.Instance, Mock.Of<IPluginHelper>()), null, settings,
                null, null, EventInstance.EventAggregator, rightPanel, settings, null, null, null, null, null, null, null, null, null);
            histogram.ActionExecute();
            Assert.True(new DAMSettings(new L5StateSettings(paths)).IsHistogramVisible);
            manager.OnNavigateToModule(NavigationToViewEnum.Edit);
            histogram.ActionExecute();
            visibility.Unsubscribe(onVisibility);

            Assert.Equal(new[] { true, false }, published);
            Assert.False(new DAMSettings(new L5StateSettings(paths)).IsHistogramVisible);
            Assert.False(histogram.CanExecute());
        }
    }
}
