using Common.ImageProcessing.Primitives;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Cropping.Grids;

/// <summary>Строит WPF-геометрию композиционной линии из логики <see cref="CropGridShape"/>.</summary>
public static class CropGridGeometryBuilder
{
  /// <summary>Золотое сечение.</summary>
  public const double GoldenRatio = 1.618033988749895;

  /// <summary>
  /// Upper bound on spiral squares; the loop can stop sooner when a square would fall below the
  /// minimum side.
  /// </summary>
  private const int SpiralSquaresCount = 9;
  /// <summary>
  /// Smallest square side worth drawing, in frame units; squares below this end the spiral.
  /// </summary>
  private const double MinSpiralSquareSide = 2;

  /// <summary>Строит геометрию сетки в рамке <paramref name="size"/> без отзеркаливания.</summary>
  /// <param name="grid">Тип линии или сетки.</param>
  /// <param name="size">Размер рамки, в пространстве которой будет отрисована геометрия.</param>
  public static Geometry BuildGeometry(CompositionGridEnum grid, Size size)
    => BuildShape(grid, size).ToGeometry();

  /// <summary>Строит описание сетки в рамке <paramref name="size"/> без отзеркаливания.</summary>
  /// <param name="grid">Тип линии или сетки.</param>
  /// <param name="size">Размер рамки, в пространстве которой будет построено описание.</param>
  public static CropGridShape BuildShape(CompositionGridEnum grid, Size size)
    => BuildShape(grid, size, false, false);

  /// <summary>Строит описание сетки и отзеркаливает его относительно центральных осей рамки.</summary>
  /// <param name="grid">Тип линии или сетки.</param>
  /// <param name="size">Размер рамки.</param>
  /// <param name="flipHorizontal">Активирует горизонтальное отзеркаливание (левая/правая сторона).</param>
  /// <param name="flipVertical">Активирует вертикальное отзеркаливание (верхняя/нижняя сторона).</param>
  public static CropGridShape BuildShape(CompositionGridEnum grid, Size size, bool flipHorizontal, bool flipVertical)
    => BuildShape(grid, size, flipHorizontal, flipVertical, CompositionGridCornerEnum.None);

  /// <summary>
  /// Строит описание сетки, поворачивает его соответствующим углу образом
  /// и отзеркаливает относительно центральных осей рамки.
  /// </summary>
  /// <param name="grid">Тип линии или сетки.</param>
  /// <param name="size">Размер рамки.</param>
  /// <param name="flipHorizontal">Активирует горизонтальное отзеркаливание (левая/правая сторона).</param>
  /// <param name="flipVertical">Активирует вертикальное отзеркаливание (верхняя/нижняя сторона).</param>
  /// <param name="corner">Стартовый угол линии или сетки.</param>
  public static CropGridShape BuildShape(
    CompositionGridEnum grid,
    Size size,
    bool flipHorizontal,
    bool flipVertical,
    CompositionGridCornerEnum corner)
  {
    // Zero, negative, NaN or infinite sizes give an empty shape, so later divisions never see a
    // zero or non-finite extent.
    if (!IsValid(size))
      return CropGridShape.Empty;

    // A square frame counts as landscape and is never rotated.
    var isPortrait = size.Height > size.Width;
    // Builders only handle landscape frames, so a portrait frame is built with swapped sides and
    // rotated back afterwards.
    var canonicalSize = isPortrait
      ? new Size(size.Height, size.Width)
      : size;

    var shape = grid switch
    {
      CompositionGridEnum.GoldenSpiral => BuildGoldenSpiral(canonicalSize),
      CompositionGridEnum.GoldenTriangle => BuildGoldenTriangle(canonicalSize),
      CompositionGridEnum.Center => BuildCenter(canonicalSize),
      _ => CropGridShape.Empty
    };

    // Canonical geometry is defined for landscape images and rotated once.
    var defaultCorner = GetDefaultCorner(grid, isPortrait);
    // Requested flips and the corner-derived mirroring are combined with XOR, so asking for the
    // same flip twice cancels it out.
    var (mirrorHorizontalByCorner, mirrorVerticalByCorner) = CompositionGridCornerHelper.GetMirror(defaultCorner, corner);
    var shouldMirrorHorizontal = flipHorizontal != mirrorHorizontalByCorner;
    var shouldMirrorVertical = flipVertical != mirrorVerticalByCorner;

    // Rotation uses the portrait width, which is the canonical height, so the rotated shape fills
    // the real frame; mirroring must come after it so the flips act on the real axes.
    var rotatedShape = isPortrait
      ? shape.RotateClockwise(size.Width)
      : shape;

    return rotatedShape.Mirror(
      size,
      shouldMirrorHorizontal,
      shouldMirrorVertical);
  }

  /// <summary>Возвращает угол по умолчанию для выбранной сетки.</summary>
  public static CompositionGridCornerEnum GetDefaultCorner(
    CompositionGridEnum grid,
    bool isPortrait)
    => grid switch
    {
      CompositionGridEnum.GoldenSpiral => isPortrait
        ? CompositionGridCornerEnum.BottomLeft
        : CompositionGridCornerEnum.TopRight,
      CompositionGridEnum.GoldenTriangle => isPortrait
        ? CompositionGridCornerEnum.TopLeft
        : CompositionGridCornerEnum.BottomLeft,
      _ => CompositionGridCornerEnum.None // для остальных сеток не используется
    };

  /// <summary>
  /// Size.Empty carries negative infinity, which the positive and finite checks also reject; the
  /// IsEmpty test states that case explicitly.
  /// </summary>
  private static bool IsValid(Size size)
    => !size.IsEmpty
       && size.Width > 0
       && size.Height > 0
       && double.IsFinite(size.Width)
       && double.IsFinite(size.Height);

  private static CropGridShape BuildCenter(Size size)
    => new(
      [
        new GridLine(new Point(size.Width / 2, 0), new Point(size.Width / 2, size.Height)),
        new GridLine(new Point(0, size.Height / 2), new Point(size.Width, size.Height / 2))
      ],
      []);

  private static CropGridShape BuildGoldenTriangle(Size size)
  {
    var lines = new List<GridLine>();
    var arcs = new List<GridArc>();
    var width = size.Width;
    var height = size.Height;

    // bottom left
    var p1 = new Point(0, height);

    // 1st top right
    var p2 = new Point(width, 0);

    // project (0, 0) point onto (p1 - p2) line
    var length2 = width * width + height * height;
    // Foot of the perpendicular from (0,0) to the diagonal; for a 3x4 frame, length2 is 25 and the
    // point is (48/25, 36/25).
    var projected = new Point(width * height * height / length2, height * width * width / length2);
 
    // symmetric to projected point
    var reflected = new Point(width - projected.X, height - projected.Y);

    lines.Add(new GridLine(p1, p2));
    lines.Add(new GridLine(new Point(0, 0), projected));                // 2nd top right
    lines.Add(new GridLine(new Point(width, height), reflected));       // 3rd top right

    return new CropGridShape(lines, arcs);
  }

  private static CropGridShape BuildGoldenSpiral(Size size)
  {
    // The unit spiral is GoldenRatio wide and 1 high, so x is scaled by Width/GoldenRatio and y by
    // Height; frames not at the golden ratio stretch it and its arcs become elliptical.
    var scaleX = size.Width / GoldenRatio;
    var scaleY = size.Height;
    // Converts the pixel minimum into unit space using the smaller scale, so no drawn side is
    // shorter than MinSpiralSquareSide.
    var minSquareSide = MinSpiralSquareSide / Math.Min(scaleX, scaleY);

    var lines = new List<GridLine>();
    var arcs = new List<GridArc>();

    Point Scale(double x, double y)
      => new(x * scaleX, y * scaleY);

    void AddLine(double x1, double y1, double x2, double y2)
      => lines.Add(new GridLine(Scale(x1, y1), Scale(x2, y2)));

    void AddArc(double x1, double y1, double x2, double y2, double radius)
      => arcs.Add(new GridArc(Scale(x1, y1), Scale(x2, y2), new Size(radius * scaleX, radius * scaleY)));

    var spiralX = 0.0;
    var spiralY = 0.0;
    var remainingWidth = GoldenRatio;
    var remainingHeight = 1.0;

    // Squares are cut in turn from the left, top, right and bottom of the remaining rectangle,
    // which makes the spiral turn clockwise toward the bottom right.
    for (var index = 0; index < SpiralSquaresCount; index++)
    {
      switch (index % 4)
      {
        // Left square: its side equals the remaining height, and the rectangle origin moves right.
        case 0:
          {
            var side = remainingHeight;
            if (side < minSquareSide)
              return new CropGridShape(lines, arcs);

            AddLine(spiralX + side, spiralY, spiralX + side, spiralY + remainingHeight);
            AddArc(spiralX, spiralY + side, spiralX + side, spiralY, side);

            spiralX += side;
            remainingWidth -= side;
            break;
          }
        // Top square: its side equals the remaining width, and the origin moves down.
        case 1:
          {
            var side = remainingWidth;
            if (side < minSquareSide)
              return new CropGridShape(lines, arcs);

            AddLine(spiralX, spiralY + side, spiralX + remainingWidth, spiralY + side);
            AddArc(spiralX, spiralY, spiralX + side, spiralY + side, side);

            spiralY += side;
            remainingHeight -= side;
            break;
          }
        // Right square: the origin stays, only the width shrinks.
        case 2:
          {
            var side = remainingHeight;
            if (side < minSquareSide)
              return new CropGridShape(lines, arcs);

            AddLine(spiralX + remainingWidth - side, spiralY, spiralX + remainingWidth - side, spiralY + remainingHeight);
            AddArc(spiralX + remainingWidth, spiralY, spiralX + remainingWidth - side, spiralY + side, side);

            remainingWidth -= side;
            break;
          }
        // Bottom square: the origin stays, only the height shrinks.
        default:
          {
            var side = remainingWidth;
            if (side < minSquareSide)
              return new CropGridShape(lines, arcs);

            AddLine(spiralX, spiralY + remainingHeight - side, spiralX + remainingWidth, spiralY + remainingHeight - side);
            AddArc(spiralX + remainingWidth, spiralY + remainingHeight, spiralX, spiralY + remainingHeight - side,
              side);

            remainingHeight -= side;
            break;
          }
      }
    }

    return new CropGridShape(lines, arcs);
  }
}
