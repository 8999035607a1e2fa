/*
 * Tab content for one masking type, whose title and type name both come from that type's
 * description. When the tab is navigated to, it writes its type into the current instrument's
 * brush settings. If those settings mark the mask as visible, it also turns on mask display in the
 * current image composer. Unloading the tab asks the navigation manager to leave brush mode.
 */
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.Instruments.Settings;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.Filters.Tabs.Base;
using Luminar.Filters.Tabs.Content.Interfaces;

namespace Luminar5.UI.ViewModels.RightPanel.Masking
{
    public class BaseMaskingTabContent : BaseTabContent, ITabContent<MaskingType>
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly INavigationManager _navigationManager;
        public MaskingType Type { get; }

        public BaseMaskingTabContent(MaskingType type,
            INavigationManager navigationManager,
            IImageComposerStorage composerStorage,
            ICurrentInstrumentStorage instrumentStorage)
            : base(type.GetDescription(),
                type.GetDescription())
        {
            _composerStorage = composerStorage;
            _instrumentStorage = instrumentStorage;
            _navigationManager = navigationManager;
            Type = type;
        }

        public virtual void Unload()
        {
            // The exit call is started but not awaited, so Unload returns before brush mode has
            // finished exiting.
            _navigationManager.ExitBrushModeAsync();
        }

        public override void OnNavigateTo()
        {
            SetCurrentMaskingType();
            // The == true test treats a missing instrument, missing brush settings and a false
            // flag alike: in each case the mask display is left as it is and is not switched off.
            if (_instrumentStorage.CurrentInstrument?.BrushSettings?.IsMaskVisible == true)
            {
                _composerStorage.CurrentImageComposer?.SetShowMask(true);   
            }
        }

        protected void SetCurrentMaskingType()
        {
            IInstrumentBrushSettings settings = _instrumentStorage.CurrentInstrument?.BrushSettings;
            // With no current instrument or no brush settings, the type is not recorded and the
            // call has no effect.
            if (settings != null)
            {
                settings.MaskingButtonType = Type;
            }
        }
    }
}
