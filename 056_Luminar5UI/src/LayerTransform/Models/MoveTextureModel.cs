/*
 * Adapts render manager and image composer state for the layer transform canvas. It reports
 * control settings, image and layer sizes, zoom scale and position, and the current layer's
 * transforms, and it can restore the layer's original auto-scale mode. Image state changes from
 * the render manager are forwarded as ImageStateInfoChanged through the dispatcher, so subscribers
 * run on that dispatcher. Getters written with null-conditional paths return defaults when there
 * is no composer or layer, while the transform getters expect a current layer to exist.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Interfaces.Texture;
using Common.Core.Models.Image;
using Common.ImageProcessing.Primitives;
using Common.ImageView.Models;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.UI.Extensions;
using System;
using System.Windows;
using System.Windows.Media;

namespace Luminar5.UI.LayerTransform.Models
{
    public class MoveTextureModel : IMoveTextureModel
    {
        private readonly IRenderManager _renderManager;
        private readonly IDispatcher _dispatcher;
        private readonly IImageComposerStorage _imageComposerStorage;
        public event Action ImageStateInfoChanged;
        public MoveTextureModel(IRenderManager renderManager, IDispatcher dispatcher, IImageComposerStorage imageComposerStorage)
        {
            _renderManager = renderManager;
            _dispatcher = dispatcher;
            _imageComposerStorage = imageComposerStorage;
            // Subscribed for the model's lifetime; the state payload is not passed on to
            // listeners.
            _renderManager.ImageStateInfoChanged += RaiseImageChanged;
        }
        #region Canvas
        public IControlSettings GetControlSettings()
        {
            var settings = new ControlSettings
            {
                ControlType = NavigationToViewEnum.ImageTransformation,
                IsCanQuickCompare = true,
                IsCanSplitCompare = true
            };
            return settings;
        }
        public IntSize GetFullImageSize()
        {
            return _imageComposerStorage.CurrentImageComposer?.CurrentLayer?.GetSize() ?? default;
        }
        public double GetScale()
        {
            ImageStateInfo imageState = _renderManager.ImageState.ImageStateInfo;
            // Removes the DPI factor from the view scale, e.g. a scale of 1.5 at DPI scale 1.25
            // gives 1.2.
            return imageState.Scale / imageState.DpiScale;
        }
        public IntSize GetImageSize()
        {
            return _renderManager.ImageStorage?.ImageInfo?.CurrentImageSize ?? default;
        }
        public Point GetImagePosition()
        {
            return _renderManager.ImageStorage.ImageState?.ImageStateInfo?.Position ?? default;
        }
        private void RaiseImageChanged(ImageStateInfo stateInfo = null)
        {
            // BeginInvoke queues the notification asynchronously; listeners read fresh values
            // through the getters.
            _dispatcher.BeginInvoke(() => ImageStateInfoChanged?.Invoke());
        }
        public Point GetZoomPosition()
        {
            ILayerModel layer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            var position = _renderManager.ImageStorage.ImageState.ImageStateInfo.Position;
            if (layer is not null)
            {
                var width = _renderManager.ImageStorage.ImageInfo.CurrentImageSize.Width;
                var height = _renderManager.ImageStorage.ImageInfo.CurrentImageSize.Height;

                var xDelta = layer.GetSize().Width - width;
                var yDelta = layer.GetSize().Height - height;
                // Shifts the position by half the size difference between the layer and the
                // current image, e.g. a 1200x800 layer over a 1000x800 image moves x by 100 and y
                // by 0; Math.Round rounds halves to even, so a delta of 5 gives 2.
                position.Offset(Math.Round(xDelta / 2D), Math.Round(yDelta / 2D));
            }
            return position;
        }
        #endregion Canvas
        #region Layers
        public Matrix GetCurrentTransform()
        {
            return _imageComposerStorage.CurrentImageComposer.CurrentLayer.GetTransform().ToMatrix();
        }
        public Matrix GetDefaultTransform()
        {
            return _imageComposerStorage.CurrentImageComposer.CurrentLayer.GetDefaultTransform().ToMatrix();
        }
        public void SetOriginalAutoScale()
        {
            ILayerModel layer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            if (layer is not null)
            {
                // Puts back the auto-scale mode the layer originally had; with no current layer
                // nothing changes.
                var originalAutoScale = layer.GetOriginalScaleMode();
                layer.SetAutoScale(originalAutoScale);
            }
        }
        #endregion Layers
    }
}
