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

        bool IsBusy { get; }

        /// <summary>
        /// The image's preview, shown until its render is ready (args without an image: none).
        /// </summary>
        void SetPreview(RenderImageArgs renderArgs);
    }
}
