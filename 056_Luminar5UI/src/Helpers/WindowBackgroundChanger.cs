using System.Windows;
using System.Windows.Media;
using Common.Infrastructure.Images;
using Common.UI.Interfaces;
using Luminar.DAM.Core.Settings;

namespace Luminar5.UI.Helpers
{
    /// <summary>
    /// Shows the selected image's preview as the main window's background while the dynamic
    /// background option is on, and gives the window its own background back.
    /// </summary>
    public class WindowBackgroundChanger : IWindowBackgroundChanger
    {
        private Brush _windowBackground;

        public void SetPreview(IImageControl preview)
        {
            var window = Application.Current?.MainWindow;
            if (window == null || preview?.Source == null || !SettingsProvider.DAMSettings.UseDynamicBackground)
                return;

            window.Dispatcher.Invoke(() =>
            {
                _windowBackground ??= window.Background;
                window.Background = new ImageBrush(preview.Source) { Stretch = Stretch.UniformToFill };
            });
        }

        public void RemovePreview()
        {
            var window = Application.Current?.MainWindow;
            if (window == null || _windowBackground == null)
                return;

            window.Dispatcher.Invoke(() =>
            {
                window.Background = _windowBackground;
                _windowBackground = null;
            });
        }
    }
}
