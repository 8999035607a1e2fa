/*
 * Draws a draggable arrow above an ellipse centered at a fixed height and maps the arrow's top
 * position to a Distance from -100 to 100. _ellipseHeight is the layout state. Drags, external
 * Distance changes and loading derive it from an arrow top, and the bounce animation interpolates
 * it. UpdateLayoutPositions turns it into ellipse, arrow and mask positions, and can write
 * Distance back. A drag sends the preview command on every move and the commit command at release;
 * a release past either end first animates back into range and commits when the animation ends.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Luminar.Filters.Controls
{
    public partial class FocusDistanceControl : UserControl
    {
        /// <summary>
        /// Height at the lowest allowed arrow top: (239 - (205 + 18)) * 2 = 32, which is where
        /// Distance reaches -100. A release below it triggers a bounce.
        /// </summary>
        private const double MinEllipseHeight = 32.0;
        private const double FixedCenterY = 239;
        /// <summary>
        /// The arrow may be drawn up to 6 px above the canvas top; a drag beyond that leaves it
        /// pinned there.
        /// </summary>
        private const double ArrowVisualPadding = 6.0;
        /// <summary>
        /// Drag positions may overshoot the canvas by 10 px on either side, which lets a release
        /// land out of range and start a bounce.
        /// </summary>
        private const double ElasticLimit = 10.0;

        private double MaxPossibleHeight => FixedCenterY * 2.0;

        private const double BounceDurationMs = 500.0;
        private const int BounceOscillations = 1;
        private const double BounceSpringiness = 3.0;

        /// <summary>
        /// Set in OnDragCompleted before a bounce and cleared when it ends; while set, drag deltas
        /// and completions are ignored.
        /// </summary>
        private bool _isBouncing = false;

        public static readonly DependencyProperty DistanceProperty =
            DependencyProperty.Register(nameof(Distance), typeof(double), typeof(FocusDistanceControl), new FrameworkPropertyMetadata(50.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDistanceChanged));

        public static readonly DependencyProperty DefaultDistanceProperty =
             DependencyProperty.Register(nameof(DefaultDistance), typeof(double), typeof(FocusDistanceControl), new FrameworkPropertyMetadata(50.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public double Distance
        {
            get => (double)GetValue(DistanceProperty);
            set => SetValue(DistanceProperty, value);
        }

        public double DefaultDistance
        {
            get => (double)GetValue(DefaultDistanceProperty);
            set => SetValue(DefaultDistanceProperty, value);
        }

        public static readonly DependencyProperty DistanceValueChangedCommandProperty = DependencyProperty.Register(nameof(DistanceValueChangedCommand), typeof(ICommand), typeof(FocusDistanceControl));
        public ICommand DistanceValueChangedCommand { get => (ICommand)GetValue(DistanceValueChangedCommandProperty); set => SetValue(DistanceValueChangedCommandProperty, value); }


        public static readonly DependencyProperty DistancePreviewValueChangedCommandProperty = DependencyProperty.Register(nameof(DistancePreviewValueChangedCommand), typeof(ICommand), typeof(FocusDistanceControl));
        public ICommand DistancePreviewValueChangedCommand { get => (ICommand)GetValue(DistancePreviewValueChangedCommandProperty); set => SetValue(DistancePreviewValueChangedCommandProperty, value); }


        public static readonly DependencyProperty EllipseHeightValueChangedCommandProperty = DependencyProperty.Register(nameof(EllipseHeightValueChangedCommand), typeof(ICommand), typeof(FocusDistanceControl));
        public ICommand EllipseHeightValueChangedCommand { get => (ICommand)GetValue(EllipseHeightValueChangedCommandProperty); set => SetValue(EllipseHeightValueChangedCommandProperty, value); }


        public static readonly DependencyProperty EllipseHeightPreviewValueChangedCommandProperty = DependencyProperty.Register(nameof(EllipseHeightPreviewValueChangedCommand), typeof(ICommand), typeof(FocusDistanceControl));
        public ICommand EllipseHeightPreviewValueChangedCommand { get => (ICommand)GetValue(EllipseHeightPreviewValueChangedCommandProperty); set => SetValue(EllipseHeightPreviewValueChangedCommandProperty, value); }

        public static readonly DependencyProperty HighlightColorProperty =
          DependencyProperty.Register(
              nameof(HighlightColor),
              typeof(Color),
              typeof(FocusDistanceControl),
              new PropertyMetadata(Colors.Gray));

        public Color HighlightColor
        {
            get => (Color)GetValue(HighlightColorProperty);
            set => SetValue(HighlightColorProperty, value);
        }

        /// <summary>
        /// UpdateMaskOpacity divides this by 100, so the default 100 gives brush opacity 1 and 50
        /// gives 0.5.
        /// </summary>
        public static readonly DependencyProperty MaskOpacityProperty = DependencyProperty.Register(nameof(MaskOpacity), typeof(double), typeof(FocusDistanceControl), new FrameworkPropertyMetadata(100.0, OnMaskOpacityChanged));

        public double MaskOpacity
        {
            get => (double)GetValue(MaskOpacityProperty);
            set => SetValue(MaskOpacityProperty, value);
        }

        private double _ellipseWidth = 640.0;
        /// <summary>
        /// Can fall below 32, or below zero, during an overshooting drag; only the drawn height is
        /// floored.
        /// </summary>
        private double _ellipseHeight = 100.0;
        /// <summary>
        /// Gap between the arrow top and the ellipse top, so arrowTop = 239 - height / 2 - 18.
        /// </summary>
        private double _arrowTopOffset = 18.0;
        private double _arrowWidth = 20.0;

        public FocusDistanceControl()
        { 
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Earlier layout passes are skipped because the canvas has no size. Here the height is
        /// rebuilt from Distance, and Distance is written back from that height.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Distance 50 puts the arrow top at 51.25, giving (239 - (51.25 + 18)) * 2 = 339.5.
            _ellipseHeight = (FixedCenterY - (PixelYFromNormalized(Distance) + _arrowTopOffset)) * 2.0;
            UpdateLayoutPositions(syncProperties: true);
            UpdateMaskOpacity();
        }

        private const double NormalizedMax = 100.0;
        private const double NormalizedMin = -100.0;
        private const double NormalizedRange = NormalizedMax - NormalizedMin;

        private const double MaskOverlapTop = 10.0;

        private void UpdateLayoutPositions(bool syncProperties = false)
        {
            if (OverlayCanvas.ActualWidth <= 0 || OverlayCanvas.ActualHeight <= 0)
                return;

            double canvasHeight = OverlayCanvas.ActualHeight;
            double canvasWidth = OverlayCanvas.ActualWidth;

            double arrowHeight = 20.0;
            double centerX = canvasWidth / 2.0;

            double desiredTopArrowY = FixedCenterY - (_ellipseHeight / 2.0) - _arrowTopOffset;
            // The drawn arrow stays between -6 and canvasHeight - 20, however far the desired top
            // has moved.
            double topArrowY = Math.Clamp(desiredTopArrowY, -ArrowVisualPadding, canvasHeight - arrowHeight);


            double visualHeight = _ellipseHeight;
            // Once the arrow is pinned at -6, the ellipse stops growing at (239 - 18 + 6) * 2 =
            // 454 and keeps its gap to the arrow.
            if (desiredTopArrowY < -ArrowVisualPadding)
            {
                visualHeight = (FixedCenterY - _arrowTopOffset + ArrowVisualPadding) * 2.0;
            }

            // The drawn height is floored at 1 and capped at 478, and the top is chosen so the
            // center stays at 239.
            double cappedHeight = Math.Min(Math.Max(MinVisualEllipseHeight, visualHeight), MaxPossibleHeight);
            double ellipseTopY = FixedCenterY - (cappedHeight / 2.0);

            EllipseShape.Width = _ellipseWidth;
            EllipseShape.Height = cappedHeight;
            Canvas.SetLeft(EllipseShape, centerX - (_ellipseWidth / 2.0));
            Canvas.SetTop(EllipseShape, ellipseTopY);

            Canvas.SetLeft(TopArrow, centerX - (_arrowWidth / 2.0));
            Canvas.SetTop(TopArrow, topArrowY);

            if (syncProperties)
            {
                // Negative arrow tops count as 0, which is Distance 100. Without mouse capture
                // this write re-enters OnDistanceChanged, which rebuilds _ellipseHeight from the
                // written value.
                SetCurrentValue(DistanceProperty, NormalizedFromPixelY(Math.Max(0.0, topArrowY)));
            }

            UpdateHighlight();
        }

        private void UpdateHighlight()
        {
            if (Highlight == null || TintRect == null || EllipseShape == null) return;

            if (Highlight.OpacityMask is ImageBrush imageBrush)
            {
                double ellipseTop = Canvas.GetTop(EllipseShape);
                double ellipseHeight = EllipseShape.Height;

                // The mask starts 10 px above the ellipse and ends at its bottom; height 339.5
                // puts the ellipse top at 69.25, so the mask spans 59.25 to 408.75.
                double maskTop = ellipseTop - MaskOverlapTop;
                double maskHeight = ellipseHeight + MaskOverlapTop;

                imageBrush.Stretch = Stretch.Fill;
                // The viewport is absolute and starts at 0, so this translate moves the stretched
                // image down to maskTop.
                imageBrush.Transform = new TranslateTransform(0, maskTop);
                imageBrush.ViewboxUnits = BrushMappingMode.RelativeToBoundingBox;
                imageBrush.Viewbox = new Rect(0, 0, 1, 1);
                imageBrush.ViewportUnits = BrushMappingMode.Absolute;
                double viewportWidth = Highlight.ActualWidth > 0 ? Highlight.ActualWidth : OverlayCanvas.ActualWidth;
                imageBrush.Viewport = new Rect(0, 0, viewportWidth, maskHeight);
                imageBrush.Stretch = Stretch.Fill;

                var tintBounds = new Rect(0, maskTop, viewportWidth, maskHeight);
                TintRect.Clip = new RectangleGeometry(tintBounds);
            }
        }

        private static void OnDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FocusDistanceControl control)
            {
                control.UpdateHeightFromExternalChange((double)e.NewValue);
            }
        }

        private void UpdateHeightFromExternalChange(double newValue)
        {
            if (OverlayCanvas == null || TopArrow == null) return;
            // During a drag the drag owns _ellipseHeight; rebuilding it from the clamped Distance
            // the drag writes would undo any overshoot.
            if (TopArrow.IsMouseCaptured) return;
            double pixelY = PixelYFromNormalized(newValue);
            _ellipseHeight = (FixedCenterY - (pixelY + _arrowTopOffset)) * 2.0;
            UpdateLayoutPositions(syncProperties: false);
        }

        private void OnTopArrowDragDelta(object sender, DragDeltaEventArgs e)
        {
           
            if (_isBouncing) return;
            double currentTop = Canvas.GetTop(TopArrow);
            // Starts from the drawn, already clamped top. Below 205 the height falls under 32; for
            // example, top 215 gives (239 - 233) * 2 = 12.
            double newTop = Math.Clamp(currentTop + e.VerticalChange, -ElasticLimit, OverlayCanvas.ActualHeight + ElasticLimit);

            _ellipseHeight = (FixedCenterY - (newTop + _arrowTopOffset)) * 2.0;

            UpdateLayoutPositions(syncProperties: true);

            // Distance was just written by the sync above, so the preview sends this position's
            // value, clamped to -100..100.
            DistancePreviewValueChangedCommand?.Execute(this.Distance);
        }

        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        { 
            if (_isBouncing) return;

            double normalizedValue = this.Distance; 

            // Released above the canvas: animate back to top 0, which is Distance 100 and height
            // 442.
            if (Canvas.GetTop(TopArrow) < 0.1)
            {
                
                _isBouncing = true;
                PlayBoundaryBounce(0.0);
                return;
            }

            // Released below top 205: animate back to 205, which is Distance -100 and height 32.
            // The commit waits for the animation's end.
            if (_ellipseHeight < (MinEllipseHeight - 0.1))
            {
                _isBouncing = true;
                PlayBoundaryBounce(GetMaxArrowPixelY());
                return;
            }


            DistanceValueChangedCommand?.Execute(normalizedValue);
        }

        private void OnArrowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click resets to DefaultDistance. The setter redraws through
            // OnDistanceChanged, and the value is then committed at once.
            if (e.ClickCount == 2)
            {

                Distance = DefaultDistance;


                DistanceValueChangedCommand?.Execute(Distance);

                e.Handled = true;
            } 
        }

        private const double NominalDepthMaxPunit = 223.0;

        /// <summary>
        /// 223 - 18 = 205 is the arrow top that maps to Distance -100; top 0 maps to 100.
        /// </summary>
        private double GetMaxArrowPixelY() => NominalDepthMaxPunit - _arrowTopOffset;

        private double PixelYFromNormalized(double norm)
        {
            // Before the canvas has a height this gives top 0, the position for Distance 100.
            if (OverlayCanvas.ActualHeight <= 0) return 0.0;
            double maxY = GetMaxArrowPixelY();
            double clampedVal = Math.Clamp(norm, NormalizedMin, NormalizedMax);
            // Linear map: 100 gives 0, 0 gives 102.5, -100 gives 205, and 50 gives 50 / 200 * 205
            // = 51.25.
            return (NormalizedMax - clampedVal) / NormalizedRange * maxY;
        }

        private double NormalizedFromPixelY(double px)
        {
            double maxY = GetMaxArrowPixelY();
            if (maxY <= 0) return 0.0;
            // Inverse of PixelYFromNormalized: 51.25 gives 100 - 0.25 * 200 = 50, and tops beyond
            // 205 clamp to -100.
            return Math.Clamp(NormalizedMax - (px / maxY) * NormalizedRange, NormalizedMin, NormalizedMax);
        }

        private static void OnMaskOpacityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FocusDistanceControl control)
            {
                control.UpdateMaskOpacity();
            }
        }

        private void UpdateMaskOpacity()
        {
            if (Highlight?.OpacityMask is ImageBrush imageBrush)
            {
                imageBrush.Opacity = MaskOpacity / NormalizedMax;
            }
        }

        /// <summary>
        /// Keeps the drawn Height positive when _ellipseHeight is zero or negative.
        /// </summary>
        private const double MinVisualEllipseHeight = 1.0;
        private void PlayBoundaryBounce(double targetArrowTop)
        {
            double targetHeight = (FixedCenterY - (targetArrowTop + _arrowTopOffset)) * 2.0;
            double startHeight = _ellipseHeight;
            var stopwatch = Stopwatch.StartNew();
            // An elastic ease-out swings past the target once before settling, so the heights
            // between frames can briefly pass it.
            var easing = new ElasticEase
            {
                Oscillations = BounceOscillations,
                Springiness = BounceSpringiness,
                EasingMode = EasingMode.EaseOut
            };

            EventHandler handler = null;

            // Runs once per rendered frame. Progress comes from the stopwatch, so the bounce lasts
            // 500 ms whatever the frame rate.
            handler = (s, e) =>
            {
                double elapsedMs = stopwatch.Elapsed.TotalMilliseconds;
                double progress = Math.Clamp(elapsedMs / BounceDurationMs, 0.0, 1.0);
                double easedProgress = easing.Ease(progress);

                _ellipseHeight = startHeight + (targetHeight - startHeight) * easedProgress;

                
                // Distance is not written while the bounce runs.
                UpdateLayoutPositions(syncProperties: false);

                if (progress >= 1.0)
                {                  
                    CompositionTarget.Rendering -= handler;
                    stopwatch.Stop();

                    // Sets the exact target height, then a synced layout writes Distance (100 or
                    // -100), and that value is committed.
                    _ellipseHeight = targetHeight;
                    _isBouncing = false;                 
                    UpdateLayoutPositions(syncProperties: true);

                  
                    DistanceValueChangedCommand?.Execute(this.Distance);
                }
            };

            CompositionTarget.Rendering += handler;
        }
    }
}
