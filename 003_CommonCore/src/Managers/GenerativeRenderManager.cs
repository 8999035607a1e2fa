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

        public bool IsBusy { get; private set; }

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
            base.InitRender(fullImageSize);
            RenderInitialized?.Invoke();
        }

        public void SetPreview(RenderImageArgs renderArgs) => Preview = renderArgs;
    }
}
