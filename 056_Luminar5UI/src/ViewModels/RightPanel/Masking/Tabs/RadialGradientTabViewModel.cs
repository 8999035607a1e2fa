/*
 * Hosts radial-gradient masking: it exposes the injected RadialSettingsViewModel to the view and
 * opens the radial settings module on navigation.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Managers;
using Common.RadialGradient.ViewModels;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public class RadialGradientTabViewModel : BaseMaskingTabContent
    {
        private readonly INavigationManager _navigationManager;

        public RadialSettingsViewModel RadialSettingsViewModel { get; }

        public RadialGradientTabViewModel(RadialSettingsViewModel radialSettingsViewModel, INavigationManager navigationManager, IImageComposerStorage composerStorage, ICurrentInstrumentStorage instrumentStorage) 
            : base(MaskingType.Radial, navigationManager, composerStorage, instrumentStorage)
        {
            _navigationManager = navigationManager;
            RadialSettingsViewModel = radialSettingsViewModel;
        }

        /// <summary>
        /// Navigation to the radial settings view is started before the base navigation runs and is
        /// not awaited.
        /// </summary>
        public override void OnNavigateTo()
        {
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.RadialSettingsView);
            
            base.OnNavigateTo();
        }
    }
}
