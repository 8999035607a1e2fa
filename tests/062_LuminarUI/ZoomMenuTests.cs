/*
 * Checks the editor's zoom menu and the gallery's zoom menu. The editor menu selects an entry only
 * when a scale matches one; otherwise it shows the rounded percentage. Fit to Screen has no scale
 * until SetFitToScreenValue gives it one, and choosing it then raises Zoom with that scale. The
 * gallery menu starts from the height stored in settings, which it resolves from a temporary
 * global container. It steps one thumbnail size per command, stops at the largest, and follows
 * PreferredItemHeightChanged published on the aggregator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.UI.ViewModels;
using Luminar.UI.ViewModels.BottomPanel;
using Moq;
using Prism.Events;
using Unity;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The editor's zoom menu: the scale of the image view picks the menu's entry and caption, and
    /// choosing an entry zooms to its scale. The gallery's zoom menu steps through the thumbnail sizes.
    /// </summary>
    public class ZoomMenuTests
    {
        [Fact]
        public void ViewScale_SelectsTheMatchingEntry_AndFitToScreenOnceItsScaleIsKnown()
        {
            var menu = new ZoomMenuValuesViewModel();
            double? zoomedTo = null;
            menu.Zoom += x => zoomedTo = x;

            // 0.5 matches the 50% entry exactly, so that entry is selected and the caption reads
            // 50%.
            menu.ZoomScaleChanged(0.5);
            Assert.Equal("50%", menu.ZoomMenuItemSelected.Name);
            Assert.Equal("50%", menu.ZoomValueStr);

            // 0.339 matches no entry, so nothing is selected, while the caption rounds it to 33%.
            menu.ZoomScaleChanged(0.339);
            Assert.Null(menu.ZoomMenuItemSelected);
            Assert.Equal("33%", menu.ZoomValueStr);
            // With nothing selected the command raises no Zoom.
            menu.ZoomCommandExecute();
            Assert.Null(zoomedTo);

            // Once Fit to Screen holds 0.339, the same scale selects it and the command zooms to
            // 0.339.
            menu.SetFitToScreenValue(0.339);
            menu.ZoomScaleChanged(0.339);
            Assert.Equal("Fit to Screen", menu.ZoomMenuItemSelected.Name);
            menu.ZoomCommandExecute();
            Assert.Equal(0.339, zoomedTo);
        }

        [Fact]
        public void GalleryZoom_StepsOneSizeFromTheStoredHeight_StaysAtTheEnd_AndFollowsHeightChanges()
        {
            // A unique folder under the temp path, so runs never share a state file; it is deleted
            // in finally.
            var file = Path.Combine(Path.GetTempPath(), "state-" + Guid.NewGuid().ToString("N"), "state.xml");
            var paths = new Mock<IDAMPathsProvider>();
            paths.Setup(p => p.GetStateSettingsFilePath()).Returns(file);
            var state = new DAMStateSettings(paths.Object);
            // The stored height, Large, is the entry the menu starts on.
            var settings = new DAMSettings(state) { SelectedGalleryItemHeight = PreferredItemHeightEnum.Large };
            var previous = IOContainer.Instance;
            IOContainer.Instance = new UnityContainer().RegisterInstance<IDAMSettings>(settings);
            try
            {
                var events = new EventAggregator();
                var menu = new ZoomGalleryMenuValuesViewModel(state, events);
                var zooms = new List<PreferredItemHeightEnum>();
                // The handler writes each chosen height back to settings, so every step starts
                // from the last choice.
                menu.Zoom += height => { zooms.Add(height); settings.SelectedGalleryItemHeight = height; };
                Assert.Equal(PreferredItemHeightEnum.Large, menu.ZoomMenuItemSelected.PreferredItemHeight);

                menu.ZoomInCommandExecute();
                menu.ZoomInCommandExecute();
                menu.ZoomOutCommandExecute();
                // From Large, one step in gives Largest; a second stays at Largest because no
                // larger size exists; one step out returns to Large.
                Assert.Equal(new[] { PreferredItemHeightEnum.Largest, PreferredItemHeightEnum.Largest, PreferredItemHeightEnum.Large }, zooms);

                // A published height moves the selection to that entry, and the caption to its
                // name.
                events.GetEvent<PreferredItemHeightChanged>().Publish(PreferredItemHeightEnum.Small);
                Assert.Equal(PreferredItemHeightEnum.Small, menu.ZoomMenuItemSelected.PreferredItemHeight);
                Assert.Equal(menu.ZoomMenuItemSelected.Name, menu.ZoomValueStr);
            }
            finally
            {
                // Restores the container and removes the temporary state folder even when an
                // assert fails.
                IOContainer.Instance = previous;
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }
    }
}
