using System;
using Common.Core.Models.Image;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// What every render manager (the editor's, the panorama's, the generative tools') has: the
    /// shown image's zoom and position.
    /// </summary>
    public interface ICommonRenderManager
    {
        event Action<ImageStateInfo> ImageStateInfoChanged;

        IImageState ImageState { get; }
    }
}
