using System;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs;

namespace Common.Core.Managers
{
    /// <summary>
    /// Shows the generative tools' renders with its own image state, apart from the editor's.
    /// </summary>
    public class GenerativeRenderManager : RenderManager, IGenerativeRenderManager
    {
        public event Action RenderInitialized;

        public event Action ImageStateInfoChanging;

        public event Action NavigatedToGallery;

        public event Action NavigatedFromGallery;

        public bool IsBusy { get; set; }

        public double FitToScreenScaleCoefficient { get; set; } = 1;

        /// <summary>
        /// The preview shown now, kept for the view.
        /// </summary>
        public RenderImageArgs Preview { get; private set; }

        public GenerativeRenderManager(IUIController uiController) : base(uiController)
        {
            ImageUpdating += () => IsBusy = true;
            ImageUpdated += () => IsBusy = false;
        }

        public new void InitRender(IntSize fullImageSize)
        {
            ImageStateInfoChanging?.Invoke();
            base.InitRender(fullImageSize);
            RenderInitialized?.Invoke();
        }

        public void SetPreview(RenderImageArgs renderArgs) => Preview = renderArgs;

        public void RaiseNavigatedToGallery() => NavigatedToGallery?.Invoke();

        /// <summary>
        /// A generative tool opens from the gallery: the preview of the image shown before is dropped.
        /// </summary>
        public void OnNavigatedFromGallery()
        {
            Preview = null;
            NavigatedFromGallery?.Invoke();
        }
    }
}
