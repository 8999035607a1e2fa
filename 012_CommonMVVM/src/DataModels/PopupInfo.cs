/*
 * Holds a popup's size, offsets, corner placement, blur start point and element name as plain
 * settable values; it has no logic, and nothing checks the values it stores.
 */
using System.Windows;
using Common.Infrastructure.Interfaces;

namespace Common.MVVM.DataModels
{
    public class PopupInfo : IPopupInfo
    {
        public double CornerHorizontalOffset { get; set; }
        public double Height { get; set; }
        public double HorizontalOffset { get; set; }
        public bool IsCornerAtTop { get; set; }
        public Point StartBlurPoint { get; set; }
        public string UIElementName { get; set; }
        public double VerticalOffset { get; set; }
        public double Width { get; set; }
    }
}
