using System.Windows;
using System.Windows.Controls;
using Common.Core.Commands;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.ViewModels;
using Common.Infrastructure.Enums;
using Luminar.PreviewImage.ViewModels;
using SharpGL.WPF;
using System.Windows.Controls.Primitives;
using Common.Core.Events;
using Core = Common.Core;

namespace Common.GLImageView.Views
{
    public partial class GLImageView : UserControl, IImageView
    {
        public GLImageView(IRenderManager renderManager)
            : base()
        {
            InitializeComponent();
            // The render manager must reach the image control before it draws, so this runs right
            // after InitializeComponent has created the named children.
            GlImageControl.SetRenderManager(renderManager);
            ViewGrid.SizeChanged += OnViewSizeChanged;
            ViewGrid.MouseWheel += (sender, e) => Zoom?.MouseWheelCommand.Execute(e);
            // While the tool's settings draw (the mask brush, erase, clone and stamp), the left
            // button's drags are its strokes (none begins on a double click); else they move the
            // zoomed image.
            ViewGrid.MouseLeftButtonDown += (sender, e) =>
            {
                if (Brush is { } brush) brush.StartBrush(Zoom.ZoomMode, e, NavigationToViewEnum.None);
                else Zoom?.MouseLeftButtonDownCommand.Execute(e);
            };
            ViewGrid.MouseLeftButtonUp += (sender, e) =>
            {
                if (Brush is { } brush) brush.StopBrush(Zoom.ZoomMode, e);
                else Zoom?.MouseLeftButtonUpCommand.Execute(e);
            };
            ViewGrid.MouseMove += (sender, e) =>
            {
                if (Brush is { } brush) brush.MoveMouse(Zoom.ZoomPosition, e);
                else Zoom?.MouseMoveCommand.Execute(e);
            };
            renderManager.ImagesGridSizeChanged += size => Dispatcher.BeginInvoke(new System.Action(() => OnPartImageSizeChanged(size)));
        }

        private GLImageViewModel Model => DataContext as GLImageViewModel;

        private ZoomImageViewModel Zoom => Model?.ZoomImageViewModel as ZoomImageViewModel;

        private BrushViewModel Brush => Model?.ControlSettings?.StartDraw != null ? Model.BrushViewModel : null;

        /// <summary>
        /// The zoom view model fits the image into the size the view has.
        /// </summary>
        private void OnViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Zoom is { } zoom)
            {
                zoom.AvailableWidth = e.NewSize.Width;
                zoom.AvailableHeight = e.NewSize.Height;
                zoom.SizeChangedCommand.Execute();
            }
        }

        public GLImageView(IRenderManager renderManager, GLImageViewModel viewModel) : this(renderManager)
        {
            DataContext = viewModel;
        }

        public IImageViewModel ViewModel => DataContext as IImageViewModel;

        /// <summary>
        /// Width of the image viewbox, written from the size of the images grid (the shown image)
        /// so bindings can size overlays to the drawn image.
        /// </summary>
        public static readonly DependencyProperty ImageViewboxWidthProperty =
            DependencyProperty.Register("ImageViewboxWidth", typeof(double), typeof(GLImageView), new PropertyMetadata(default(double)));
        public double ImageViewboxWidth
        {
            get { return (double)GetValue(ImageViewboxWidthProperty); }
            set { SetValue(ImageViewboxWidthProperty, value); }
        }

        public static readonly DependencyProperty ImageViewboxHeightProperty =
            DependencyProperty.Register("ImageViewboxHeight", typeof(double), typeof(GLImageView), new PropertyMetadata(default(double)));
        public double ImageViewboxHeight
        {
            get { return (double)GetValue(ImageViewboxHeightProperty); }
            set { SetValue(ImageViewboxHeightProperty, value); }
        }

        public static readonly DependencyProperty IsMaskVisibleProperty =
            DependencyProperty.Register("IsMaskVisible", typeof(bool), typeof(GLImageView), new PropertyMetadata(default(bool)));

        /// <summary>
        /// Copies the shown image's size into both viewbox properties; width and height are set one
        /// after the other, so a listener may briefly see the new width with the old height.
        /// </summary>
        private void OnPartImageSizeChanged(Size size)
        {
            SetValue(ImageViewboxWidthProperty, size.Width);
            SetValue(ImageViewboxHeightProperty, size.Height);
        }
    }
}
