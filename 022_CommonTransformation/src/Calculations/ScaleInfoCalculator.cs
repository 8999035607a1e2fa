/*
 * Converts a resize handle's drag into a ScaleInfo for the transform frame. The handle's alignment
 * pair picks a left or right edge, a top or bottom edge, or one of four corners. An edge scales
 * one axis by new length over old length. A corner scales both axes by one factor, taken only from
 * the horizontal change reduced by the short-to-long side ratio. Each result carries as its center
 * the side or corner opposite the handle.
 */
using Common.Transformation.Control.DataModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Common.Transformation.Calculations;

internal static class ScaleInfoCalculator
{
    public static ScaleInfo GetScaleInfo(DragDeltaEventArgs e, ContentControl transformFrame,
        HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
    {
        // Any alignment pair not matched below, such as Center or Stretch on both axes, returns
        // this default value with all four fields zero.
        var scaleInfo = new ScaleInfo();

        var width = transformFrame.ActualWidth;
        var height = transformFrame.ActualHeight;

        switch (horizontalAlignment)
        {
            case HorizontalAlignment.Left:
                switch (verticalAlignment)
                {
                    // Stretch on the vertical axis marks a full-height side handle, so only the
                    // horizontal change counts.
                    case VerticalAlignment.Stretch:
                        //Line
                        scaleInfo = GetLeftScaleInfo(width, e.HorizontalChange);
                        break;
                    case VerticalAlignment.Top:
                        //Corner
                        scaleInfo = GetLeftTopScaleInfo(width, height, e.HorizontalChange);
                        break;
                    case VerticalAlignment.Bottom:
                        //Corner
                        scaleInfo = GetLeftBotScaleInfo(width, height, e.HorizontalChange);
                        break;
                }
                break;

            case HorizontalAlignment.Right:
                switch (verticalAlignment)
                {
                    case VerticalAlignment.Stretch:
                        //Line
                        scaleInfo = GetRightScaleInfo(width, e.HorizontalChange);
                        break;
                    case VerticalAlignment.Top:
                        //Corner
                        scaleInfo = GetRightTopScaleInfo(width, height, e.HorizontalChange);
                        break;
                    case VerticalAlignment.Bottom:
                        //Corner
                        scaleInfo = GetRightBotScaleInfo(width, height, e.HorizontalChange);
                        break;
                }
                break;

            case HorizontalAlignment.Stretch:
                switch (verticalAlignment)
                {
                    // Top and bottom edges use only the vertical change and keep ScaleX at 1.
                    case VerticalAlignment.Top:
                        scaleInfo = GetTopScaleInfo(height, e.VerticalChange);
                        break;
                    case VerticalAlignment.Bottom:
                        scaleInfo = GetBotScaleInfo(height, e.VerticalChange);
                        break;
                }
                break;
        }

        return scaleInfo;
    }

    /// <summary>
    /// Example: width 200 and height 100 give ratio 0.5, so a change of -20 becomes -10 and the
    /// scale is (200 + 10) / 200 = 1.05, about the top-right corner (200, 0).
    /// </summary>
    private static ScaleInfo GetLeftBotScaleInfo(double width, double height, double horizontalChange)
    {
        var ratio = GetRatio(width, height);
        var deltaX = ratio * horizontalChange;
        var scale = GetLeftScaleInfo(width, deltaX).ScaleX;
        return new ScaleInfo(scale, scale,width, 0);
    }
    private static ScaleInfo GetRightBotScaleInfo(double width, double height, double horizontalChange)
    {
        var ratio = GetRatio(width, height);
        var deltaX = ratio * horizontalChange;
        var scale = GetRightScaleInfo(width, deltaX).ScaleX;
        // The two-argument constructor leaves the center at (0, 0), the top-left corner.
        return new ScaleInfo(scale, scale);
    }
    private static ScaleInfo GetRightTopScaleInfo(double width, double height, double horizontalChange)
    {
        var ratio = GetRatio(width, height);
        var deltaX = ratio * horizontalChange;
        var scale = GetRightScaleInfo(width, deltaX).ScaleX;
        // The center (0, height) is the bottom-left corner, opposite the top-right handle.
        return new ScaleInfo(scale, scale, 0, height);
    }
    private static ScaleInfo GetLeftTopScaleInfo(double width, double height, double horizontalChange)
    {
        var ratio = GetRatio(width, height);
        var deltaX = ratio * horizontalChange;
        // The horizontal change is fed into the horizontal formula, so dragging left by 10 on a 100
        // wide frame scales by 1.1.
        var scale = GetLeftScaleInfo(width, deltaX).ScaleX;
        return new ScaleInfo(scale, scale, width, height);
    }
    private static ScaleInfo GetTopScaleInfo(double height, double verticalChange)
    {
        // Dragging up gives a negative change: height 100 and change -25 scale by 125 / 100 =
        // 1.25, about the bottom edge.
        var scaleY = (height - verticalChange) / height;
        return new ScaleInfo(1, scaleY, 0, height);
    }
    private static ScaleInfo GetBotScaleInfo(double height, double verticalChange)
    {
        var scaleY = (height + verticalChange) / height;
        return new ScaleInfo(1, scaleY);
    }
    private static ScaleInfo GetLeftScaleInfo(double width, double horizontalChange)
    {
        // A change of -20 on width 200 gives 1.1, about the right edge at x = width; a zero width
        // divides by zero.
        var scaleX = (width - horizontalChange) / width;
        return new ScaleInfo(scaleX, 1, width, 0);
    }
    private static ScaleInfo GetRightScaleInfo(double width, double horizontalChange)
    {
        var scaleX = (width + horizontalChange) / width;
        return new ScaleInfo(scaleX, 1);
    }

    /// <summary>
    /// At most 1 for positive sizes, so a corner drag changes the scale less per pixel than an edge
    /// drag unless the frame is square.
    /// </summary>
    private static double GetRatio(double width, double height)
    {
        return Math.Min(width,height) / Math.Max(width, height);
    }
}
