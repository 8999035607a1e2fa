/*
 * Holds a grid as plain segments and arcs in frame coordinates and transforms it before any WPF
 * geometry exists. RotateClockwise fits a landscape-built shape into a portrait frame, and Mirror
 * reflects it about the frame's centre axes. ToGeometry and ToGuidelineSet then produce the
 * drawing and the pixel-snapping hints. Each transform returns a new instance, except Mirror with
 * no flips, which returns this one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Cropping.Grids;

/// <summary>Легковесное описание сетки: отрезки и дуги в локальной системе координат рамки.</summary>
public sealed class CropGridShape
{
  public static CropGridShape Empty { get; } = new(new List<GridLine>(), new List<GridArc>());

  public IReadOnlyList<GridLine> Lines { get; }
  public IReadOnlyList<GridArc> Arcs { get; }

  public bool IsEmpty => Lines.Count == 0 && Arcs.Count == 0;

  public CropGridShape(IReadOnlyList<GridLine> lines, IReadOnlyList<GridArc> arcs)
  {
    Lines = lines;
    Arcs = arcs;
  }

  /// <summary>Поворачивает геометрию на 90° по часовой стрелке вокруг локального origin рамки.</summary>
  public CropGridShape RotateClockwise(double frameWidth)
  {
    // Maps (x, y) to (frameWidth − y, x). Here frameWidth is the portrait width, which equals the
    // canonical height, so the canonical bottom-left point (0, frameWidth) lands at (0, 0).
    Point Rotate(Point point) => new(frameWidth - point.Y, point.X);

    var lines = Lines.Select(line => new GridLine(Rotate(line.Start), Rotate(line.End))).ToList();
    // Rotation swaps the axes, so the x and y radii swap as well. Rotation keeps orientation, so
    // the later clockwise sweep still draws the same curve.
    var arcs = Arcs.Select(arc => new GridArc(
      Rotate(arc.Start),
      Rotate(arc.End),
      new Size(arc.Radii.Height, arc.Radii.Width))).ToList();

    return new CropGridShape(lines, arcs);
  }

  /// <summary>Возвращает копию геометрии, отзеркаленную относительно центральных осей кадра.</summary>
  public CropGridShape Mirror(Size frameSize, bool flipHorizontal, bool flipVertical)
  {
    // Нет необходимости в отзеркаливании
    if (!flipHorizontal && !flipVertical)
      return this;

    Point Mirror(Point point) => new(
      flipHorizontal ? frameSize.Width - point.X : point.X,
      flipVertical ? frameSize.Height - point.Y : point.Y);

    GridLine MirrorLine(GridLine line) => new(Mirror(line.Start), Mirror(line.End));
    // A single reflection reverses orientation while ToGeometry always sweeps clockwise, so with
    // exactly one flip each arc's endpoints are swapped to keep the same curve. Two flips equal a
    // 180° turn and keep orientation.
    var isSweepReversed = flipHorizontal != flipVertical;
    GridArc MirrorArc(GridArc arc) => isSweepReversed
      ? new GridArc(Mirror(arc.End), Mirror(arc.Start), arc.Radii)
      : new GridArc(Mirror(arc.Start), Mirror(arc.End), arc.Radii);

    var lines = Lines.Select(MirrorLine).ToList();
    var arcs = Arcs.Select(MirrorArc).ToList();

    return new CropGridShape(lines, arcs);
  }

  public Geometry ToGeometry()
  {
    var geometry = new StreamGeometry();
    using (var context = geometry.Open())
    {
      // Each segment and each arc becomes its own open, unfilled figure, so no strokes are joined.
      foreach (var line in Lines)
      {
        context
          .BeginFigure(
            line.Start,
            isFilled: false,
            isClosed: false);

        context
          .LineTo(
            line.End,
            isStroked: true,
            isSmoothJoin: false);
      }

      foreach (var arc in Arcs)
      {
        context
          .BeginFigure(
            arc.Start,
            isFilled: false,
            isClosed: false);

        context
          .ArcTo(
            arc.End,
            arc.Radii,
            rotationAngle: 0,
            isLargeArc: false,
            SweepDirection.Clockwise,
            isStroked: true,
            isSmoothJoin: false);
      }
    }

    geometry.Freeze();

    return geometry;
  }

  /// <summary>
  /// Вертикальные отрезки получают направляющие по X, а горизонтальные — по Y,
  /// по обоим краям линии толщиной <paramref name="strokeThickness"/>.
  /// </summary>
  public GuidelineSet ToGuidelineSet(double strokeThickness)
  {
    var set = new GuidelineSet();
    var half = strokeThickness / 2;

    foreach (var line in Lines)
    {
      // Only segments that are exactly vertical or horizontal get guidelines, tested by exact
      // equality, while diagonals and arcs get none. For a thickness of 1 at x = 100, the pair is
      // 99.5 and 100.5.
      if (line.Start.X == line.End.X)
      {
        set.GuidelinesX.Add(line.Start.X - half);
        set.GuidelinesX.Add(line.Start.X + half);
      }
      else if (line.Start.Y == line.End.Y)
      {
        set.GuidelinesY.Add(line.Start.Y - half);
        set.GuidelinesY.Add(line.Start.Y + half);
      }
    }

    set.Freeze();
    return set;
  }
}
