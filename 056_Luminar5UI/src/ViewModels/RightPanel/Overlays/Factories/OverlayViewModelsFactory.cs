/*
 * Maps one overlay model to its item view model. Collection overlays become
 * MembershipOverlayViewModel, Pack and Generic share OverlayViewModel, and User overlays become
 * UserOverlayViewModel, the only one given the composer storage.
 */
using System;
using Common.Infrastructure.ImageProcessing;
using Luminar5.Core.Overlays.Loaders;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Factories
{
    public class OverlayViewModelsFactory
    {
        public BaseOverlayViewModel CreateOverlayViewModel(IOverlayModel overlayModel, IImageComposerStorage composerStorage)
        {
            // Switches on overlayModel.Type rather than on OverlayType as the category factories
            // do. Unlisted values throw ArgumentOutOfRangeException.
            BaseOverlayViewModel result = overlayModel.Type switch
            {
                OverlayType.Collection => new MembershipOverlayViewModel(overlayModel),
                OverlayType.Pack => new OverlayViewModel(overlayModel),
                OverlayType.Generic => new OverlayViewModel(overlayModel),
                OverlayType.User => new UserOverlayViewModel(overlayModel, composerStorage),
                _ => throw new ArgumentOutOfRangeException(),
            };

            return result;
        }
    }
}
