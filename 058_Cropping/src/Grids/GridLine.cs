/*
 * Immutable endpoints of a straight grid segment, drawn by CropGridShape as its own figure.
 */
using System.Windows;

namespace Cropping.Grids;

/// <summary>Отрезок, подготовленный к построению WPF-геометрии.</summary>
public readonly struct GridLine
{
  public Point Start { get; }
  public Point End { get; }

  public GridLine(Point start, Point end)
  {
    Start = start;
    End = end;
  }
}
