/*
 * Passes the render manager's image grid size changes on to the mask tool only while its view is
 * open: entering the view subscribes and leaving it unsubscribes. GetImageSize reads the current
 * size directly, giving an empty size when no image state or info is loaded.
 */
using System;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Infrastructure.Enums;

namespace Common.Core.Models.Brush
{
    /// <summary>
    /// Base of the mask tools' models: while the tool is open, changes of the image grid size are
    /// passed on.
    /// </summary>
    public abstract class BaseBrushModel : IBrushModel, INavigateAwareExtended
    {
        private readonly IRenderManager _renderManager;

        public event Action<Size> ImageSizeChanged;

        protected BaseBrushModel(IRenderManager renderManager)
        {
            _renderManager = renderManager;
        }

        public Size GetImageSize()
        {
            return _renderManager.ImageState?.ImageStateInfo?.ImagesGridSize ?? Size.Empty;
        }

        public virtual void OnNavigateTo()
        {
            // Each call adds another handler, so two calls without leaving the view raise
            // ImageSizeChanged twice per change.
            _renderManager.ImagesGridSizeChanged += OnImagesGridSizeChanged;
        }

        public virtual void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            _renderManager.ImagesGridSizeChanged -= OnImagesGridSizeChanged;
        }

        private void OnImagesGridSizeChanged(Size size)
        {
            ImageSizeChanged?.Invoke(size);
        }
    }
}
