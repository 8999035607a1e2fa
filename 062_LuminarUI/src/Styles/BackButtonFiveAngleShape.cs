/*
 * Builds the outline of a back button: a left-pointing triangle tip joined to a rectangle
 * ContentWidth wide, returned as five points in clockwise order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Common.Styles.Styles;

namespace Luminar.UI.Styles
{
    public class BackButtonFiveAngleShape : BaseFiveAngleShape
    {
        public override double TrianglePartOffset { get; } = 14;
        public override List<double> Radii { get; } = new List<double> { 5, 4, 4, 5, 4 };

        protected override PointCollection UpdatePoints()
        {
            var points = new PointCollection();
            // With Height 30, offset 14 and ContentWidth 50, the points are (0,15), (14,0),
            // (64,0), (64,30), (14,30).
            points.Add(new Point(0, Height / 2));
            points.Add(new Point(TrianglePartOffset, 0));
            points.Add(new Point(ContentWidth + TrianglePartOffset, 0));
            points.Add(new Point(ContentWidth + TrianglePartOffset, Height));
            points.Add(new Point(TrianglePartOffset, Height));
            return points;
        }
    }
}
