using System.Windows.Controls;

namespace Common.UI.Controls
{
    /// <summary>
    /// A text block laid over a masked geometry (the library's EXIF info draws its text over such a
    /// mask); it lays out and draws its text as a text block does.
    /// </summary>
    public class GeometryTextBlock : TextBlock
    {
    }
}
