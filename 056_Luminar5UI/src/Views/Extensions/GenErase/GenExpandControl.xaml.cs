/*
 * Draws a resizable frame around an image that can be grown outward on each side. The four Expand
 * values are fractions of the image's width or height, clamped to 0..ExpandLimit in their change
 * callbacks. Thumb drags adjust them, and each change, like changes to image size, image offset or
 * render size, calls RecalculateFrameBounds. That method positions and sizes ResizeGrid on its
 * Canvas and publishes the result as ExpandControlRect. Drag start and end run the optional
 * commands and toggle the read-only IsDragging flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Luminar5.UI.Views.Extensions.GenErase
{
    public partial class GenExpandControl : UserControl
    {
        public GenExpandControl()
        : base()
        {
            InitializeComponent();
        }

        #region · Dependency Properties ·

        /// <summary>
        /// Fraction of ImageSize.Width added to the left of the image; 0 means no expansion on that
        /// side.
        /// </summary>
        public static readonly DependencyProperty ExpandLeftProperty
            = DependencyProperty.Register
              (
               nameof(ExpandLeft), typeof(double), typeof(GenExpandControl),
               new PropertyMetadata(0.0, OnExpandLeftChanged)
              );

        public double ExpandLeft
        {
            get => (double)GetValue(ExpandLeftProperty);
            set => SetValue(ExpandLeftProperty, value);
        }

        private static void OnExpandLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GenExpandControl control)
            {
                // Clamps by setting the property again; if the value changed, this re-enters the
                // callback with an in-range value, which clamps to itself and stops. Math.Clamp
                // throws if ExpandLimit is negative. Example: with the default limit 0.25, a value
                // of 0.4 becomes 0.25.
                control.ExpandLeft = Math.Clamp((double)e.NewValue, 0, control.ExpandLimit);
                control.RecalculateFrameBounds();
            }
        }

        public static readonly DependencyProperty ExpandTopProperty
            = DependencyProperty.Register
              (
               nameof(ExpandTop), typeof(double), typeof(GenExpandControl),
               new PropertyMetadata(0.0, OnExpandTopChanged)
              );

        public double ExpandTop
        {
            get => (double)GetValue(ExpandTopProperty);
            set => SetValue(ExpandTopProperty, value);
        }

        private static void OnExpandTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GenExpandControl control)
            {
                control.ExpandTop = Math.Clamp((double)e.NewValue, 0, control.ExpandLimit);
                control.RecalculateFrameBounds();
            }
        }

        public static readonly DependencyProperty ExpandRightProperty
            = DependencyProperty.Register
              (
               nameof(ExpandRight), typeof(double), typeof(GenExpandControl),
               new PropertyMetadata(0.0, OnExpandRightChanged)
              );

        public double ExpandRight
        {
            get => (double)GetValue(ExpandRightProperty);
            set => SetValue(ExpandRightProperty, value);
        }

        private static void OnExpandRightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GenExpandControl control)
            {
                control.ExpandRight = Math.Clamp((double)e.NewValue, 0, control.ExpandLimit);
                control.RecalculateFrameBounds();
            }
        }

        public static readonly DependencyProperty ExpandBottomProperty
            = DependencyProperty.Register
              (
               nameof(ExpandBottom), typeof(double), typeof(GenExpandControl),
               new PropertyMetadata(0.0, OnExpandBottomChanged)
              );

        public double ExpandBottom
        {
            get => (double)GetValue(ExpandBottomProperty);
            set => SetValue(ExpandBottomProperty, value);
        }

        private static void OnExpandBottomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GenExpandControl control)
            {
                control.ExpandBottom = Math.Clamp((double)e.NewValue, 0, control.ExpandLimit);
                control.RecalculateFrameBounds();
            }
        }

        public static readonly DependencyProperty ImageSizeProperty
            = DependencyProperty.Register
              (
               nameof(ImageSize), typeof(Size), typeof(GenExpandControl),
               new PropertyMetadata(new Size(), OnImageSizeChanged)
              );

        public Size ImageSize
        {
            get => (Size)GetValue(ImageSizeProperty);
            set => SetValue(ImageSizeProperty, value);
        }

        private static void OnImageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GenExpandControl control)
            {
                // The frame is sized from the image, so a new image size needs new bounds even
                // though no Expand value changed.
                control.RecalculateFrameBounds();
            }
        }

        public static readonly DependencyProperty ImageOffsetProperty
            = DependencyProperty.Register
              (
               nameof(ImageOffset), typeof(Point), typeof(GenExpandControl),
               new PropertyMetadata(new Point(), OnImageOffsetChanged)
              );

        public Point ImageOffset
        {
            get => (Point)GetValue(ImageOffsetProperty);
            set => SetValue(ImageOffsetProperty, value);
        }

        private static void OnImageOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GenExpandControl control)
            {
                // The offset shifts the frame away from its centered position; see
                // RecalculateFrameBounds.
                control.RecalculateFrameBounds();
            }
        }

        /// <summary>
        /// Upper bound for each Expand fraction, default 0.25; at that limit on both sides the
        /// frame spans 1.5 times the image in that dimension.
        /// </summary>
        public static readonly DependencyProperty ExpandLimitProperty
            = DependencyProperty.Register
              (
               nameof(ExpandLimit), typeof(double), typeof(GenExpandControl),
               new PropertyMetadata(0.25, OnExpandLimitChanged)
              );

        public double ExpandLimit
        {
            get => (double)GetValue(ExpandLimitProperty);
            set => SetValue(ExpandLimitProperty, value);
        }

        private static void OnExpandLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Executed with a null parameter when a thumb drag starts, and only if CanExecute(null)
        /// returns true; may be left unset.
        /// </summary>
        public static readonly DependencyProperty ResizeStartedCommandProperty
            = DependencyProperty.Register
              (
               nameof(ResizeStartedCommand), typeof(ICommand), typeof(GenExpandControl)
              );

        public ICommand ResizeStartedCommand
        {
            get => (ICommand)GetValue(ResizeStartedCommandProperty);
            set => SetValue(ResizeStartedCommandProperty, value);
        }

        public static readonly DependencyProperty ResizeCompletedCommandProperty
            = DependencyProperty.Register
              (
               nameof(ResizeCompletedCommand), typeof(ICommand), typeof(GenExpandControl)
              );

        public ICommand ResizeCompletedCommand
        {
            get => (ICommand)GetValue(ResizeCompletedCommandProperty);
            set => SetValue(ResizeCompletedCommandProperty, value);
        }

        /// <summary>
        /// Read-only to callers: only the drag start and completion handlers change it, through the
        /// private key.
        /// </summary>
        private static readonly DependencyPropertyKey IsDraggingPropertyKey
            = DependencyProperty.RegisterReadOnly
              (
               nameof(IsDragging), typeof(bool), typeof(GenExpandControl),
               new PropertyMetadata(false)
              );

        public static readonly DependencyProperty IsDraggingProperty = IsDraggingPropertyKey.DependencyProperty;

        public bool IsDragging
        {
            get => (bool)GetValue(IsDraggingProperty);
            private set => SetValue(IsDraggingPropertyKey, value);
        }

        /// <summary>
        /// Overwritten by every RecalculateFrameBounds call, so a value set from outside lasts only
        /// until the next recalculation; holds the frame in this control's coordinates.
        /// </summary>
        public static readonly DependencyProperty ExpandControlRectProperty
            = DependencyProperty.Register
              (
               nameof(ExpandControlRect), typeof(Rect), typeof(GenExpandControl)
              );

        public Rect ExpandControlRect
        {
            get => (Rect)GetValue(ExpandControlRectProperty);
            set => SetValue(ExpandControlRectProperty, value);
        }
        #endregion

        #region  Private Method -----------
        private void ResizeThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // The command runs before IsDragging turns true, so it sees the state from before the
            // drag.
            if (ResizeStartedCommand?.CanExecute(null) == true)
            {
                ResizeStartedCommand.Execute(null);
            }

            IsDragging = true;
        }

        private void ResizeThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (ResizeCompletedCommand?.CanExecute(null) == true)
            {
                ResizeCompletedCommand.Execute(null);
            }

            IsDragging = false;
        }

        private void ResizeThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Several thumbs share this handler; each thumb's alignment tells which edges it
            // moves, so a Left and Top corner thumb updates two values, and a thumb centered or
            // stretched on an axis changes nothing on that axis.
            FrameworkElement handle = (FrameworkElement)sender;

            switch ( handle.HorizontalAlignment )
            {
                case HorizontalAlignment.Left:
                    // Converts the pixel change into a fraction of the image width. Dragging the
                    // left handle leftward gives a negative change, which grows ExpandLeft: -30 px
                    // on a 600 px wide image adds 0.05.
                    ExpandLeft   = ExpandLeft - e.HorizontalChange / ImageSize.Width;
                    break;

                case HorizontalAlignment.Right:
                    ExpandRight  = ExpandRight + e.HorizontalChange / ImageSize.Width;
                    break;
            }

            switch ( handle.VerticalAlignment )
            {
                case VerticalAlignment.Top:
                    // Same sign rule vertically: moving the top handle up grows ExpandTop, while
                    // right and bottom grow with positive changes.
                    ExpandTop    = ExpandTop - e.VerticalChange / ImageSize.Height;
                    break;

                case VerticalAlignment.Bottom:
                    ExpandBottom = ExpandBottom + e.VerticalChange / ImageSize.Height;
                    break;
            }

            // Marks the delta as consumed so parent elements do not also react to it.
            e.Handled = true;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The frame is centered in the control, so its position depends on RenderSize and has
            // to follow size changes.
            RecalculateFrameBounds();
        }

        private void RecalculateFrameBounds()
        {
            // Centers the image in the control, moves outward by the expanded part, then applies
            // the offset. Example: RenderSize 1000x800, ImageSize 600x400, ExpandLeft 0.1,
            // ExpandTop 0 and offset (0,0) give left = 200 - 60 = 140 and top = 200.
            double left = ( RenderSize.Width - ImageSize.Width ) / 2 - ImageSize.Width * ExpandLeft + ImageOffset.X;
            double top  = ( RenderSize.Height - ImageSize.Height ) / 2 - ImageSize.Height * ExpandTop + ImageOffset.Y;

            Canvas.SetLeft(ResizeGrid, left);
            Canvas.SetTop(ResizeGrid, top);
            // Width covers the image plus both side expansions: with ExpandLeft 0.1 and
            // ExpandRight 0.2 on a 600 px image, 600 * 1.3 = 780.
            ResizeGrid.Width = ImageSize.Width * ( 1.0 + ExpandLeft + ExpandRight );
            ResizeGrid.Height = ImageSize.Height * ( 1.0 + ExpandTop + ExpandBottom );

            // Reads back the Width and Height just assigned, so the published rectangle matches
            // the grid exactly.
            ExpandControlRect = new(left, top, ResizeGrid.Width, ResizeGrid.Height);
        }
        #endregion
    }
}
