/*
 * Endpoints and x/y radii of an arc that CropGridShape draws as a small clockwise sweep.
 */
using System.Windows;

namespace Cropping.Grids;

/// <summary>Дуга, подготовленная к построению WPF-геометрии.</summary>
public readonly struct GridArc
{
  public Point Start { get; }
  public Point End { get; }
  public Size Radii { get; }

  public GridArc(Point start, Point end, Size radii)
  {
    Start = start;
    End = end;
    Radii = radii;
  }
}
