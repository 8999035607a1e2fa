/*
 * Three tests drive gallery and panel jobs through their real classes, with mocked collaborators.
 * The first checks how the export queue removes the selected images against the gallery's
 * multiselection. The second checks that the left panel toggle stores its view in settings written
 * to a temporary state file. The third checks which kind of locked tool the locked-tool helper
 * reports for a state. The second test replaces the global IOContainer instance and restores it in
 * finally, so the settings it registers are the ones resolved during the test, and later tests see
 * the previous container again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Enums.Analytics;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Luminar.DAM.Core.Navigation;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Moq;
using Unity;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class GalleryJobsTests
    {
        [Fact]
        public void ExportQueue_RemovingTheSelected_DeselectsThem_AndTellsWhenEmpty()
        {
            var gallery = new GalleryManager();
            var first = new Mock<IDAMImageModel>();
            var second = new Mock<IDAMImageModel>();
            var session = new ExportImagesSession(gallery);
            var emptied = 0;
            session.Emptied += () => emptied++;
            // The null entry passed to Start never shows up in Images after the first removal, so
            // the queue keeps only real models.
            session.Start(new[] { first.Object, second.Object, null });
            // Only first is multiselected, so RemoveSelected takes just first out; second stays
            // queued and Emptied must not fire yet.
            gallery.AddImagesToMultiselectedCollection(new[] { first.Object }, false);

            session.RemoveSelected(ExportQueueRemoveSourceEnum.ContextMenu);

            Assert.Equal(new[] { second.Object }, session.Images);
            Assert.Empty(gallery.GetMultiselectedImageModels());
            // Removal also tells the removed model it is unselected and clears it from the
            // gallery's multiselection.
            first.Verify(x => x.RaiseImageUnselected());
            Assert.Equal(0, emptied);

            // Selecting second makes it the selection the next RemoveSelected takes, which empties
            // the queue and raises Emptied exactly once.
            gallery.SelectImage(second.Object);
            session.RemoveSelected(ExportQueueRemoveSourceEnum.ContextMenu);
            Assert.Equal(1, emptied);
            session.Stop();
            // After Stop the gallery reports second as multiselected again, even though the queue
            // had removed it.
            Assert.Equal(new[] { second.Object }, gallery.GetMultiselectedImageModels());
        }

        [Fact]
        public void LeftPanel_TogglesBetweenToolsAndCatalog_AndKeepsTheViewInTheSettings()
        {
            // A new folder per run; the settings create the state file inside it, and finally
            // deletes the whole folder.
            var file = Path.Combine(Path.GetTempPath(), "state-" + Guid.NewGuid().ToString("N"), "state.xml");
            var paths = new Mock<IDAMPathsProvider>();
            paths.Setup(p => p.GetStateSettingsFilePath()).Returns(file);
            var previous = IOContainer.Instance;
            // The navigation model and the toggle service find these settings through IOContainer.
            IOContainer.Instance = new UnityContainer().RegisterInstance<IDAMSettings>(new DAMSettings(new DAMStateSettings(paths.Object)));
            try
            {
                var model = new LeftPanelNavigationModel();
                var changes = new List<NavigationToViewLeftPanelEnum>();
                model.CurrentModeChanged += changes.Add;
                var toggle = new LeftPanelToggleService(model);

                // Starting from Catalog, the two toggles give Tools and then Catalog;
                // ShowCatalogPanel on an already shown catalog raises nothing, so changes holds
                // exactly two entries.
                toggle.ToggleCatalogPanel();
                toggle.ToggleCatalogPanel();
                toggle.ShowCatalogPanel();

                Assert.Equal(new[] { NavigationToViewLeftPanelEnum.Tools, NavigationToViewLeftPanelEnum.Catalog }, changes);
                // A new settings object over the same file reads Catalog back, so the view was
                // written to disk, not only kept in memory.
                Assert.Equal(NavigationToViewLeftPanelEnum.Catalog, new DAMSettings(new DAMStateSettings(paths.Object)).SelectedLeftPanelView);
            }
            finally
            {
                IOContainer.Instance = previous;
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }

        [Fact]
        public void LockedTools_ExtensionsWinOverFeatures_AndAStateWithoutFileHasNone()
        {
            var filters = new Mock<IFiltersAvailabilityProvider>();
            // Both names are unsupported, one as an extension tool and one as a feature tool; the
            // helper is expected to report Extensions when both kinds are present.
            filters.Setup(x => x.NotSupportedToolsNames).Returns(new[] { "ext", "feat" });
            filters.Setup(x => x.NotSupportedExtensionToolsNames).Returns(new[] { "ext" });
            filters.Setup(x => x.NotSupportedFeatureToolsNames).Returns(new[] { "feat" });
            var handler = new Mock<ILockedPaidToolsHandler>();
            // The handler answers true for any state, so the result depends only on the names the
            // helper picks and on the state itself.
            handler.Setup(x => x.StateContainsLockedPaidTools(It.IsAny<StateSettings>(), It.IsAny<IEnumerable<string>>(), false)).Returns(true);
            var state = new StateSettings("cache", "state-guid");
            var stateManager = new Mock<IStateManager>();
            stateManager.Setup(x => x.GetCurrentImageStateSettings()).Returns(state);
            var helper = new LockedToolsHelper(stateManager.Object, handler.Object, filters.Object);

            Assert.Equal(ToolType.Extensions, helper.GetStateLockedToolsType(state));
            Assert.True(helper.CurrentStateHasLockedTools());
            // A state built with an empty second argument gets Default despite the handler's
            // blanket true, so that case is decided before the handler's answer counts.
            Assert.Equal(ToolType.Default, helper.GetStateLockedToolsType(new StateSettings("cache", "")));
            // HasLockedTool(Default) is false, so Default means no locked tool at all.
            Assert.False(helper.HasLockedTool(ToolType.Default));
        }
    }
}
