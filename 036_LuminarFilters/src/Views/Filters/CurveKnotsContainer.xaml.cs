/*
 * Turns mouse presses, drags and releases on a curve surface into command calls. Each call carries
 * a point scaled to the control, with X from 0 at left to 1 at right and Y from 0 at bottom to 1
 * at top. A press on the surface or on a knot starts a drag, moves during the drag run the move
 * command, and a release runs either the up command or the double-click command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Luminar.Filters.Views.Filters
{
    public partial class CurveKnotsContainer
    {
        public static readonly DependencyProperty ContainerMouseMoveCommandProperty =
            DependencyProperty.Register("ContainerMouseMoveCommand", typeof(ICommand), typeof(CurveKnotsContainer), new PropertyMetadata(null));

        public static readonly DependencyProperty ContainerMouseDownCommandProperty =
            DependencyProperty.Register("ContainerMouseDownCommand", typeof(ICommand), typeof(CurveKnotsContainer), new PropertyMetadata(null));

        public static readonly DependencyProperty KnotMouseDownCommandProperty =
            DependencyProperty.Register("KnotMouseDownCommand", typeof(ICommand), typeof(CurveKnotsContainer), new PropertyMetadata(null));

        public static readonly DependencyProperty KnotMouseUpCommandProperty =
            DependencyProperty.Register("KnotMouseUpCommand", typeof(ICommand), typeof(CurveKnotsContainer), new PropertyMetadata(null));

        public static readonly DependencyProperty KnotMouseDoubleClickCommandProperty =
            DependencyProperty.Register("KnotMouseDoubleClickCommand", typeof(ICommand), typeof(CurveKnotsContainer), new PropertyMetadata(null));

        public ICommand ContainerMouseMoveCommand
        {
            get => (ICommand) GetValue(ContainerMouseMoveCommandProperty);
            set => SetValue(ContainerMouseMoveCommandProperty, value);
        }

        public ICommand ContainerMouseDownCommand
        {
            get => (ICommand) GetValue(ContainerMouseDownCommandProperty);
            set => SetValue(ContainerMouseDownCommandProperty, value);
        }

        public ICommand KnotMouseDownCommand
        {
            get => (ICommand) GetValue(KnotMouseDownCommandProperty);
            set => SetValue(KnotMouseDownCommandProperty, value);
        }

        public ICommand KnotMouseUpCommand
        {
            get => (ICommand) GetValue(KnotMouseUpCommandProperty);
            set => SetValue(KnotMouseUpCommandProperty, value);
        }

        public ICommand KnotMouseDoubleClickCommand
        {
            get => (ICommand) GetValue(KnotMouseDoubleClickCommandProperty);
            set => SetValue(KnotMouseDoubleClickCommandProperty, value);
        }

        private bool _isDragging;
        private Point _lastMove;
        /// <summary>
        /// Canvas that takes mouse capture. It is filled from the sender of the first MouseMove, so
        /// presses that come before any move capture nothing.
        /// </summary>
        private Canvas _displayCanvas;
        /// <summary>
        /// Time of the previous release. It starts at DateTime.MinValue, so the first release is
        /// never treated as a double click.
        /// </summary>
        private DateTime _lastTimeClick;

        public CurveKnotsContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clamps the pointer to the control's ActualWidth and ActualHeight, divides by them and
        /// flips Y. With width 200 and height 100, pointer (50, 25) gives (0.25, 0.75), and pointer
        /// (-10, 150) clamps to (0, 100), giving (0, 0).
        /// </summary>
        private Point GetMousePosition()
        {
            var position = Mouse.GetPosition(DisplayContainer);

            position.X = position.X < 0 ? 0 : position.X;
            position.X = position.X > ActualWidth ? ActualWidth : position.X;

            position.Y = position.Y < 0 ? 0 : position.Y;
            position.Y = position.Y > ActualHeight ? ActualHeight : position.Y;

            position.X = position.X / ActualWidth;
            position.Y = 1 - position.Y / ActualHeight;
            return position;
        }

        private void DisplayCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            _displayCanvas?.CaptureMouse();

            var mousePosition = GetMousePosition();
            _isDragging = true;
            ContainerMouseDownCommand?.Execute(mousePosition);
        }

        private void DisplayCanvas_MouseMove(object sender, MouseEventArgs e)
        {

            // The sender is stored only once, so the press and release handlers capture and
            // release the mouse on that same canvas.
            _displayCanvas = _displayCanvas ?? (Canvas) sender;

            var p = e.GetPosition((IInputElement)sender);

            // A move to the same position as the last one, measured against the sender, is dropped
            // before the drag and button checks run.
            if (_lastMove != p)
            {
                _lastMove = p;
            }
            else
            {
                return;
            }

            if (!_isDragging)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
         
            var mousePosition = GetMousePosition();
            ContainerMouseMoveCommand?.Execute(mousePosition);
        }

        private void DisplayCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Capture is released and the drag ends before the position is read, whether the press
            // was on a knot or on the surface.
            _displayCanvas?.ReleaseMouseCapture();
            _isDragging = false;

            var location = GetMousePosition();

            var now = DateTime.Now;
            // Releases less than 500 ms apart count as a double click. Releases at t and t + 300
            // ms run the up command and then the double-click command. A third release at t + 700
            // ms also counts as a double click, because each release resets the timer.
            if ((now - _lastTimeClick).TotalMilliseconds < 500)
            {
                KnotMouseDoubleClickCommand?.Execute(location);
            }
            else
            {
                KnotMouseUpCommand?.Execute(location);
            }

            _lastTimeClick = now;
        }

         
        private void Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _displayCanvas?.CaptureMouse();
            // Marking the press handled stops it from reaching handlers higher in the element tree
            // that do not listen for handled events.
            e.Handled = true;

            _isDragging = true;
            var mousePosition = GetMousePosition();
            KnotMouseDownCommand?.Execute(mousePosition);
        }        
    }
}
