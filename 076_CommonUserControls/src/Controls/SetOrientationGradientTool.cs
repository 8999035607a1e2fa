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
    /// The on-image handle of a linear gradient: a line through the centre at the rotation (in
    /// degrees), with a blend line on each side at the blend distance (a fraction of the control
    /// height). The centre is a fraction of the control size. Dragging the handle on the line turns
    /// it, dragging the handle on a blend line sets the blend, and dragging elsewhere moves the
    /// centre. While dragging, GradientChangedCommand gets true at most once per preview interval;
    /// on release it gets false.
    /// </summary>
    public class SetOrientationGradientTool : Control
    {
        private const double HandleRadius = 5;
        private const double HandleHitDistance = 8;
        private const double RotateHandleOffset = 40;

        private enum DragMode
        {
            Move,
            Rotate,
            Blend
        }

        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(SetOrientationGradientTool),
                new FrameworkPropertyMetadata(new Point(0.5, 0.5), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register("Rotation", typeof(double), typeof(SetOrientationGradientTool),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BlendDistanceProperty =
            DependencyProperty.Register("BlendDistance", typeof(double), typeof(SetOrientationGradientTool),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty GradientChangedCommandProperty =
            DependencyProperty.Register("GradientChangedCommand", typeof(ICommand), typeof(SetOrientationGradientTool));

        private static readonly Pen LinePen = CreatePen(2, null);
        private static readonly Pen BlendPen = CreatePen(1, new DashStyle(new double[] { 4, 4 }, 0));

        private readonly DispatcherTimer _previewUpdateTimer;
        private bool _isPreviewUpdateNeeded;
        private DragMode _dragMode;
        private Point _lastMousePosition;

        public Point CenterPoint
        {
            get => (Point)GetValue(CenterPointProperty);
            set => SetValue(CenterPointProperty, value);
        }

        public double Rotation
        {
            get => (double)GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        public double BlendDistance
        {
            get => (double)GetValue(BlendDistanceProperty);
            set => SetValue(BlendDistanceProperty, value);
        }

        public ICommand GradientChangedCommand
        {
            get => (ICommand)GetValue(GradientChangedCommandProperty);
            set => SetValue(GradientChangedCommandProperty, value);
        }

        public SetOrientationGradientTool()
        {
            // A transparent background makes the whole area take the drag.
            Background = Brushes.Transparent;
            _previewUpdateTimer = new DispatcherTimer(UITimingConsts.GradientToolPreviewUpdate, DispatcherPriority.Normal,
                (s, e) => PreviewGradient(), Dispatcher);
            _previewUpdateTimer.Stop();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));

            var center = Center;
            // Long enough to cross the whole control at any angle.
            var along = Along * (ActualWidth + ActualHeight);
            var across = Across * (BlendDistance * ActualHeight);

            drawingContext.DrawLine(LinePen, center - along, center + along);
            drawingContext.DrawLine(BlendPen, center - across - along, center - across + along);
            drawingContext.DrawLine(BlendPen, center + across - along, center + across + along);
            drawingContext.DrawEllipse(null, LinePen, center, 6, 6);
            drawingContext.DrawEllipse(Brushes.White, null, center + Along * RotateHandleOffset, HandleRadius, HandleRadius);
            drawingContext.DrawEllipse(Brushes.White, null, center + across, HandleRadius, HandleRadius);
        }

        private Point Center => new Point(CenterPoint.X * ActualWidth, CenterPoint.Y * ActualHeight);

        /// <summary>
        /// The line's direction, and the direction across it, as unit vectors.
        /// </summary>
        private Vector Along => new Vector(Math.Cos(Rotation * Math.PI / 180), Math.Sin(Rotation * Math.PI / 180));

        private Vector Across => new Vector(-Along.Y, Along.X);

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            _lastMousePosition = e.GetPosition(this);
            _dragMode = (Center + Along * RotateHandleOffset - _lastMousePosition).Length <= HandleHitDistance ? DragMode.Rotate
                : (Center + Across * (BlendDistance * ActualHeight) - _lastMousePosition).Length <= HandleHitDistance ? DragMode.Blend
                : DragMode.Move;
            CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Turns the line towards the mouse, sets the blend to the mouse's distance from the line, or
        /// moves the centre by the mouse's move since the last event.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!IsMouseCaptured || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            var position = e.GetPosition(this);
            var delta = position - _lastMousePosition;
            _lastMousePosition = position;
            var fromCenter = position - Center;
            switch (_dragMode)
            {
                case DragMode.Rotate:
                    Rotation = Math.Atan2(fromCenter.Y, fromCenter.X) * 180 / Math.PI;
                    break;
                case DragMode.Blend:
                    BlendDistance = Math.Abs(fromCenter * Across) / ActualHeight;
                    break;
                default:
                    CenterPoint = new Point(CenterPoint.X + delta.X / ActualWidth, CenterPoint.Y + delta.Y / ActualHeight);
                    break;
            }

            _isPreviewUpdateNeeded = true;
            _previewUpdateTimer.Start();
        }

        /// <summary>
        /// Release applies the final position and cancels any preview still pending.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsMouseCaptured)
            {
                return;
            }
            ReleaseMouseCapture();
            _isPreviewUpdateNeeded = false;
            _previewUpdateTimer.Stop();
            GradientChangedCommand?.Execute(false);
        }

        private void PreviewGradient()
        {
            if (_isPreviewUpdateNeeded)
            {
                _isPreviewUpdateNeeded = false;
                GradientChangedCommand?.Execute(true);
            }
            _previewUpdateTimer.Stop();
        }

        private static Pen CreatePen(double thickness, DashStyle dashStyle)
        {
            var pen = new Pen(Brushes.White, thickness) { DashStyle = dashStyle ?? DashStyles.Solid };
            pen.Freeze();
            return pen;
        }
    }
}
