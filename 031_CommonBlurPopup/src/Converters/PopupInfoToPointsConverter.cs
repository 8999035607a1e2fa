/*
 * Builds the outline of a speech-bubble polygon from a popup's width, height and corner settings.
 * The body is a rectangle with a small triangular pointer on either its top or its bottom edge.
 * The pointer is placed CornerHorizontalOffset to the left of the right edge. Convert chooses the
 * variant from IsCornerAtTop and returns null for a null value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Common.MVVM.DataModels;

namespace Common.BlurPopup.Converters
{
    /// <summary>
    /// 구한 결과값을 바탕으로 폴리곤의 좌표들을 구한다.
    /// </summary>
    public class PopupInfoToPointsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PopupInfo info = (PopupInfo)value;

            if (info == null)
                return null;

            if (info.IsCornerAtTop)
            {
                return CornerAtTop(info);
            }
            else
            {
                return CornerAtBottom(info);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Pointer on top: the body spans y 7 to Height, and the tip reaches y 0 midway along an
        /// 18-wide base. Example: Width 200 and offset 20 give the points (180,7), (171,0) and
        /// (162,7). The last point repeats the first to close the outline.
        /// </summary>
        private PointCollection CornerAtTop(PopupInfo popupInfo)
        {
            PointCollection pts = new PointCollection
            {
                new Point(0, 7),
                new Point(0, popupInfo.Height),
                new Point(popupInfo.Width, popupInfo.Height),
                new Point(popupInfo.Width, 7),
                new Point(popupInfo.Width - popupInfo.CornerHorizontalOffset, 7),
                new Point(popupInfo.Width - popupInfo.CornerHorizontalOffset - 9, 0),
                new Point(popupInfo.Width - popupInfo.CornerHorizontalOffset - 18, 7),
                new Point(0, 7)
            };

            return pts;
        }

        /// <summary>
        /// Pointer at the bottom: the body spans y 0 to Height-8, and the tip reaches y Height
        /// midway along a 20-wide base. Example: Width 200, Height 100 and offset 20 give the
        /// points (180,92), (170,100) and (160,92).
        /// </summary>
        private PointCollection CornerAtBottom(PopupInfo popupInfo)
        {
            PointCollection pts = new PointCollection   
            {             
                new Point(0, 0),
                new Point(popupInfo.Width, 0),
                new Point(popupInfo.Width, popupInfo.Height - 8),
                new Point(popupInfo.Width - popupInfo.CornerHorizontalOffset, popupInfo.Height - 8),
                new Point(popupInfo.Width - popupInfo.CornerHorizontalOffset - 10, popupInfo.Height),
                new Point(popupInfo.Width - popupInfo.CornerHorizontalOffset - 20, popupInfo.Height - 8),
                new Point(popupInfo.Width - popupInfo.CornerHorizontalOffset - 20, popupInfo.Height - 8),
                new Point(0, popupInfo.Height - 8),
                new Point(0, 0)
            };

            return pts;
        }
    }
}
