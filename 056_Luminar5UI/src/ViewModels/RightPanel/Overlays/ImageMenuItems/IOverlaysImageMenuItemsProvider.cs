using System.Collections.Generic;
using Common.Core.Interfaces.Textures;
using Common.Infrastructure.MenuItems;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.ImageMenuItems
{
    /// <summary>
    /// The image's context menu while an overlay is moved: its layers and their order.
    /// </summary>
    public interface IOverlaysImageMenuItemsProvider
    {
        IReadOnlyCollection<ICommonMenuItem> GetOverlaysMenuItems(ITextureFrame movingFrameModel);
    }
}
