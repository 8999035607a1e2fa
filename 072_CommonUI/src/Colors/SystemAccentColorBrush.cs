using System.Windows;
using System.Windows.Media;

namespace Common.UI.Colors
{
    /// <summary>
    /// The system's accent colour as a brush; it follows the colour the main window reports.
    /// </summary>
    public static class SystemAccentColorBrush
    {
        public static SolidColorBrush Brush { get; } = new SolidColorBrush(SystemParameters.WindowGlassColor);

        public static void OnSystemAccentColorChanged(Color color)
        {
            Brush.Color = color;
        }
    }
}
