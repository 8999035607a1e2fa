/*
 * Lets the user drag a thumb on a canvas to place a center point, and reports each placement
 * through a command. CenterPoint holds the point as a fraction of ActualWidth and ActualHeight,
 * while _centerAbslouteLocation holds the same point in pixels. A change to either one is
 * converted into the other, and the thumb is re-centered on the result. While a drag is under way,
 * GradientChangedCommand receives true through a dispatcher timer; when the drag completes, it
 * receives false. The timer only exists after Loaded, so drag previews before that point are not
 * executed.
 */
using Common.UserControls.Consts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Common.SunRays.UserControls
{
    /// <summary>
    /// SunRaysCenter.xaml 的交互逻辑
    /// </summary>
    public partial class SunRaysCenter : UserControl
    {
        /// <summary>
        /// The change callback converts the new relative point to pixels and moves the thumb,
        /// whether the value came from outside or from a drag.
        /// </summary>
        public static readonly DependencyProperty CenterPointProperty =
            DependencyProperty.Register("CenterPoint", typeof(Point), typeof(SunRaysCenter),
                new PropertyMetadata(OnCenterPointPropertyChanged));

        /// <summary>
        /// Receives true for timer-driven previews during a drag and false once when the drag
        /// completes.
        /// </summary>
        public static DependencyProperty GradientChangedCommandProperty =
               DependencyProperty.Register("GradientChangedCommand", typeof(ICommand), typeof(SunRaysCenter), new PropertyMetadata());

        public static readonly DependencyProperty MoveThumbDiameterProperty =
            DependencyProperty.Register("MoveThumbDiameter", typeof(int), typeof(SunRaysCenter),
                new PropertyMetadata(20));

        public static readonly DependencyProperty MoveThumbStrokeThicknessProperty =
            DependencyProperty.Register("MoveThumbStrokeThickness", typeof(int), typeof(SunRaysCenter),
                new PropertyMetadata(3));
        /// <summary>
        /// Pixel position of the center, measured from the control's top-left corner; drag deltas
        /// are added to this value, not to CenterPoint.
        /// </summary>
        private Point _centerAbslouteLocation;
        /// <summary>
        /// Raised by each drag step and cleared when the drag ends, so a timer tick that fires
        /// after the drag executes nothing.
        /// </summary>
        private bool _isPreviewUpdateNeeded;
        private DispatcherTimer _previewUpdateTimer;
        private bool _isResized;
        public Point CenterPoint
        {
            get => (Point)GetValue(CenterPointProperty);
            set => SetValue(CenterPointProperty, value);
        }


        public ICommand GradientChangedCommand
        {
            get => (ICommand)GetValue(GradientChangedCommandProperty);
            set => SetValue(GradientChangedCommandProperty, value);
        }

        public int MoveThumbDiameter
        {
            get => (int)GetValue(MoveThumbDiameterProperty);
            set => SetValue(MoveThumbDiameterProperty, value);
        }

        public int MoveThumbStrokeThickness
        {
            get => (int)GetValue(MoveThumbStrokeThicknessProperty);
            set => SetValue(MoveThumbStrokeThicknessProperty, value);
        }

        public SunRaysCenter()
        {
            this.InitializeComponent();

            this.Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }



        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A previous size of 0 by 0 marks the first layout, which Loaded places. Later resizes
            // rescale the relative point to the new size, so a center at (0.5, 0.5) stays in the
            // middle.
            if (e.PreviousSize == default)
            {
                return;
            }
            InitCenterLocation();
        }

        private static void OnCenterPointPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = o as SunRaysCenter;
            if (control == null)
            {
                return;
            }
            // SetCenterLocationByRelative writes CenterPoint back with an equal value, and WPF
            // raises no callback for an unchanged value, so this does not recurse.
            control.InitCenterLocation();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var control = sender as SunRaysCenter;
            if (control == null)
            {
                return;
            }
            control._isResized = false;
            control.InitControl();
        }

        #region Move
        private void MoveThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            var dragDelta = new Point(e.HorizontalChange, e.VerticalChange);
            // Deltas are applied to the stored pixel position, so each step moves on from the
            // previous one.
            Move(dragDelta);
            ExecuteGradientChanged(isPreview: true);
        }

        private void ThumbOnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            ExecuteGradientChanged(isPreview: false);
        }

        private void Move(Point dragDelta)
        {
            // With the center at (50, 25) and a delta of (10, -5), the new pixel center is (60,
            // 20).
            var centerX = _centerAbslouteLocation.X + dragDelta.X;
            var centerY = _centerAbslouteLocation.Y + dragDelta.Y;
            SetCenterLocationByAbsolute(new Point(centerX, centerY));
        }
        #endregion

        private void InitControl()
        {
            InitTimer();
            InitCenterLocation();
        }


        private void InitTimer()
        {
            // Stops and drops any earlier timer, so a repeated Loaded does not leave two timers
            // ticking.
            if (_previewUpdateTimer != null)
            {
                _previewUpdateTimer.Stop();
                _previewUpdateTimer = null;
            }
            _previewUpdateTimer = new DispatcherTimer(UITimingConsts.GradientToolPreviewUpdate, DispatcherPriority.Normal, (s, e) =>
            {
                PreviewGradient();
            }, Dispatcher);
        }

        private void InitCenterLocation()
        {
            SetCenterLocationByRelative(CenterPoint);
        }

        private void SetCenterLocationByAbsolute(Point absoluteCenterLocation)
        {
            //绝对位置
            var x = absoluteCenterLocation.X;
            var y = absoluteCenterLocation.Y;
            // Pixels are divided by the current size: with ActualWidth 200 and ActualHeight 100,
            // (60, 20) becomes (0.3, 0.2). Nothing clamps the result to 0..1, and a zero size
            // gives infinite or NaN coordinates.
            SetCenterAbslouteLocation(x, y);
            //相对
            CenterPoint = new Point(_centerAbslouteLocation.X / ActualWidth, _centerAbslouteLocation.Y / ActualHeight);
        }

        private void SetCenterAbslouteLocation(double x, double y)
        {
            _centerAbslouteLocation = new Point(x, y);
            CenterElement(moveThumb, _centerAbslouteLocation);
        }

        private void SetCenterLocationByRelative(Point relativeCenterLocation)
        {
            //相对位置
            var x = relativeCenterLocation.X;
            var y = relativeCenterLocation.Y;
            // Pixels are the fraction times the current size, so (0.3, 0.2) on a 200 by 100
            // control is placed at (60, 20).
            CenterPoint = new Point(x, y);

            //绝对
            SetCenterAbslouteLocation(CenterPoint.X * ActualWidth, CenterPoint.Y * ActualHeight);
        }

        private void CenterElement(FrameworkElement element, Point center)
        {
            // This uses the element's set Width and Height, not its rendered size; with a 20 by 20
            // thumb and a center of (60, 20), Left is 50 and Top is 10.
            Canvas.SetTop(element, center.Y - element.Height / 2);
            Canvas.SetLeft(element, center.X - element.Width / 2);
        }

        private void ExecuteGradientChanged(bool isPreview)
        {
            if (isPreview)
            {
                _isPreviewUpdateNeeded = true;
                // Before Loaded the timer is null, and the preview request is silently dropped.
                _previewUpdateTimer?.Start();
            }
            else
            {
                _isPreviewUpdateNeeded = false;
                // Stopping first discards a pending preview, so no preview can arrive after the
                // final value.
                _previewUpdateTimer?.Stop();
                GradientChangedCommand?.Execute(isPreview);
            }
        }


        private void PreviewGradient()
        {
            if (_isPreviewUpdateNeeded)
            {
                GradientChangedCommand?.Execute(true);
            }
            // The timer stops after every tick, so each drag step that restarts it yields at most
            // one preview execution.
            _previewUpdateTimer.Stop();
        }
    }
}
