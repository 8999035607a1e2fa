/*
 * Computes the hex colour string for a filter icon so that the icons in one group shade evenly
 * from an upper colour to a lower one. Each named group has a fixed pair of gradient stops, and
 * GetIconColor picks the pair. GetGradientStop parses both stops, interpolates each RGB channel by
 * the icon's index within the group and formats the result as #RRGGBB. Groups without a pair get
 * the default colour.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using System.Windows.Media;

namespace Luminar.RightPanel.Filters
{
    public class FilterIconsColorProvider : IFilterIconsColorProvider
    {
        private const string EssentialsUpperGradientStop = "#00BCE6";
        private const string EssentialsLowerGradientStop = "#3D75FF";

        private const string CreativeUpperGradientStop = "#FF41C7";
        private const string CreativeLowerGradientStop = "#FF6A6F";

        private const string PortraitUpperGradientStop = "#FFDC6A";
        private const string PortraitLowerGradientStop = "#FF9241";

        private const string ProUpperGradientStop = "#A1FF6E";
        private const string ProLowerGradientStop = "#43FFC3";

        private const string DefaultColor = "#FFFFFF";

        public string GetIconColor(FilterGroupType filterGroupType, int totalCount, int index)
        {
            switch (filterGroupType)
            {
                case FilterGroupType.Essentials:
                    return GetGradientStop(EssentialsUpperGradientStop, EssentialsLowerGradientStop, totalCount, index);

                case FilterGroupType.Creative:
                    return GetGradientStop(CreativeUpperGradientStop, CreativeLowerGradientStop, totalCount, index);

                case FilterGroupType.Portrait:
                    return GetGradientStop(PortraitUpperGradientStop, PortraitLowerGradientStop, totalCount, index);

                case FilterGroupType.Professional:
                    return GetGradientStop(ProUpperGradientStop, ProLowerGradientStop, totalCount, index);

                // Tools, Modified and any other group land here and get one flat colour whatever
                // the count or index.
                default:
                    return DefaultColor;
            }
        }

        /// <summary>
        /// A group of one filter takes the upper colour as it is.
        /// </summary>
        public string GetIconColor(IconColor iconColor) =>
            iconColor.TotalCount == 1
                ? iconColor.UpperColor
                : GetGradientStop(iconColor.UpperColor, iconColor.LowerColor, iconColor.TotalCount, iconColor.Index);

        private static string GetGradientStop(string upperGradientStop, string lowerGradientStop, int totalCount, int index)
        {
            // Parsing yields an ARGB colour, but only R, G and B reach the output, so the alpha of
            // the stops is dropped.
            Color upperColor = (Color)ColorConverter.ConvertFromString(upperGradientStop);
            Color lowerColor = (Color)ColorConverter.ConvertFromString(lowerGradientStop);

            byte R = CalcChannel(totalCount, index, upperColor.R, lowerColor.R);
            byte G = CalcChannel(totalCount, index, upperColor.G, lowerColor.G);
            byte B = CalcChannel(totalCount, index, upperColor.B, lowerColor.B);

            return "#" + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
        }

        private static byte CalcChannel(int totalCount, int index, byte upperChannel, byte lowerChannel)
        {
            // This is a linear step per index. With upper 0, lower 200 and three icons, index 1
            // gives 0 + 200/2*1 = 100; index 0 gives the upper value and index 2 the lower. The
            // byte cast truncates the float, so 127.5 becomes 127.
            return (byte)(upperChannel + ((float)(lowerChannel - upperChannel) / (totalCount - 1)) * index);
        }
    }
}
