using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays
{
    /// <summary>
    /// Overlay view model. Used for all visible overlays view models.
    /// </summary>
    internal class OverlayViewModel : BaseOverlayViewModel
    {
        /// <inheritdoc />
        public OverlayViewModel(IOverlayModel overlayModel) : base(overlayModel)
        {
        }
    }
}
