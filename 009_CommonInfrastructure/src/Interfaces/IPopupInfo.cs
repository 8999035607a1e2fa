/*
 * Holds a popup's placement as settable values: its size, its offsets, its corner's offset and
 * whether the corner is at the top, a blur start point and an element name.
 */
using System.Windows;

namespace Common.Infrastructure.Interfaces
{
    public interface IPopupInfo
    {
        double CornerHorizontalOffset { get; set; }
        double Height { get; set; }
        double HorizontalOffset { get; set; }
        bool IsCornerAtTop { get; set; }
        Point StartBlurPoint { get; set; }
        string UIElementName { get; set; }
        double VerticalOffset { get; set; }
        double Width { get; set; }
    }
}
