/*
 * Marks an overlay as usable only while the license reports a membership. When the overlay model
 * signals that overlay locks changed, it re-announces IsEnable so bound views read the license
 * state again.
 */
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays
{
    /// <summary>
    /// Overlay layer for membership layer.
    /// </summary>
    public class MembershipOverlayViewModel : BaseOverlayViewModel
    {
        /// <inheritdoc />
        public MembershipOverlayViewModel(IOverlayModel overlayModel) : base(overlayModel)
        {
            overlayModel.UpdateOverlaysLocks += OverlayModelOnUpdateOverlaysLocks;
        }

        /// <inheritdoc />
        public override bool IsEnable => LicenseChecker.IsMembership;

        private void OverlayModelOnUpdateOverlaysLocks()
        {
            RaisePropertyChanged(nameof(IsEnable));
        }
    }
}
