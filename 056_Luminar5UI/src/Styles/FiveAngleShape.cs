/*
 * Supplies the outline of a five-cornered tag shape: a ContentWidth-by-Height rectangle whose
 * right side ends in a point that sticks out TrianglePartOffset units at half the height. Fixed
 * corner radii go with the outline.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Styles.Styles;

namespace Luminar5.UI.Styles
{
    public class FiveAngleShape : BaseFiveAngleShape
    {
        protected override System.Windows.Media.PointCollection UpdatePoints()
        {
            var points = new System.Windows.Media.PointCollection();
            points.Add(new System.Windows.Point(0, 0));
            points.Add(new System.Windows.Point(ContentWidth, 0));
            // The tip sits 8 units past the content edge, centred vertically.
            points.Add(new System.Windows.Point(ContentWidth + TrianglePartOffset, Height / 2));
            points.Add(new System.Windows.Point(ContentWidth, Height));
            points.Add(new System.Windows.Point(0, Height));
            return points;
        }

        public override double TrianglePartOffset { get; } = 8;

        public override List<double> Radii { get; } = new List<double> { 5, 3, 5, 8, 8 };
    }
}
