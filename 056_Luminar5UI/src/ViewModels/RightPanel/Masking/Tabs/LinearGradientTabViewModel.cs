/*
 * Tab for a linear gradient mask. It exposes the gradient settings to the view and, each time the
 * tab opens, requests the gradient mask module without awaiting it before the base class handles
 * navigation.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Managers;
using Common.LinearGradient.ViewModels;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public class LinearGradientTabViewModel : BaseMaskingTabContent
    {
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// The settings instance passed in by the caller is handed to the view unchanged.
        /// </summary>
        public LinearGradientSettingsViewModel LinearGradientSettingsViewModel { get; }

        public LinearGradientTabViewModel(LinearGradientSettingsViewModel linearGradientSettingsViewModel,
            INavigationManager navigationManager,
            IImageComposerStorage composerStorage,
            ICurrentInstrumentStorage instrumentStorage)
            : base(MaskingType.LinearGradient, navigationManager, composerStorage, instrumentStorage)
        {
            LinearGradientSettingsViewModel = linearGradientSettingsViewModel;
            _navigationManager = navigationManager;
        }

        public override void OnNavigateTo()
        {
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.GradientMask);
            base.OnNavigateTo();
        }
    }
}
