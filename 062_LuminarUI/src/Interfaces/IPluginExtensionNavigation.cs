/*
 * Opens panorama photo dialogs with opaque parameters and a panorama video dialog by file path,
 * and closes dialogs.
 */
namespace Luminar.UI.Interfaces
{
    public interface IPluginExtensionNavigation
    {
        void ShowPanoramaPhotosDialog(object navigationParams);
        void ShowHDRPanoramaPhotosDialog(object bracketsParam);
        void ShowPanoramaVideoDialog(string pathToVideo);
        void CloseDialog();
    }
}
