/*
 * Lets the user pick a texture position by dragging a thumb or typing coordinates, with both axes
 * running from -180 to 180 and Y growing upward. Dragging moves SelectionGrid inside Container,
 * clamps it to the bounds and converts its pixel offset to that range with Rescale; typed values
 * are clamped and turned back into pixels with RescaleBack. User changes go out through
 * PositionChangedCommand as a Point. Positions pushed by the view model's SetTexturePosition
 * event, and CurrentPointX/Y at load, only update the display. Sizes come from
 * ActualWidth/ActualHeight, so drawing and positioning start at Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Luminar.Filters.ViewModels;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for TexturePositionControl.xaml
    /// </summary>
    public partial class TexturePositionControl : UserControl
    {
        #region Dependency 

        /// <summary>
        /// Starting X coordinate in the -180..180 range, applied to the thumb in OnLoaded; the
        /// default 0 places the thumb at the horizontal centre.
        /// </summary>
        public static readonly DependencyProperty CurrentPointXProperty =
            DependencyProperty.Register("CurrentPointX", typeof(double), typeof(TexturePositionControl),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Starting Y coordinate, used with CurrentPointX in the same way; positive values sit
        /// above the horizontal axis.
        /// </summary>
        public static readonly DependencyProperty CurrentPointYProperty =
            DependencyProperty.Register("CurrentPointY", typeof(double), typeof(TexturePositionControl),
                new PropertyMetadata(0.0));

        public double CurrentPointX
        {
            get => (double)GetValue(CurrentPointXProperty);
            set => SetValue(CurrentPointXProperty, value);
        }

        public double CurrentPointY
        {
            get => (double)GetValue(CurrentPointYProperty);
            set => SetValue(CurrentPointYProperty, value);
        }

        /// <summary>
        /// Current position in the -180..180 scale. Dragging stores whole numbers, while typed
        /// input keeps fractions.
        /// </summary>
        public static readonly DependencyProperty SelectedPointXProperty =
            DependencyProperty.Register("SelectedPointX", typeof(double), typeof(TexturePositionControl),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty SelectedPointYProperty =
            DependencyProperty.Register("SelectedPointY", typeof(double), typeof(TexturePositionControl),
                new PropertyMetadata(0.0));

        public double SelectedPointX
        {
            get => (double)GetValue(SelectedPointXProperty);
            set => SetValue(SelectedPointXProperty, value);
        }

        public double SelectedPointY
        {
            get => (double)GetValue(SelectedPointYProperty);
            set => SetValue(SelectedPointYProperty, value);
        }

        /// <summary>
        /// Copies of the selected coordinates; every place in this class that sets a selected value
        /// also sets its text value.
        /// </summary>
        public static readonly DependencyProperty SelectedPointTextXProperty =
            DependencyProperty.Register("SelectedPointTextX", typeof(double), typeof(TexturePositionControl),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty SelectedPointTextYProperty =
            DependencyProperty.Register("SelectedPointTextY", typeof(double), typeof(TexturePositionControl),
                new PropertyMetadata(0.0));

        public double SelectedPointTextX
        {
            get => (double)GetValue(SelectedPointTextXProperty);
            set => SetValue(SelectedPointTextXProperty, value);
        }

        public double SelectedPointTextY
        {
            get => (double)GetValue(SelectedPointTextYProperty);
            set => SetValue(SelectedPointTextYProperty, value);
        }

        /// <summary>
        /// Receives a Point of the selected coordinates after a drag or a typed edit; it may be
        /// left unset.
        /// </summary>
        public static readonly DependencyProperty PositionChangedCommandProperty =
            DependencyProperty.Register("PositionChangedCommand", typeof(ICommand), typeof(TexturePositionControl));

        public ICommand PositionChangedCommand
        {
            get => (ICommand)GetValue(PositionChangedCommandProperty);
            set => SetValue(PositionChangedCommandProperty, value);
        }

        #endregion

        /// <summary>
        /// Bounds of both axes. X maps left to right from MinScale to MaxScale, and Y maps top to
        /// bottom from MaxScale to MinScale.
        /// </summary>
        private const int MinScale = -180;
        private const int MaxScale = 180;

        public TexturePositionControl()
        {
            InitializeComponent();

            // Drawing waits for Loaded because the canvas has no ActualWidth/ActualHeight before
            // layout.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DrawCoordinateSystem();

            // Only a TexturePositionViewModel data context can push positions in; any other data
            // context gets no subscription.
            if (DataContext is TexturePositionViewModel model)
                model.SetTexturePosition += OnPositionSetted;

            // Places the thumb at the start coordinates without executing PositionChangedCommand.
            OnPositionSetted(new Point(CurrentPointX, CurrentPointY));
        }

        /// <summary>
        /// Draws the two axes through the canvas centre as 2-pixel round-capped lines in a fixed
        /// colour; for example, a 200x200 canvas gets lines at x=100 and y=100.
        /// </summary>
        private void DrawCoordinateSystem()
        {
            double width = PositionCanvas.ActualWidth;
            double height = PositionCanvas.ActualHeight;

            double halfWidth = width / 2;
            double halfHeight = height / 2;

            var brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#53484F");

            PositionCanvas.Children.Add(new Line
            {
                X1 = halfWidth,
                Y1 = 0,
                X2 = halfWidth,
                Y2 = height,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeThickness = 2,
                Stroke = brush
            });

            PositionCanvas.Children.Add(new Line
            {
                X1 = 0,
                Y1 = halfHeight,
                X2 = width,
                Y2 = halfHeight,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeThickness = 2,
                Stroke = brush
            });
        }

        private void MoveThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // TranslatePoint gives the thumb's actual rendered offset, which is defined even while
            // Canvas.Left/Top are still unset (NaN).
            Point point = SelectionGrid.TranslatePoint(new(), PositionCanvas);
            double left = point.X;
            double top = point.Y;

            double desiredLeft = left + e.HorizontalChange;
            double desiredTop = top + e.VerticalChange;

            // Clamps the position so the whole thumb stays inside Container: for example, a width
            // of 200 with a 20-wide thumb allows left values from 0 to 180.
            if (desiredLeft < 0)
            {
                desiredLeft = 0;
            }
            else if (desiredLeft + SelectionGrid.Width > Container.ActualWidth)
            {
                desiredLeft = Container.ActualWidth - SelectionGrid.Width;
            }

            if (desiredTop < 0)
            {
                desiredTop = 0;
            }
            else if (desiredTop + SelectionGrid.Height > Container.ActualHeight)
            {
                desiredTop = Container.ActualHeight - SelectionGrid.Height;
            }

            Canvas.SetLeft(SelectionGrid, desiredLeft);
            Canvas.SetTop(SelectionGrid, desiredTop);

            // Converts the pixel offset to -180..180 and truncates toward zero. With that 0..180
            // range the factor is 2, so left 45 gives -90, and left 44.7 gives -90.6, which is
            // stored as -90.
            SelectedPointX = (int)Rescale(0,
                                          Container.ActualWidth - SelectionGrid.Width,
                                          MinScale,
                                          MaxScale,
                                          desiredLeft);
            // Y uses reversed bounds so the top edge maps to 180: a 0..180 range gives a factor of
            // -2, so top 45 gives -90+180 = 90.
            SelectedPointY = (int)Rescale(0,
                                          Container.ActualHeight - SelectionGrid.Height,
                                          MaxScale,
                                          MinScale,
                                          desiredTop);

            SelectedPointTextX = SelectedPointX;
            SelectedPointTextY = SelectedPointY;

            RaisePositionChanged();
        }

        /// <summary>
        /// Handles positions set from outside: it updates the values and the thumb but does not
        /// execute PositionChangedCommand, so the change is not sent back.
        /// </summary>
        private void OnPositionSetted(Point point)
        {
            SelectedPointX = point.X;
            SelectedPointY = point.Y;

            SelectedPointTextX = SelectedPointX;
            SelectedPointTextY = SelectedPointY;

            RedrawSelection();
        }

        /// <summary>
        /// Linear map from an offset in the original range to the new range: value times
        /// (newEnd-newStart)/(originalEnd-originalStart), plus newStart. Callers pass 0 as
        /// originalScaleStart.
        /// </summary>
        public double Rescale(double originalScaleStart, double originalScaleEnd,
                              double newScaleStart, double newScaleEnd, double value)
        {
            double resized = (newScaleEnd - newScaleStart) / (originalScaleEnd - originalScaleStart);
            return value * resized + newScaleStart;
        }

        /// <summary>
        /// Inverse of Rescale for the same arguments, returning the original-range offset: with the
        /// X ranges 0..180 and -180..180, an input of -90 gives (-90+180)/2 = 45.
        /// </summary>
        public double RescaleBack(double originalScaleStart, double originalScaleEnd,
                                  double newScaleStart, double newScaleEnd, double rescaledValue)
        {
            double resized = (newScaleEnd - newScaleStart) / (originalScaleEnd - originalScaleStart);
            return (rescaledValue - newScaleStart) / resized;
        }

        /// <summary>
        /// Non-numeric text, or a source that is not a TextBox, leaves the position unchanged;
        /// parsing uses the current culture. Unlike dragging, typed values are not truncated, so
        /// 12.5 stays 12.5.
        /// </summary>
        private void OnLostFocusX(object sender, RoutedEventArgs e)
        {
            if (!double.TryParse((e.OriginalSource as TextBox)?.Text, out double value))
                return;

            SelectedPointTextX = GetNewValue(value);
            SelectedPointX = SelectedPointTextX;

            RedrawSelection();
            RaisePositionChanged();
        }

        /// <summary>
        /// Same handling as OnLostFocusX, applied to the Y coordinate.
        /// </summary>
        private void OnLostFocusY(object sender, RoutedEventArgs e)
        {
            if (!double.TryParse((e.OriginalSource as TextBox)?.Text, out double value))
                return;

            SelectedPointTextY = GetNewValue(value);
            SelectedPointY = SelectedPointTextY;

            RedrawSelection();
            RaisePositionChanged();
        }

        /// <summary>
        /// Moves the thumb to match SelectedPointX/Y by mapping them back to pixel offsets with the
        /// same ranges that dragging uses.
        /// </summary>
        private void RedrawSelection()
        {
            double desiredLeft = RescaleBack(0,
                                             Container.ActualWidth - SelectionGrid.Width,
                                             MinScale,
                                             MaxScale,
                                             SelectedPointX);

            double desiredTop = RescaleBack(0,
                                            Container.ActualHeight - SelectionGrid.Height,
                                            MaxScale,
                                            MinScale,
                                            SelectedPointY);

            Canvas.SetLeft(SelectionGrid, desiredLeft);
            Canvas.SetTop(SelectionGrid, desiredTop);
        }

        private void RaisePositionChanged()
        {
            PositionChangedCommand?.Execute(new Point(SelectedPointX, SelectedPointY));
        }

        /// <summary>
        /// Clamps to MinScale..MaxScale: 250 becomes 180, -200 becomes -180, and in-range values
        /// pass through unchanged.
        /// </summary>
        private static double GetNewValue(double newValue)
        {
            double value = newValue;

            if (newValue > MaxScale)
            {
                value = MaxScale;
            }
            else if (newValue < MinScale)
            {
                value = MinScale;
            }

            return value;
        }
    }
}
