/*
 * Tab for painting a mask by hand. It exposes the shared brush settings to the view and, when
 * opened, requests the paint mask module before the base class handles navigation.
 */
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Managers;
using MiplWrapper;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public class BrushTabViewModel : BaseMaskingTabContent
    {
        private readonly INavigationManager _navigationManager;

        public PaintBrushSettingsViewModel PaintSettingsViewModel { get; }

        public BrushTabViewModel(PaintBrushSettingsViewModel brushSettingsViewModel,
            INavigationManager navigationManager,
            IImageComposerStorage composerStorage,
            ICurrentInstrumentStorage instrumentStorage)
            : base(MaskingType.Paint, navigationManager, composerStorage, instrumentStorage)
        {
            PaintSettingsViewModel = brushSettingsViewModel;
            _navigationManager = navigationManager;
        }

        /// <summary>
        /// The brush adds to the mask each time the tab opens, whatever mode a tool's brush panel
        /// left it in.
        /// </summary>
        public override void OnNavigateTo()
        {
            PaintSettingsViewModel.SetBrushMode(BrushModeEnum.Add);
            // The module switch is requested without awaiting it. The base OnNavigateTo runs after
            // the brush mode is set and the switch has been requested.
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.PaintMask);
            base.OnNavigateTo();
        }
    }
}
