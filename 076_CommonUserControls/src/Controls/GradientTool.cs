/*
 * Shows and edits a radial gradient as two ellipses over an image, and keeps every value in
 * two-way dependency properties so that a bound view model both sets and reads them. A press goes
 * to Place while nothing is placed; otherwise GetDragMode picks a handle or Move, and OnMouseMove
 * passes each position to Drag, which rewrites the centre, angle or sizes. Each write triggers
 * OnRender through AffectsRender. OnRender works from the same GetHandleOffset and Rotate helpers
 * that hit testing uses. A DispatcherTimer thins out preview calls during a drag, and
 * OnRenderSizeChanged rescales the pixel sizes on resize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Common.UserControls.Consts;

namespace Common.UserControls.Controls
{
    /// <summary>
    /// The on-image handle of a radial gradient: an inner ellipse, and an outer one of the same
    /// shape, turned by AngleRadians about the centre. The centre is a fraction of the control
    /// size; the ellipse sizes are in pixels, and ScreenImageSize is the control's own size. A
    /// click places the ellipses while the control is not initialized; then dragging moves the
    /// centre, and the handles set the inner width and height, the outer size and the angle. While
    /// dragging, GradientChangedCommand gets true at most once per preview interval; on release it
    /// gets false.
    /// </summary>
    public class GradientTool : Control
    {
        /// <summary>
        /// Radius in pixels of the handle dots. The centre dot is drawn at half this size.
        /// </summary>
        private const double HandleRadius = 5;
        /// <summary>
        /// A press within 8 pixels of a handle's centre takes that handle. This is a little wider
        /// than the 5-pixel dot, so a near miss still counts.
        /// </summary>
        private const double HandleHitDistance = 8;
        /// <summary>
        /// The rotate handle stands this many pixels beyond the top of the outer ellipse, along the
        /// ellipse's own upward axis.
        /// </summary>
        private const double RotateHandleOffset = 20;
        /// <summary>
        /// The smallest inner width or height that a drag can set. It keeps the inner size above
        /// zero, so IsPlaced stays true and the divisions in Drag have a non-zero divisor.
        /// </summary>
        private const double MinEllipseSize = 4;

        /// <summary>
        /// The part the current press drags. It is None outside a drag, and OnMouseMove ignores
        /// moves then.
        /// </summary>
        private enum DragMode
        {
            None,
            Move,
            InnerWidth,
            InnerHeight,
            Outer,
            Rotate
        }

        /// <summary>
        /// A fraction of the control size, so (0.5, 0.5) is the middle of the control at any size.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty = Register("CenterPoint", new Point(0.5, 0.5));

        /// <summary>
        /// Kept in radians. OnRender converts it to degrees for RotateTransform, so π/2 draws as
        /// 90.
        /// </summary>
        public static readonly DependencyProperty AngleRadiansProperty = Register("AngleRadians", 0d);

        /// <summary>
        /// In pixels. The default empty size makes IsPlaced false, so nothing is drawn and the next
        /// click places the ellipses.
        /// </summary>
        public static readonly DependencyProperty InnerControlSizeProperty = Register("InnerControlSize", new Size());

        public static readonly DependencyProperty OuterControlSizeProperty = Register("OuterControlSize", new Size());

        /// <summary>
        /// Written on every size change, even before placement, so a two-way binding always
        /// receives the size shown.
        /// </summary>
        public static readonly DependencyProperty ScreenImageSizeProperty = Register("ScreenImageSize", new Size());

        /// <summary>
        /// Registered on its own because it needs a change callback: setting it to false clears
        /// both ellipse sizes.
        /// </summary>
        public static readonly DependencyProperty IsControlInitializedProperty =
            DependencyProperty.Register("IsControlInitialized", typeof(bool), typeof(GradientTool),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender,
                    OnIsControlInitializedChanged));

        /// <summary>
        /// Gets true for a throttled preview during a drag and false for a final change. The
        /// control never asks CanExecute.
        /// </summary>
        public static readonly DependencyProperty GradientChangedCommandProperty =
            DependencyProperty.Register("GradientChangedCommand", typeof(ICommand), typeof(GradientTool));

        /// <summary>
        /// Both pens are frozen and shared by every instance. OuterPen's dash array is in units of
        /// its thickness of 1, so it draws 4 pixels on and 4 off.
        /// </summary>
        private static readonly Pen InnerPen = CreatePen(2, null);
        private static readonly Pen OuterPen = CreatePen(1, new DashStyle(new double[] { 4, 4 }, 0));

        /// <summary>
        /// Throttles preview commands. Each move starts it, and each tick stops it again.
        /// </summary>
        private readonly DispatcherTimer _previewUpdateTimer;
        /// <summary>
        /// Set by a move, and cleared by the tick that sends it or by the release, so one tick
        /// sends at most one preview.
        /// </summary>
        private bool _isPreviewUpdateNeeded;
        private DragMode _dragMode;
        /// <summary>
        /// Only Move uses it. Move applies the change since the last position, so the grab offset
        /// from the centre is kept.
        /// </summary>
        private Point _lastMousePosition;

        public Point CenterPoint
        {
            get => (Point)GetValue(CenterPointProperty);
            set => SetValue(CenterPointProperty, value);
        }

        public double AngleRadians
        {
            get => (double)GetValue(AngleRadiansProperty);
            set => SetValue(AngleRadiansProperty, value);
        }

        public Size InnerControlSize
        {
            get => (Size)GetValue(InnerControlSizeProperty);
            set => SetValue(InnerControlSizeProperty, value);
        }

        public Size OuterControlSize
        {
            get => (Size)GetValue(OuterControlSizeProperty);
            set => SetValue(OuterControlSizeProperty, value);
        }

        public Size ScreenImageSize
        {
            get => (Size)GetValue(ScreenImageSizeProperty);
            set => SetValue(ScreenImageSizeProperty, value);
        }

        public bool IsControlInitialized
        {
            get => (bool)GetValue(IsControlInitializedProperty);
            set => SetValue(IsControlInitializedProperty, value);
        }

        public ICommand GradientChangedCommand
        {
            get => (ICommand)GetValue(GradientChangedCommandProperty);
            set => SetValue(GradientChangedCommandProperty, value);
        }

        public GradientTool()
        {
            // A transparent background makes the whole area take the clicks.
            Background = Brushes.Transparent;
            _previewUpdateTimer = new DispatcherTimer(UITimingConsts.GradientToolPreviewUpdate, DispatcherPriority.Normal,
                (s, e) => PreviewGradient(), Dispatcher);
            // That DispatcherTimer constructor starts the timer at once. Stopping it here keeps a
            // tick from arriving before any drag.
            _previewUpdateTimer.Stop();
        }

        /// <summary>
        /// The centre in pixels. For example, CenterPoint (0.25, 0.5) on a 400×200 control gives
        /// (100, 100).
        /// </summary>
        private Point Center => new Point(CenterPoint.X * ActualWidth, CenterPoint.Y * ActualHeight);

        /// <summary>
        /// Only the inner size is checked. A zero outer size still counts as placed.
        /// </summary>
        private bool IsPlaced => IsControlInitialized && InnerControlSize.Width > 0 && InnerControlSize.Height > 0;

        /// <summary>
        /// The ellipses keep their place on the image when the image is shown at another size.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ScreenImageSize = sizeInfo.NewSize;
            // PreviousSize is zero on the first layout, so it is skipped to avoid dividing by
            // zero. The centre needs no update because it is stored as a fraction.
            if (IsPlaced && sizeInfo.PreviousSize.Height > 0)
            {
                // Only the height ratio is used: a resize from 300 to 450 pixels high gives a
                // scale of 1.5 and turns an inner 100×60 into 150×90. A change of width alone
                // leaves the sizes as they are.
                var scale = sizeInfo.NewSize.Height / sizeInfo.PreviousSize.Height;
                InnerControlSize = new Size(InnerControlSize.Width * scale, InnerControlSize.Height * scale);
                OuterControlSize = new Size(OuterControlSize.Width * scale, OuterControlSize.Height * scale);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Drawn even before placement, so the first click lands on the control.
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
            if (!IsPlaced)
            {
                return;
            }

            var center = Center;
            // The ellipses and the rotate line are drawn in the ellipse's own axes, and the
            // transform turns them about the centre.
            drawingContext.PushTransform(new RotateTransform(AngleRadians * 180 / Math.PI, center.X, center.Y));
            drawingContext.DrawEllipse(null, InnerPen, center, InnerControlSize.Width / 2, InnerControlSize.Height / 2);
            drawingContext.DrawEllipse(null, OuterPen, center, OuterControlSize.Width / 2, OuterControlSize.Height / 2);
            // Runs from the top of the outer ellipse out to the rotate handle.
            drawingContext.DrawLine(OuterPen, center + new Vector(0, -OuterControlSize.Height / 2), center + GetHandleOffset(DragMode.Rotate));
            drawingContext.Pop();

            // Handles are drawn after Pop, at positions turned by Rotate. GetDragMode uses the
            // same calculation, so the dots drawn and the areas hit always agree.
            drawingContext.DrawEllipse(Brushes.White, null, center, HandleRadius / 2, HandleRadius / 2);
            foreach (var mode in new[] { DragMode.InnerWidth, DragMode.InnerHeight, DragMode.Outer, DragMode.Rotate })
            {
                drawingContext.DrawEllipse(Brushes.White, null, center + Rotate(GetHandleOffset(mode), AngleRadians), HandleRadius, HandleRadius);
            }
        }

        /// <summary>
        /// Before the control is initialized a click places the ellipses there and applies them;
        /// after, it takes the handle under the mouse, or else moves the centre.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // The zero-size guard keeps Place and Move from dividing by zero.
            if (ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            var position = e.GetPosition(this);
            // Marked handled before placing, so the placing click is not passed on to the parent
            // as well.
            e.Handled = true;
            if (!IsPlaced)
            {
                // Placement is applied at once as final (false), and the mouse is not captured, so
                // the placing click starts no drag.
                Place(position);
                GradientChangedCommand?.Execute(false);
                return;
            }
            _dragMode = GetDragMode(position);
            _lastMousePosition = position;
            // Capture lets moves and the release arrive even outside the control. OnMouseMove and
            // OnMouseLeftButtonUp both act only while captured.
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!IsMouseCaptured || _dragMode == DragMode.None)
            {
                return;
            }
            var position = e.GetPosition(this);
            Drag(position);
            _lastMousePosition = position;

            _isPreviewUpdateNeeded = true;
            // Whatever the number of moves before the tick, PreviewGradient sends one preview for
            // them, and the next move starts the timer again.
            _previewUpdateTimer.Start();
        }

        /// <summary>
        /// Release applies the final ellipses and cancels any preview still pending.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsMouseCaptured)
            {
                return;
            }
            ReleaseMouseCapture();
            _dragMode = DragMode.None;
            _isPreviewUpdateNeeded = false;
            _previewUpdateTimer.Stop();
            GradientChangedCommand?.Execute(false);
        }

        /// <summary>
        /// Circles around the point: the inner one a third of the shorter side across, the outer
        /// one twice that.
        /// </summary>
        private void Place(Point position)
        {
            // On a 600×300 control the diameter is 100, so the inner circle is 100×100 and the
            // outer circle 200×200.
            var diameter = Math.Min(ActualWidth, ActualHeight) / 3;
            // A click at (150, 75) on that control stores (0.25, 0.25).
            CenterPoint = new Point(position.X / ActualWidth, position.Y / ActualHeight);
            AngleRadians = 0;
            InnerControlSize = new Size(diameter, diameter);
            OuterControlSize = new Size(diameter * 2, diameter * 2);
            // The change callback acts only on false, so the sizes just written survive this line.
            IsControlInitialized = true;
        }

        private void Drag(Point position)
        {
            // The mouse in the ellipses' own axes.
            var local = Rotate(position - Center, -AngleRadians);
            var inner = InnerControlSize;
            // The outer-to-inner ratio is taken from the heights before any change, so width and
            // height drags keep it. With inner 100×100 and outer 200×200 the ratio is 2, and a
            // width drag to 160 gives an outer ellipse of 320×200.
            var outerScale = OuterControlSize.Height / inner.Height;
            switch (_dragMode)
            {
                case DragMode.Move:
                    var delta = position - _lastMousePosition;
                    // The pixel delta is turned into a fraction of the control size.
                    CenterPoint = new Point(CenterPoint.X + delta.X / ActualWidth, CenterPoint.Y + delta.Y / ActualHeight);
                    return;
                case DragMode.Rotate:
                    // Atan2(x, -y) is the mouse's angle from the ellipse's upward axis, clockwise
                    // positive. Because local is already relative to the current angle, adding it
                    // turns the top toward the mouse. (0, -30) adds 0, and (30, 0) adds π/2.
                    AngleRadians += Math.Atan2(local.X, -local.Y);
                    return;
                case DragMode.InnerWidth:
                    // The handle sits at half the width, so a mouse 70 pixels out on either side
                    // gives a width of 140, with a floor of 4.
                    inner.Width = Math.Max(Math.Abs(local.X) * 2, MinEllipseSize);
                    break;
                case DragMode.InnerHeight:
                    inner.Height = Math.Max(Math.Abs(local.Y) * 2, MinEllipseSize);
                    break;
                case DragMode.Outer:
                    // With local.X at 150 and an inner width of 100, the scale is 3. The floor of
                    // 1 keeps the outer ellipse at least as large as the inner one.
                    outerScale = Math.Max(Math.Abs(local.X) * 2 / inner.Width, 1);
                    break;
            }
            // The outer ellipse keeps the inner one's shape.
            InnerControlSize = inner;
            OuterControlSize = new Size(inner.Width * outerScale, inner.Height * outerScale);
        }

        private DragMode GetDragMode(Point position)
        {
            // The first handle within reach wins. When the scale is 1, the Outer and InnerWidth
            // handles coincide, and Outer is listed first so dragging outward can pull them apart.
            foreach (var mode in new[] { DragMode.Rotate, DragMode.Outer, DragMode.InnerWidth, DragMode.InnerHeight })
            {
                if ((Center + Rotate(GetHandleOffset(mode), AngleRadians) - position).Length <= HandleHitDistance)
                {
                    return mode;
                }
            }
            return DragMode.Move;
        }

        /// <summary>
        /// Where a handle stands from the centre before the turn.
        /// </summary>
        private Vector GetHandleOffset(DragMode mode)
        {
            switch (mode)
            {
                case DragMode.InnerWidth:
                    return new Vector(InnerControlSize.Width / 2, 0);
                case DragMode.InnerHeight:
                    return new Vector(0, InnerControlSize.Height / 2);
                case DragMode.Outer:
                    return new Vector(OuterControlSize.Width / 2, 0);
                case DragMode.Rotate:
                    // Negative Y is upward on screen, so this places the handle 20 pixels above
                    // the top of the outer ellipse.
                    return new Vector(0, -OuterControlSize.Height / 2 - RotateHandleOffset);
                default:
                    // None and Move give the centre itself.
                    return new Vector();
            }
        }

        private void PreviewGradient()
        {
            // A tick with no move since the last one sends nothing.
            if (_isPreviewUpdateNeeded)
            {
                _isPreviewUpdateNeeded = false;
                GradientChangedCommand?.Execute(true);
            }
            // Stopped after every tick, so the timer runs only while moves keep starting it.
            _previewUpdateTimer.Stop();
        }

        /// <summary>
        /// A control that is set up again forgets its ellipses until the next click.
        /// </summary>
        private static void OnIsControlInitializedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // A value of true is left alone, so the sizes that Place set just before it stay.
            if (o is GradientTool tool && !(bool)e.NewValue)
            {
                tool.InnerControlSize = new Size();
                tool.OuterControlSize = new Size();
            }
        }

        /// <summary>
        /// The standard rotation matrix in y-down screen axes: Rotate((1, 0), π/2) gives (0, 1),
        /// which points down, so a positive angle turns clockwise just as RotateTransform does.
        /// </summary>
        private static Vector Rotate(Vector vector, double angle)
        {
            var cos = Math.Cos(angle);
            var sin = Math.Sin(angle);
            return new Vector(vector.X * cos - vector.Y * sin, vector.X * sin + vector.Y * cos);
        }

        /// <summary>
        /// Every property registered here binds two-way and triggers a redraw on any change,
        /// whether from a binding or a drag.
        /// </summary>
        private static DependencyProperty Register<T>(string name, T defaultValue)
        {
            return DependencyProperty.Register(name, typeof(T), typeof(GradientTool),
                new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));
        }

        private static Pen CreatePen(double thickness, DashStyle dashStyle)
        {
            // A null dash style means solid. Freezing lets the static pen be shared by all
            // instances and saves change tracking during rendering.
            var pen = new Pen(Brushes.White, thickness) { DashStyle = dashStyle ?? DashStyles.Solid };
            pen.Freeze();
            return pen;
        }
    }
}
