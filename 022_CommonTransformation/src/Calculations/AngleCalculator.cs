/*
 * Turns the mouse position over an element into angles in degrees. Positions come from
 * Mouse.GetPosition relative to that element, so they are in its own coordinates with Y growing
 * downward. GetAngle measures the pointer's direction from the element's center, while
 * GetRotationAngle measures a given vector against a fixed leftward one.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Common.Transformation.Calculations;

internal static class AngleCalculator
{
    /// <summary>
    /// Points left, (-1, 0); AngleBetween gives the signed angle from it in degrees.
    /// </summary>
    private static Vector InitialVector { get; } = new Point(0, 0) - new Point(1, 0);
    private const int InitialAngle = 135;
    public static double GetInitialAngle(FrameworkElement element)
    {
        var mousePosition = Mouse.GetPosition(element);
        var center = GetCenter(element);
        var centerVector = new Vector(center.X, center.Y);
        var mouseVector = new Vector(mousePosition.X, mousePosition.Y);
        // Both vectors start at the element's top-left corner, not at its center.
        return InitialAngle + Vector.AngleBetween(centerVector, mouseVector);
    }

    public static double GetAngle(FrameworkElement element)
    {
        var deltaVector = GetDragDelta(element);
        return GetAngle(deltaVector.X, deltaVector.Y);
    }

    public static Point GetCenter(FrameworkElement element)
    {
        return new Point(element.ActualWidth / 2,element.ActualHeight / 2);
    }

    /// <summary>
    /// Measured from straight up, clockwise positive on screen: (10, -10) gives 45, (10, 10) gives
    /// 180 - 45 = 135, and (-10, 10) gives -135; a zero deltaY yields 90 in magnitude, and the
    /// exact center (0, 0) yields NaN.
    /// </summary>
    private static double GetAngle(double deltaX, double deltaY)
    {
        var result = Math.Atan(deltaX / deltaY);
        result = result * 180 / Math.PI;
        //for negative values
        if (deltaY > 0)
        {
            result = 180 - Math.Abs(result);
        }
        //selecting sign of angle
        if (deltaX < 0)
        {
            result = -Math.Abs(result);
        }
        else
        {
            result =  Math.Abs(result);
        }

        return result;
    }


    private static Vector GetDragDelta(FrameworkElement element)
    {
        var center = GetCenter(element);
        var dragPoint = Mouse.GetPosition(element);
        var deltaX = dragPoint.X - center.X;
        var deltaY = dragPoint.Y - center.Y;

        return new Vector(deltaX, deltaY);
    }

    public static double GetRotationAngle(Vector horizonVector)
    {
        return Vector.AngleBetween(InitialVector, horizonVector);
    }
}
