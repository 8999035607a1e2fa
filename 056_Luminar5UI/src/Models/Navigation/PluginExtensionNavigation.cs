/*
 * Opens the panorama dialog pages on behalf of a plugin extension. Each Show method sends its
 * argument, a video path or a navigation parameter object, to one view key of the panorama
 * navigation service. Closing delegates to ClearNavigationHistory. The composer storage is held
 * but not used by these methods.
 */
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;

namespace Luminar5.UI.Models.Navigation
{
    public class PluginExtensionNavigation : IPluginExtensionNavigation
    {
        private readonly IPanoramaNavigationService _navigationService;
        private readonly IPanoramaComposerStorage _composerStorage;

        public PluginExtensionNavigation(IPanoramaNavigationService navigationService, IPanoramaComposerStorage composerStorage)
        {
            _navigationService = navigationService;
            _composerStorage = composerStorage;
        }

        public void ShowPanoramaVideoDialog(string pathToVideo)
        {
            // The video path goes to the Trim view as its navigation parameter.
            _navigationService.Navigate(PanoramaViews.Trim, pathToVideo);
        }

        public void ShowPanoramaPhotosDialog(object navigationParams)
        {
            _navigationService.Navigate(PanoramaViews.Projection, navigationParams);
        }

        public void ShowHDRPanoramaPhotosDialog(object bracketsParam)
        {
            _navigationService.Navigate(PanoramaViews.HDRBrackets, bracketsParam);
        }

        public void CloseDialog()
        {
            // Closing is done by clearing navigation history, not by calling the service's
            // CloseDialog.
            _navigationService.ClearNavigationHistory();
        }
    }
}
