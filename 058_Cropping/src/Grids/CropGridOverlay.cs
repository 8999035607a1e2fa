/*
 * Draws a composition grid over its own rendered area. On each render it asks
 * CropGridGeometryBuilder for a shape sized to RenderSize, using the chosen grid type, starting
 * corner and flips. It then strokes that shape with a frozen pen inside a pixel-snapping guideline
 * set. Every property is registered with AffectsRender, so changing any of them redraws the grid,
 * and nothing is cached between renders.
 */
using Common.ImageProcessing.Primitives;
using System.Windows;
using System.Windows.Media;

namespace Cropping.Grids;

/// <summary>Легковесный overlay с композиционной сеткой, вычисляемой по фактическому размеру рамки.</summary>
public class CropGridOverlay : FrameworkElement
{
  public static readonly DependencyProperty GridTypeProperty =
      DependencyProperty.Register(
          nameof(GridType),
          typeof(CompositionGridEnum),
          typeof(CropGridOverlay),
          new FrameworkPropertyMetadata(
              CompositionGridEnum.None,
              FrameworkPropertyMetadataOptions.AffectsRender));

  public static readonly DependencyProperty GridCornerProperty =
      DependencyProperty.Register(
          nameof(GridCorner),
          typeof(CompositionGridCornerEnum),
          typeof(CropGridOverlay),
          new FrameworkPropertyMetadata(
              CompositionGridCornerEnum.None,
              FrameworkPropertyMetadataOptions.AffectsRender));

  public static readonly DependencyProperty FlipHorizontalProperty =
      DependencyProperty.Register(
          nameof(FlipHorizontal),
          typeof(bool),
          typeof(CropGridOverlay),
          new FrameworkPropertyMetadata(
              false,
              FrameworkPropertyMetadataOptions.AffectsRender));

  public static readonly DependencyProperty FlipVerticalProperty =
      DependencyProperty.Register(
          nameof(FlipVertical),
          typeof(bool),
          typeof(CropGridOverlay),
          new FrameworkPropertyMetadata(
              false,
              FrameworkPropertyMetadataOptions.AffectsRender));

  public static readonly DependencyProperty StrokeProperty =
      DependencyProperty.Register(
          nameof(Stroke),
          typeof(Brush),
          typeof(CropGridOverlay),
          new FrameworkPropertyMetadata(
              Brushes.White,
              FrameworkPropertyMetadataOptions.AffectsRender));

  public static readonly DependencyProperty StrokeThicknessProperty =
      DependencyProperty.Register(
          nameof(StrokeThickness),
          typeof(double),
          typeof(CropGridOverlay),
          new FrameworkPropertyMetadata(
              1.0,
              FrameworkPropertyMetadataOptions.AffectsRender));

  public CompositionGridEnum GridType
  {
    get => (CompositionGridEnum)GetValue(GridTypeProperty);
    set => SetValue(GridTypeProperty, value);
  }

  public CompositionGridCornerEnum GridCorner
  {
    get => (CompositionGridCornerEnum)GetValue(GridCornerProperty);
    set => SetValue(GridCornerProperty, value);
  }

  public bool FlipHorizontal
  {
    get => (bool)GetValue(FlipHorizontalProperty);
    set => SetValue(FlipHorizontalProperty, value);
  }

  public bool FlipVertical
  {
    get => (bool)GetValue(FlipVerticalProperty);
    set => SetValue(FlipVerticalProperty, value);
  }

  public Brush? Stroke
  {
    get => (Brush?)GetValue(StrokeProperty);
    set => SetValue(StrokeProperty, value);
  }

  public double StrokeThickness
  {
    get => (double)GetValue(StrokeThicknessProperty);
    set => SetValue(StrokeThicknessProperty, value);
  }

  /// <summary>
  /// Turning off hit testing and focus lets clicks and keyboard focus pass through to the elements
  /// beneath the overlay.
  /// </summary>
  public CropGridOverlay()
  {
    IsHitTestVisible = false;
    Focusable = false;
  }

  protected override void OnRender(DrawingContext drawingContext)
  {
    base.OnRender(drawingContext);

    var stroke = Stroke;
    // A missing brush, or a thickness of zero or less, leaves nothing visible to draw, so building
    // the shape is skipped.
    if (stroke is null || StrokeThickness <= 0)
      return;

    // RenderSize is the laid-out size. An empty, zero or non-finite size makes the builder return
    // an empty shape, and so does a grid type it has no case for, such as None.
    var shape = CropGridGeometryBuilder.BuildShape(
      GridType,
      RenderSize,
      FlipHorizontal,
      FlipVertical,
      GridCorner);

    if (shape.IsEmpty)
      return;

    // Freezing the pen makes it immutable, so WPF does not need to track changes to it.
    var pen = new Pen(stroke, StrokeThickness);
    pen.Freeze();

    // The guidelines snap horizontal and vertical strokes to device pixels so thin lines stay
    // sharp. Pop removes the set after the single DrawGeometry call so it affects nothing else.
    drawingContext.PushGuidelineSet(shape.ToGuidelineSet(StrokeThickness));
    drawingContext.DrawGeometry(null, pen, shape.ToGeometry());
    drawingContext.Pop();
  }
}
