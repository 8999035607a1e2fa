using System;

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
    }
}
