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
    /// height). The centre is a fraction of the control size and is moved by dragging. While
    /// dragging, GradientChangedCommand gets true at most once per preview interval; on release it
    /// gets false.
    /// </summary>
    public class SetOrientationGradientTool : Control
    {
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(SetOrientationGradientTool),
                new FrameworkPropertyMetadata(new Point(0.5, 0.5), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register("Rotation", typeof(double), typeof(SetOrientationGradientTool),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BlendDistanceProperty =
            DependencyProperty.Register("BlendDistance", typeof(double), typeof(SetOrientationGradientTool),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty GradientChangedCommandProperty =
            DependencyProperty.Register("GradientChangedCommand", typeof(ICommand), typeof(SetOrientationGradientTool));

        private static readonly Pen LinePen = CreatePen(2, null);
        private static readonly Pen BlendPen = CreatePen(1, new DashStyle(new double[] { 4, 4 }, 0));

        private readonly DispatcherTimer _previewUpdateTimer;
        private bool _isPreviewUpdateNeeded;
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

            var center = new Point(CenterPoint.X * ActualWidth, CenterPoint.Y * ActualHeight);
            var angle = Rotation * Math.PI / 180;
            // Long enough to cross the whole control at any angle.
            var length = ActualWidth + ActualHeight;
            var along = new Vector(Math.Cos(angle), Math.Sin(angle)) * length;
            var across = new Vector(-Math.Sin(angle), Math.Cos(angle)) * (BlendDistance * ActualHeight);

            drawingContext.DrawLine(LinePen, center - along, center + along);
            drawingContext.DrawLine(BlendPen, center - across - along, center - across + along);
            drawingContext.DrawLine(BlendPen, center + across - along, center + across + along);
            drawingContext.DrawEllipse(null, LinePen, center, 6, 6);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            _lastMousePosition = e.GetPosition(this);
            CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Moves the centre by the mouse's move since the last event.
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
            CenterPoint = new Point(CenterPoint.X + delta.X / ActualWidth, CenterPoint.Y + delta.Y / ActualHeight);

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
