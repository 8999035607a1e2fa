/*
 * Runs a neon glow filter that has a tab group with freeform and object neon tabs, plus a masking
 * filter tab. GetFilterItems puts draw/erase radio buttons and a brush settings item into the
 * freeform tab and a mask settings item into the object tab. It also collects items that are
 * hidden while the user refines an object mask. The freeform tab draws by navigating to MaskMode,
 * and brush mode changes switch the radio buttons and brush settings visibility. The filter and
 * neon tab indices are tracked to pick the navigation target, and a one-shot render-finished
 * handler ends the processing animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Brush.ViewModels;
using Common.Core.Editor.AppCommands.Brush;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.Instruments.Settings;
using Common.Filters.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Localizer.Helpers;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels.Buttons;
using MiplWrapper;
using Prism.Events;

namespace Luminar.Filters.Models.Filters
{
    public class NewNeonGlowFilterModel : FilterModel
    {
        #region Fields
        /// <summary>
        /// Mask effect ID used while refining the object mask; the free neon mask uses
        /// FreeNeonMaskEffectID from the brush settings instead.
        /// </summary>
        private const int _objectNeonMaskEffectID = 0;
        /// <summary>
        /// Filter tab indices: 0 is the neon tab and 2 is masking. Inside the neon tab group, 0 is
        /// freeform and 1 is object.
        /// </summary>
        private const int _neonFilterTabIndex = 0;
        private const int _maskingFilterTabIndex = 2;
        private const int _freeformNeonTabIndex = 0;
        private const int _objectTabIndex = 1;
        /// <summary>
        /// Name of the freeform thickness item, which is forced visible after the tab is built.
        /// </summary>
        private const string _freeNeonThicknessParamName = "FreeNeonAmount";
        /// <summary>
        /// Keys passed through Translate for the radio button labels.
        /// </summary>
        private const string _drawText = "Draw";
        private const string _eraseText = "Erase";

        private readonly INavigationManager _navigationManager;
        private readonly PaintBrushSettingsViewModel _brushSettingsViewModel;
        private readonly NewNeonGlowMaskFilterItemViewModel _maskSettings;
        private readonly NewNeonGlowBrushSettings _neonGlowBrushSetting;
        private readonly IImageComposerStorage _composerStorage;

        private IFilterItem _freeNeonThickness;
        private ILayerModel _currentLayer;
        private TripleRadioButtonsViewModel _radioButtonsViewModel;
        private BrushSettingsFilterItemViewModel _brushSettings;
        /// <summary>
        /// Items hidden while refining an object and shown again afterwards. GetFilterItems and
        /// GetExtraFilterTab append to this list, and nothing removes entries from it.
        /// </summary>
        private List<IFilterItem> _filterItems = new List<IFilterItem>();
        private TabGroupViewModel _neonTabGroup;
        /// <summary>
        /// Both indices start at 0, so the model begins on the neon filter tab with the freeform
        /// tab selected.
        /// </summary>
        private int _currentNeonTabIndex;
        private int _currentFilterTabIndex;
        #endregion

        #region Properties

        public bool IsAnimationEnable { get; private set; }

        #endregion

        public event Action AnimationStateChanged;


        #region Construction

        public NewNeonGlowFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory, IEditsManager editsManager, INavigationManager navigationManager, IMaskManager maskManager, PaintBrushSettingsViewModel paintBrushSettings, IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider, IImageComposerStorage composerStorage, IFreemiumFeatureHelper freemiumFeaturesHelper)
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _composerStorage = composerStorage;
            _brushSettingsViewModel = paintBrushSettings;
            _navigationManager = navigationManager;
            // The mask settings item belongs to this model; its refine events switch the panel in
            // and out of refine-object mode.
            _maskSettings = new NewNeonGlowMaskFilterItemViewModel(paintBrushSettings);
            _maskSettings.RefineObjectEntered += OnRefineObjectEntered;
            _maskSettings.RefineObjectExited += OnRefineObjectExited;
            _neonGlowBrushSetting = new NewNeonGlowBrushSettings();
            // Settings points to the neon brush settings, so BrushModeChanged and SetBrushMode act
            // on them.
            Settings = _neonGlowBrushSetting;
        }

        #endregion

        #region Methods
        public override List<IFilterItem> GetFilterItems()
        {
            var list = base.GetFilterItems();

            // The first tab group is taken as the neon group, and its tabs are indexed by the tab
            // constants.
            _neonTabGroup = list.OfType<TabGroupViewModel>().FirstOrDefault();
            var otherFilterItems = list.Except(_neonTabGroup.ToSingleItemList());
            var objectNeonTab = _neonTabGroup.Tabs[_objectTabIndex];
            var freeNeonTab = _neonTabGroup.Tabs[_freeformNeonTabIndex];
            
            if (freeNeonTab != null)
            {
                var drawText = _drawText.Translate();
                var eraseText = _eraseText.Translate();
                _radioButtonsViewModel = new TripleRadioButtonsViewModel(drawText, eraseText, SetDrawMode, SetEraseMode);
                _brushSettings = new BrushSettingsFilterItemViewModel(_brushSettingsViewModel);
                // The radio buttons go to position 0 and the brush settings to position 1, which
                // pushes the existing freeform items down.
                freeNeonTab.Items.Insert(0, _radioButtonsViewModel);
                freeNeonTab.Items.Insert(1, _brushSettings);
                // Brush settings stay hidden in draw mode and appear in erase mode.
                _brushSettings.SetIsVisible(false);
                _freeNeonThickness = freeNeonTab.Items.Where(x => x?.GetParamName() == _freeNeonThicknessParamName).FirstOrDefault();
                _freeNeonThickness?.SetIsVisible(true);
            }
            // The freeform tab's items are not collected, so refine mode leaves them alone. The
            // object tab's items are collected before the mask settings are inserted, so the mask
            // settings item itself stays visible.
            _filterItems.AddRange(otherFilterItems);
            _filterItems.AddRange(objectNeonTab?.Items);
            objectNeonTab?.Items?.Insert(0, _maskSettings);

            // Returns the base list; its tab group now holds the inserted items.
            return list;
        }

        public override void StartExpand()
        {
            base.StartExpand();

            // Both handlers are removed again in StartCollapse.
            _neonTabGroup.TabChanged += OnNeonTabChanged;
            Settings.BrushModeChanged += OnBrushModeChanged;
            _brushSettingsViewModel.IsMaskTab = false;

            IsAnimationEnable = false;
            _currentLayer = _composerStorage?.CurrentImageComposer?.CurrentLayer;
            // Each expand starts in Draw mode, whatever mode was left before.
            _brushSettingsViewModel.SetBrushMode(BrushModeEnum.Draw);

            // If the freeform tab is current, mask mode opens straight away so the user can draw.
            if (IsFreeNeonTab())
            {
                NavigateToFreeformNeonTab();
            }
        }

        public override void StartCollapse()
        {
            base.StartCollapse();
            _neonTabGroup.TabChanged -= OnNeonTabChanged;
            Settings.BrushModeChanged -= OnBrushModeChanged;
            // A collapse returns to the neon filter tab with the freeform tab selected and the
            // radio buttons in draw state.
            _currentNeonTabIndex = _neonFilterTabIndex;
            _neonTabGroup.SelectedTabIndex = _neonFilterTabIndex;
            _radioButtonsViewModel.SetButtonsState(true);

            if (_currentLayer != null)
            {
                _currentLayer.ParamRenderFinished -= OnRenderFinished;
                _currentLayer = null;
            }
        }

        /// <summary>
        /// The render-finished handler is one-shot; with no current layer, nothing changes and no
        /// event is raised.
        /// </summary>
        public void EnableAnimation()
        {
            if (_currentLayer == null)
            {
                return;
            }

            IsAnimationEnable = true;
            _currentLayer.ParamRenderFinished += OnRenderFinished;
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateProcessingTip);
            AnimationStateChanged?.Invoke();
        }

        public override ExtraFilterTabViewModel GetExtraFilterTab()
        {
            var extraTab = base.GetExtraFilterTab();
            if (extraTab != null)
            {
                // The extra tab's items are collected before the mask settings item is inserted at
                // the top, so refine mode hides them but not the mask settings.
                _filterItems.AddRange(extraTab.Items);
                extraTab.Items.Insert(0, _maskSettings);
            }
            return extraTab;
        }

        public override void NavigateToAdjustments(int previousFilterTabIndex, int filterTabIndex)
        {
            base.NavigateToAdjustments(previousFilterTabIndex, filterTabIndex);
            // Any tab switch leaves refine-object mode first.
            _maskSettings.ExitRefineObject();
            _currentFilterTabIndex = filterTabIndex;

            if (IsFilterExpand)
            {
                _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateHideTip).DontAwait(null);
                _brushSettingsViewModel.IsMaskTab = false;

                // The neon tab is re-entered only when coming from another non-masking tab. For
                // example, 1 to 0 navigates, while 2 to 0 and 0 to 0 do not.
                if (previousFilterTabIndex != filterTabIndex && previousFilterTabIndex != _maskingFilterTabIndex && filterTabIndex == _neonFilterTabIndex)
                    {
                        NavigateToNeonTab();
                    }
                }
            }

        public override void NavigateToMask()
        {
            base.NavigateToMask();
            // The masking tab edits the free neon mask.
            _neonGlowBrushSetting.SetEffectMaskID(_neonGlowBrushSetting.FreeNeonMaskEffectID);
            // Runs on a background task: IsMaskTab is set only after the hide-tip navigation
            // completes.
            Task.Run(async () =>
            {
                await _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateHideTip);
                _brushSettingsViewModel.IsMaskTab = true;
            });
        }

        public override void UpdateEffect(IEffectDTO effect)
        {
            base.UpdateEffect(effect);
            // The mask settings item is enabled only while the filter's effects differ from their
            // unchanged state.
            _maskSettings.IsEnabled = IsFilterEffectsChanged();
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);
            var isEffecstChanged = IsFilterEffectsChanged();
            _maskSettings.IsEnabled = isEffecstChanged;
        }

        public override void OnDeleted()
        {
            base.OnDeleted();
            // Deleting the filter also leaves refine-object mode.
            _maskSettings?.ExitRefineObject();
        }
        public void NavigateToAdjustmentTab()
        {
            if (IsFilterExpand)
            {
                _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateHideTip).DontAwait(null);
                // Neon navigation happens only while the neon filter tab is current; other tabs
                // just hide the tip.
                if (_currentFilterTabIndex == _neonFilterTabIndex)
                {
                    NavigateToNeonTab();
                }
            }
        }
        public bool IsFreeNeonTab()
        {
            // Both indices must match. For example, filter tab 0 with neon tab 1 gives false, and
            // filter tab 2 with neon tab 0 also gives false.
            return _currentFilterTabIndex == _neonFilterTabIndex && _currentNeonTabIndex == _freeformNeonTabIndex;
        }
        
        private void OnRenderFinished(string layerId)
        {
            // A local copy makes the Id check and the unsubscribe use the same layer, even if
            // _currentLayer changes meanwhile.
            var layer = _currentLayer;
            if (layer != null && layer.Id == layerId)
            {
                layer.ParamRenderFinished -= OnRenderFinished;
                if (IsFilterExpand)
                {
                    IsAnimationEnable = false;
                    AnimationStateChanged?.Invoke();
                    // The freeform tab goes back into mask mode to keep drawing; any other tab
                    // just hides the tip.
                    if (IsFreeNeonTab())
                    {
                        NavigateToFreeformNeonTab();
                    }
                    else
                    {
                        _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateHideTip);
                    }
                }
            }
        }

        private void NavigateToNeonTab()
        {
            if (_currentNeonTabIndex == _freeformNeonTabIndex)
            {
                NavigateToFreeformNeonTab();
            }
            else
            {
                NavigateToObjectNeonTab();
            }
        }

        private void OnRefineObjectEntered()
        {
            // Hides every collected item, switches to Draw, targets the object mask effect and
            // opens mask mode for refining.
            foreach(var item in _filterItems)
            {
                item.SetIsVisible(false);
            }
            Settings.SetBrushMode(BrushModeEnum.Draw);
            _neonGlowBrushSetting.SetEffectMaskID(_objectNeonMaskEffectID);
            _navigationManager.NavigateToModuleAsync(MaskMode).DontAwait(null);
        }

        /// <summary>
        /// Shows the collected items again and points the brush back at the free neon mask.
        /// </summary>
        private void OnRefineObjectExited()
        {
            foreach(var item in _filterItems)
            {
                item.SetIsVisible(true);
            }
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateHideTip).DontAwait(null);
            _neonGlowBrushSetting.SetEffectMaskID(_neonGlowBrushSetting.FreeNeonMaskEffectID);
        }

        private void OnNeonTabChanged(int tabIndex)
        {
            // The new index is stored first, so IsFreeNeonTab and NavigateToNeonTab see it.
            _currentNeonTabIndex = tabIndex;
            if (tabIndex == _freeformNeonTabIndex)
            {
                NavigateToFreeformNeonTab();
            }
            else
            {
                NavigateToObjectNeonTab();
            }
        }

        private void NavigateToObjectNeonTab()
        {
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateHideTip);
        }

        private void NavigateToFreeformNeonTab()
        {
            // Does nothing while collapsed. Otherwise it leaves refine mode, forces Draw mode with
            // the brush settings hidden, and opens mask mode.
            if (IsFilterExpand)
            {
                _maskSettings.ExitRefineObject();
                _brushSettingsViewModel.SetBrushMode(BrushModeEnum.Draw);
                SetDrawMode();
                _navigationManager.NavigateToModuleAsync(MaskMode);
            }
        }

        private void OnBrushModeChanged(BrushModeEnum mode)
        {
            // The radio buttons follow the mode, true for Draw and false for any other mode; the
            // brush settings item is visible only outside Draw.
            _maskSettings.SetCurrentBrushMode(mode);
            if (mode == BrushModeEnum.Draw)
            {
                _radioButtonsViewModel.SetButtonsState(true);
                _brushSettings?.SetIsVisible(false);
            }
            else
            {
                _radioButtonsViewModel.SetButtonsState(false);
                _brushSettings?.SetIsVisible(true);
            }
        }
        
        /// <summary>
        /// Radio button callback for Draw; it hides the brush settings item.
        /// </summary>
        private void SetDrawMode()
        {
            _brushSettingsViewModel.SetBrushMode(BrushModeEnum.Draw);
            _brushSettings?.SetIsVisible(false);
        }

        /// <summary>
        /// Radio button callback for Erase; it shows the brush settings item.
        /// </summary>
        private void SetEraseMode()
        {
            _brushSettingsViewModel.SetBrushMode(BrushModeEnum.Erase);
            _brushSettings?.SetIsVisible(true);
        }
        #endregion
    }
}
