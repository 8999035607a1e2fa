using System;
using Common.Infrastructure.Events.EventArgs;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// The render manager of the generative tools' view: told when its image is set up, and busy
    /// while a render is on its way.
    /// </summary>
    public interface IGenerativeRenderManager : IRenderManager
    {
        event Action RenderInitialized;

        /// <summary>
        /// Raised before the image state of a new image is set up.
        /// </summary>
        event Action ImageStateInfoChanging;

        event Action NavigatedToGallery;

        event Action NavigatedFromGallery;

        /// <summary>
        /// Busy while a render is on its way or a generative tool is working.
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// The share of the view that the image fills when fitted to the screen (1: all of it).
        /// </summary>
        double FitToScreenScaleCoefficient { get; set; }

        void RaiseNavigatedToGallery();

        void OnNavigatedFromGallery();

        /// <summary>
        /// The image's preview, shown until its render is ready (args without an image: none).
        /// </summary>
        void SetPreview(RenderImageArgs renderArgs);
    }
}
