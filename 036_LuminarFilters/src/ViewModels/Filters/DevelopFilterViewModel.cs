/*
 * Develop panel view model built on the RAW filter view model. It decides which rows show for RAW
 * and non-RAW images, and it wires every auto-develop button to an auto-adjust flow. Each expand
 * stores the first shown auto-develop button in _autoDevelopViewModel, and the user-change handler
 * acts only while that button exists and is checked. Auto adjust first snapshots the current edit
 * and asks the current layer for parameters. The layer's callback applies them through the
 * dispatcher, dumps composer state and records a restore to the snapshot. Visibility is recomputed
 * whenever auto-develop availability changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.ImageProcessing.Base.Parameters;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Interfaces;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar.Filters.ViewModels.Filters
{
    public class DevelopFilterViewModel : RAWFilterViewModel
    {
        /// <summary>
        /// Index in Items of the expandable row that takes over the IsFirst flag when Camera
        /// Profile is hidden; every use checks Items.Count first.
        /// </summary>
        private const int LightExpandableItemIndex = 4;

        private readonly IImageComposerStorage _composerStorage;
        private readonly IInstrumentCollapser _instrumentCollapser;
        private readonly Models.Filters.RAWFilterModel _filterModel;
        private readonly IImageOperationManager _imageOperationManager;
        /// <summary>
        /// Parameter names that switch the checked auto-develop button off when the user changes
        /// one of them.
        /// </summary>
        private readonly IReadOnlyCollection<string> _autoDevelopParams;
        private readonly IDispatcher _dispatcher;
        private readonly IExtensionsManager _extensionsManager;
        /// <summary>
        /// Set on each expand to the first shown auto-develop button, or null when none is shown;
        /// StartCollapse resets the button's state but leaves this field as it is.
        /// </summary>
        private AutoDevelopButtonViewModel? _autoDevelopViewModel;
        /// <summary>
        /// Snapshot of the layer's edit taken before auto adjust; it is passed to RecordRestoreEdit
        /// after the obtained parameters are applied.
        /// </summary>
        private string? _storedEditState;
        /// <summary>
        /// Layer that was asked for auto-develop parameters, kept so the callback can unsubscribe
        /// from that same layer.
        /// </summary>
        private ILayerModel? _currentLayer = null;

        /// <summary>
        /// Read on every visibility pass; the manager's availability event re-runs
        /// SetFilterItemsVisibility.
        /// </summary>
        public bool IsAutoDevelopEnabled => _extensionsManager.IsAutoDevelopAvailable;

        public DevelopFilterViewModel(
            Models.FilterModel filterModel,
            IImageComposerStorage composerStorage,
            PaintBrushSettingsViewModel settingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel,
            INavigationManager navigationManager,
            IInstrumentCollapser collapser,
            BaseBrushSettingsViewModel linearSettingsViewModel,
            BaseBrushSettingsViewModel horizonSettingsViewModel,
            IImageOperationManager imageOperationManager,
            IToolsFiltersTabStateNotifier tabStateNotifier,
            IMaskNavigator maskNavigator,
            ICommonSettings commonSettings,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo,
            IExtensionsManager extensionsManager,
            IDispatcher dispatcher,
            IReadOnlyCollection<string> autoDevelopParams)
            : base(
                filterModel,
                settingsViewModel,
                radialSettingsViewModel,
                navigationManager,
                collapser,
                linearSettingsViewModel,
                horizonSettingsViewModel,
                tabStateNotifier,
                maskNavigator,
                commonSettings,
                featuresDiscoverabilityHelper,
                freemiumFeatureHelper,
                applicationInfo)
        {
            _dispatcher = dispatcher;
            _extensionsManager = extensionsManager;
            _composerStorage = composerStorage;
            _instrumentCollapser = collapser;
            // The model passed in must be a RAWFilterModel, otherwise this cast throws during
            // construction.
            _filterModel = (Models.Filters.RAWFilterModel)filterModel;
            _extensionsManager.AutoDevelopAvailabilityChanged += OnAutoDevelopAvailabilityChanged;
            _filterModel.ValueChangedByUser += OnValueChangedByUser;
            _imageOperationManager = imageOperationManager;
            _autoDevelopParams = autoDevelopParams;
            // Button actions are attached only after every field that AutoAdjustExecute reads has
            // been assigned.
            InitItems();
        }

        protected override void StartCollapse()
        {
            base.StartCollapse();
            _autoDevelopViewModel?.ResetState();
        }

        protected override void StartExpand()
        {
            base.StartExpand();
            // Only a button that SetFilterItemVisibility has shown can be picked, meaning
            // auto-develop is available and its IsRaw matches the image; otherwise this yields
            // null.
            _autoDevelopViewModel = Items.OfType<AutoDevelopButtonViewModel>().FirstOrDefault(item => item.IsShowed);
            _autoDevelopViewModel?.UpdateFirstUsage();
        }

        protected override void SetFilterItemVisibility(IFilterItem filterItem)
        {
            filterItem.CheckVisibilityElements();
            // Camera Profile and the row at LightExpandableItemIndex trade the IsFirst flag. For
            // example, a RAW image with auto-develop available shows Camera Profile, and both rows
            // end with IsFirst false. A non-RAW image without auto-develop hides Camera Profile
            // and gives IsFirst to the row at index 4.
            if (filterItem is ExpandableFilterItemViewModel expandable && expandable.Title == "Camera Profile")
            {
                if (!_filterModel.IsFilterRaw)
                {
                    filterItem.SetIsVisible(false);

                    expandable.IsFirst = false;

                    if (Items.Count > LightExpandableItemIndex && Items[LightExpandableItemIndex] is ExpandableFilterItemViewModel item)
                    {
                        item.IsFirst = !IsAutoDevelopEnabled;
                    }
                }
                else
                {
                    filterItem.SetIsVisible(true);
                    expandable.IsFirst = !IsAutoDevelopEnabled;

                    if (Items.Count > LightExpandableItemIndex && Items[LightExpandableItemIndex] is ExpandableFilterItemViewModel item)
                    {
                        item.IsFirst = false;
                    }
                }
            }

            if (filterItem is AutoDevelopButtonViewModel button)
            {
                // Example: auto-develop available and a non-RAW image, so only buttons whose IsRaw
                // is false are shown.
                var isVisible = IsAutoDevelopEnabled && button.IsRaw == _filterModel.IsFilterRaw;

                button.SetIsVisible(isVisible);
            }

            // Runs for every item passed in, so the first margin item is hidden again on each
            // call.
            Items.FirstOrDefault(x => x is MarginItemViewModel)
                .SetIsVisible(false);
        }

        protected override void SetFilterItemsVisibility()
        {
            // Each top-level item is handled first, then its sub-items through the base
            // SetSubItemsVisibility.
            foreach (var filterItem in Items)
            {
                SetFilterItemVisibility(filterItem);
                var subItems = filterItem.GetSubItems();
                SetSubItemsVisibility(subItems);
            }
        }

        private void InitItems()
        {
            // Every auto-develop button in Items runs AutoAdjustExecute when pressed.
            Items
                .OfType<AutoDevelopButtonViewModel>()
                .ForEachNullSafe(button => button.SetButtonAction(AutoAdjustExecute));
        }

        private void OnAutoDevelopAvailabilityChanged()
        {
            SetFilterItemsVisibility();
        }

        private void OnValueChangedByUser(string paramName)
        {
            // Example: the button is checked and the user moves a slider whose name is in
            // _autoDevelopParams, so the effect parameter is set back to the button's off value.
            if (_autoDevelopViewModel?.IsChecked == true && _autoDevelopParams.Contains(paramName))
            {
                // AddActionToTransaction takes the redo first: the handler named UndoAction switches
                // the button off again and is the step's redo; the one named RedoAction restores the
                // on value, passing the off value as the previous one, and is the step's undo.
                Task UndoAction()
                {
                    _composerStorage?.CurrentImageComposer?.SetEffectParameter(
                            _autoDevelopViewModel.EffectModel.EffectName,
                            _autoDevelopViewModel.EffectModel.ParamName,
                            _autoDevelopViewModel.ButtonOffValue,
                            _autoDevelopViewModel.ButtonOnValue);

                    return Task.CompletedTask;
                }

                Task RedoAction()
                {
                    _composerStorage?.CurrentImageComposer?.SetEffectParameter(
                            _autoDevelopViewModel.EffectModel.EffectName,
                            _autoDevelopViewModel.EffectModel.ParamName,
                            _autoDevelopViewModel.ButtonOnValue,
                            _autoDevelopViewModel.ButtonOffValue);

                    // Only the step's undo notifies the instrument. The forward path below does
                    // not, and relies on the user-driven change that triggered it.
                    _instrumentCollapser?.CurrentInstrument?.OnEditUpdated();

                    return Task.CompletedTask;
                }

                // The undo pair is registered before the forward change below, which applies the
                // same off value that the handler named UndoAction applies.
                _imageOperationManager.AddActionToTransaction(UndoAction, RedoAction);

                // Forward step: sets the auto-develop effect parameter to the off value, with the
                // on value as the previous one.
                _composerStorage?.CurrentImageComposer?.SetEffectParameter(
                            _autoDevelopViewModel.EffectModel.EffectName,
                            _autoDevelopViewModel.EffectModel.ParamName,
                            _autoDevelopViewModel.ButtonOffValue,
                            _autoDevelopViewModel.ButtonOnValue);
            }
        }

        private void AutoAdjustExecute()
        {
            // An edit must exist before StoreCurrentEdit can capture it.
            _filterModel.CreateEditIfNeed();
            _storedEditState = _composerStorage.CurrentImageComposer?.CurrentLayer?.StoreCurrentEdit();

            // Progress is stopped in OnAutoDevelopObtained, and only when the current instrument
            // still shows the edit the parameters belong to.
            _autoDevelopViewModel?.StartProgress();
            _currentLayer = _composerStorage.CurrentImageComposer?.CurrentLayer;

            if (_currentLayer is not null)
            {
                // The handler is subscribed before the request, so a callback raised during
                // ObtainAutoDevelopParameters is not missed.
                _currentLayer.AutoDevelopObtained += OnAutoDevelopObtained;
                _currentLayer.ObtainAutoDevelopParameters();
            }
        }

        private void OnAutoDevelopObtained(string layerId, string editId, Dictionary<string, List<IParameter>> parameters)
        {
            // The handler detaches only from the layer it was attached to, so a callback from
            // another layer leaves the subscription in place.
            if (_currentLayer is not null && _currentLayer.Id == layerId)
            {
                _currentLayer.AutoDevelopObtained -= OnAutoDevelopObtained;
            }

            // Parameters for a layer that is no longer current in the composer are dropped.
            if (_composerStorage.CurrentImageComposer?.CurrentLayer?.Id == layerId)
            {
                // The parameters are applied and the instrument is refreshed through the
                // dispatcher.
                _dispatcher.Invoke(() =>
                {
                    _filterModel.SetParametersForEdit(editId, parameters, _autoDevelopViewModel.EffectModel);

                    // If the user has switched to another edit meanwhile, the parameters are still
                    // stored for their edit, but the progress indicator and the instrument are
                    // left alone.
                    if (_instrumentCollapser?.CurrentInstrument?.EditId == editId)
                    {
                        _autoDevelopViewModel?.StopProgress();
                        _instrumentCollapser?.CurrentInstrument?.OnEditUpdated();
                    }
                });

                // State is dumped first, then the pre-adjust snapshot is recorded as the restore
                // point.
                _composerStorage.CurrentImageComposer?.DumpState(false);
                _composerStorage.CurrentImageComposer?.RecordRestoreEdit(_storedEditState);
            }
        }
    }
}
