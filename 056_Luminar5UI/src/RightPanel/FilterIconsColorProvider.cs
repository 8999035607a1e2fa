/*
 * Turns an IconColor's upper and lower hex colours, item count and item index into a hex colour
 * string for a filter icon. Each channel is interpolated linearly, so the icons of a group shade
 * evenly from the upper colour to the lower one. A group kind on its own maps to the white
 * default.
 */
using System.Windows.Media;
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;

namespace Luminar5.UI.RightPanel
{
    public class FilterIconsColorProvider : IFilterIconsColorProvider
    {
        public string DefaultColor { get; } = "#FFFFFF";

        /// <summary>
        /// The current layout gives each group its gradient through IconColor; a group kind alone
        /// carries no colours, so it gets the default.
        /// </summary>
        public string GetIconColor(FilterGroupType filterGroupType, int totalCount, int index) => DefaultColor;
        
        public string GetIconColor(IconColor iconColor)
        {
            // A single item has no span to interpolate over, and totalCount - 1 would be zero in
            // CalcChannel, so it takes the upper colour as is.
            return iconColor.TotalCount == 1 ? iconColor.UpperColor : GetGradientStop(iconColor);
        }

        private static string GetGradientStop(IconColor iconColor)
        {
            var upperColor = (Color)ColorConverter.ConvertFromString(iconColor.UpperColor);
            var lowerColor = (Color)ColorConverter.ConvertFromString(iconColor.LowerColor);
            
            var totalCount = iconColor.TotalCount;
            var index = iconColor.Index;
            
            var red = CalcChannel(totalCount, index, upperColor.R, lowerColor.R);
            var green = CalcChannel(totalCount, index, upperColor.G, lowerColor.G);
            var blue = CalcChannel(totalCount, index, upperColor.B, lowerColor.B);

            // The result is always "#RRGGBB". Any alpha in the source colours is dropped.
            return "#" + red.ToString("X2") + green.ToString("X2") + blue.ToString("X2");
        }

        private static byte CalcChannel(int totalCount, int index, byte upperChannel, byte lowerChannel)
        {
            // Index 0 yields the upper channel and index totalCount - 1 the lower one. For
            // example, upper 0, lower 255, total 3 and index 1 gives 0 + 255 / 2 * 1 = 127.5,
            // which the byte cast truncates to 127.
            return (byte)(upperChannel + ((lowerChannel - upperChannel) / (float)(totalCount - 1) * index));
        }
    }
}
