using Luminar.DAM.Gallery.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Luminar.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for GalleryView.xaml
    /// </summary>
    public partial class GalleryView : UserControl
    {
        #region Public Methods
        /// <summary>
        /// The view that the navigation factory makes; its view model is the one the view models'
        /// locator registers for it.
        /// </summary>
        public GalleryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is injected by the container and becomes the binding source for the whole
        /// view.
        /// </summary>
        public GalleryView(GalleryViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }
        #endregion

        #region Private Methods
        private GalleryViewModel _viewModel;
        private VirtualCanvas.VirtualCanvas _canvas;

        /// <summary>
        /// The gallery's width is the sizes view model's to lay out, and its height the page that
        /// Page Up and Page Down move by; a layout moves the images, so
        /// the canvas measures them again; the view model scrolls the selected image into view.
        /// </summary>
        private void OnGalleryDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.Sizes.SizesRecalculated -= OnSizesRecalculated;
                _viewModel.ScrollIntoViewSelectItem = null;
            }
            _viewModel = e.NewValue as GalleryViewModel;
            if (_viewModel != null)
            {
                _viewModel.Sizes.SizesRecalculated += OnSizesRecalculated;
                _viewModel.ScrollIntoViewSelectItem = ScrollIntoViewSelectedItem;
                if (_canvas != null)
                {
                    _viewModel.Sizes.GalleryWidth = _canvas.ActualWidth;
                    _viewModel.Sizes.GalleryHeight = _canvas.ActualHeight;
                }
            }
        }

        private void OnGalleryCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _canvas = (VirtualCanvas.VirtualCanvas)sender;
            if (_viewModel != null)
            {
                _viewModel.Sizes.GalleryWidth = e.NewSize.Width;
                _viewModel.Sizes.GalleryHeight = e.NewSize.Height;
            }
        }

        private void OnSizesRecalculated(SizesRecalculatedArgs args)
        {
            Dispatcher.BeginInvoke(new Action(() => _canvas?.InvalidateMeasure()));
        }

        private void ScrollIntoViewSelectedItem()
        {
            Dispatcher.BeginInvoke(new Action(() => _canvas?.ScrollIntoView(_viewModel?.Navigation.SelectedImage)));
        }

        /// <summary>
        /// The files and folders dropped from outside go to the view model's dragged images command.
        /// </summary>
        private void OnGalleryDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is string[] paths)
            {
                _viewModel?.OpenDraggedImagesCommand.Execute(paths.ToList());
            }
        }

        /// <summary>
        /// A click in the gallery gives it the keyboard, so that Enter opens the selected image.
        /// </summary>
        private void OnGalleryItemsMouseDown(object sender, MouseButtonEventArgs e)
        {
            GalleryItems.Focus();
        }
        #endregion
    }
}
