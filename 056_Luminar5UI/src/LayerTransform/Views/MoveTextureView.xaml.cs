/*
 * Builds the move-texture view model from services taken from the container and makes it the
 * DataContext. It also turns a short click into layer selection. The press position and time are
 * stored on the first click. If the mouse is released at the same point within the system
 * double-click time, the layers are hit-tested against that point, and the first one that contains
 * it becomes the current layer.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.UI.Extensions;
using Luminar5.UI.LayerTransform.Models;
using Luminar5.UI.LayerTransform.ViewModels;
using Unity;


namespace Luminar5.UI.LayerTransform.Views
{
    public partial class MoveTextureView : UserControl
    {
        private readonly IImageView _imageView;
        private MoveTextureViewModel _moveTextureViewModel;

        public MoveTextureView(IImageView imageView)
        {
            _imageView = imageView;
            InitializeComponent();
            LoadDataContext();
        }

        /// <summary>
        /// Every dependency is resolved from the global container, and the view model is created
        /// here, not injected.
        /// </summary>
        private void LoadDataContext()
        {
            var model = IOContainer.Instance.Resolve<MoveTextureModel>();
            var imageComposerStorage = IOContainer.Instance.Resolve<IImageComposerStorage>();
            var eventAggregator = IOContainer.Instance.Resolve<Prism.Events.IEventAggregator>();
            var historyService = IOContainer.Instance.Resolve<Common.Core.Models.History.IImageOperationManager>();
            var historyNavigator = IOContainer.Instance.Resolve<Common.Core.Interfaces.History.IHistoryNavigator>();
            
            _moveTextureViewModel
                = new MoveTextureViewModel(
                    model, 
                    _imageView, 
                    imageComposerStorage, 
                    eventAggregator,
                    historyService,
                    historyNavigator);

            DataContext = _moveTextureViewModel;
        }

        /// <summary>
        /// Holding default(Point) means no press is pending, so a press exactly at (0,0) counts as
        /// none.
        /// </summary>
        private System.Windows.Point _mouseDownPosition;
        private int _mouseDownTimeStamp;

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a first click stores a press, so the second click of a double click does not
            // start a selection.
            if (e.ClickCount == 1)
            {
                _mouseDownPosition = e.GetPosition(this);
                _mouseDownTimeStamp = e.Timestamp;
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The stored press is cleared after every single-click release, whether or not a layer
            // was hit.
            if (_mouseDownPosition != default(System.Windows.Point) && e.ClickCount == 1)
            {
                // Both timestamps are in milliseconds, which is also the unit of DoubleClickTime.
                if (e.GetPosition(this) == _mouseDownPosition
                    && e.Timestamp - _mouseDownTimeStamp < System.Windows.Forms.SystemInformation.DoubleClickTime)
                {
                    SelectLayer(_mouseDownPosition);
                }
                _mouseDownPosition = default(System.Windows.Point);
            }
        }

        /// <summary>
        /// Walks the layers in the reverse of GetLayers order and selects the first one whose
        /// transformed rectangle contains the point.
        /// </summary>
        private void SelectLayer(System.Windows.Point point)
        {
            var scale = _moveTextureViewModel.GetScale();
            var layers = _moveTextureViewModel.GetLayers()?.Reverse();
            if (layers?.Any() == true)
            {
                var layerPosition = _moveTextureViewModel.GetImagePosition();
                var imageSize = _moveTextureViewModel.GetImageSize();
                foreach (var layer in layers)
                {
                    var layerSize = layer.GetSize();
                    // The size difference is halved to center the layer on the image: a 1200-pixel
                    // layer on a 1000-pixel image gives 200, so the offset moves 100 pixels.
                    var sizeDif = layerSize.Width - imageSize.Width;
                    var verticalSizeDif = layerSize.Height - imageSize.Height;
                    var offset = new System.Windows.Point(layerPosition.X, layerPosition.Y);
                    offset.Offset(Math.Round(sizeDif / 2.0), Math.Round(verticalSizeDif / 2.0));
                    var matrix = System.Windows.Media.Matrix.Identity;
                    matrix.Translate(offset.X, offset.Y);
                    // Scales around the layer's center by the view scale.
                    matrix.ScaleAt(scale, scale, layerSize.Width / 2, layerSize.Height / 2);
                    // The layer's own transform is applied before the view offset and scale.
                    matrix = layer.GetTransform().ToMatrix() * matrix;
                    // Centers the layer's rectangle inside the control's rendered size.
                    matrix.Translate((RenderSize.Width - layerSize.Width) / 2.0, (RenderSize.Height - layerSize.Height) / 2.0);
                    var rectangle = new System.Windows.Media.RectangleGeometry(
                        new System.Windows.Rect(0,0, layerSize.Width, layerSize.Height), 0, 0,
                        new System.Windows.Media.MatrixTransform(matrix));
                    if (rectangle.FillContains(point))
                    {
                        _moveTextureViewModel.SetCurrentLayer(layer);
                        return;
                    }
                }
            }
        }
    }
}
