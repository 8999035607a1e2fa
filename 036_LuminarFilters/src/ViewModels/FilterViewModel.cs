/*
 * Binds one FilterModel to the filter panel. Model events for applicability, updates and item
 * checks become property-change notifications, and the panel's expand and collapse steps are
 * passed to the model around navigation and analytics. ExpandFinished records the model's state
 * Guid. FinishCollapseAsync compares that Guid with the state at collapse to choose between apply
 * analytics and a plain collapsed event, returns to the Editor module when needed, then calls the
 * model's OnFinishedCollapse and publishes FilterCollapsed. The paint, radial, linear and horizon
 * brush settings all follow the model's mask visibility, and Items and the extra tab are built
 * from the model on first read.
 */
using System;
using System.Linq;
using Common.Brush.ViewModels;
using Common.Core;
using Common.Files.Interfaces;
using Common.Infrastructure.Models;
using Common.MVVM;
using Common.RadialGradient.ViewModels;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Interfaces;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.Filters.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Common;
using Common.Browser.Interfaces;
using Common.Catalogs.Localizer.Enums;
using Common.Catalogs.Models;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Editor.Profiles.Interfaces;
using Common.Enums.Analytics;
using Common.Infrastructure;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.EventsArgs;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.MacAppStore;
using Common.Settings;
using Common.UI;
using Common.UI.Commands;
using Common.Localizer.Helpers;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models.Analytics;
using Prism.Commands;
using Prism.Events;
using Luminar.DAM.Core.Interfaces.UIProxy;
using Luminar.DAM.Infrastructure.TransferModels;
using Unity;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Luminar.Filters.Logics;
using Common.Core.Layers.BitmapManipulations;
using Common.Core.Interfaces.Instruments;
using Luminar.Filters.Helpers;
using Common.Enums.CatalogType.Logics;
using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;

namespace Luminar.Filters.ViewModels
{   
    public class FilterViewModel : BaseFilterViewModel
    {
        #region Fields

        /// <summary>
        /// Source of every filter value, flag and event used here; the constructor passes it
        /// through OrThrowIfNull before storing it.
        /// </summary>
        private readonly FilterModel _filterModel;
        readonly BaseBrushSettingsViewModel _linearSettingsViewModel;
        readonly BaseBrushSettingsViewModel _horizonSettingsViewModel;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;

        /// <summary>
        /// Backs IsQuickCompare; QuickCompareCommandExecute calls the model's compare toggles next
        /// to every change of this flag.
        /// </summary>
        private bool _isQuickCompare;
        /// <summary>
        /// Resolved from the container the first time apply analytics are sent, then reused for
        /// later collapses.
        /// </summary>
        private FilterValuesProvider _filterValuesProvider = null;
        /// <summary>
        /// Model state captured when an expand finishes, Guid.Empty until then; FinishCollapseAsync
        /// reads a different state at collapse as an applied edit.
        /// </summary>
        private Guid _stateOnExpand = Guid.Empty;
        /// <summary>
        /// Cache for Items, filled by CreateItems on first read and returned unchanged afterwards.
        /// </summary>
        private ObservableCollection<IFilterItem> _items;
        private ExtraFilterTabViewModel _extraTab;

        #endregion

        #region Constructors

        public FilterViewModel(FilterModel filterModel,
            PaintBrushSettingsViewModel settingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel,
            INavigationManager navigationManager,
            IInstrumentCollapser collapser,
            BaseBrushSettingsViewModel linearSettingsViewModel,
            BaseBrushSettingsViewModel horizonSettingsViewModel,
            IMaskNavigator maskNavigator,
            ICommonSettings commonSettings,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo) :

          base(collapser,      
                filterModel,           
                navigationManager,
                maskNavigator,
                commonSettings,
                featuresDiscoverabilityHelper,
                freemiumFeatureHelper,
                applicationInfo)
        { 
            _filterModel = filterModel.OrThrowIfNull();     
            NavigationManager = navigationManager;
                       
            // Applicability changes gate the Use command, updates refresh the change flags and
            // mask commands, and item checks force the item list to be built.
            _filterModel.FilterApplicableChanged += FilterApplicableChanged;
            _filterModel.FilterUpdated += OnFilterUpdated;
            _filterModel.CheckInitItems += OnCheckInitItems;

            RaisePropertyChanged(nameof(IsLensIconVisible));
        
            PaintSettingsViewModel = settingsViewModel;
            RadialSettingsViewModel = radialSettingsViewModel;
            _linearSettingsViewModel = linearSettingsViewModel;
            _horizonSettingsViewModel = horizonSettingsViewModel;
            _freemiumFeatureHelper = freemiumFeatureHelper;
        }

        #endregion

        #region Properties

        protected INavigationManager NavigationManager { get; }
             
        public override bool IsQuickCompare
        {
            get => _isQuickCompare;
            set => SetProperty(ref _isQuickCompare, value);
        }

        /// <summary>
        /// Built on first read from the model's filter items; every later read returns that same
        /// collection instance.
        /// </summary>
        public override ObservableCollection<IFilterItem> Items => _items ?? (_items = CreateItems());

        public override ExtraFilterTabViewModel ExtraFilterTab => _extraTab ?? (_extraTab = CreateExtraFilterTab());

        public override bool IsMaskingVisible => _filterModel.IsMaskingEnabled;

        public override bool IsMenuVisible => _filterModel.IsMenuVisible;

        public bool IsLensIconVisible => _filterModel.FilterType == FilterType.LensCorrections;

        /// <summary>
        /// Only a filter whose original name is exactly "Basic" counts as always masked, which
        /// makes ExpandFinished turn masking on automatically.
        /// </summary>
        public override bool IsMaskingAlwaysEnabled => _filterModel.NameOriginal == "Basic";

        public override bool IsRemoveEditVisible => !_filterModel.IsFilterChanged() && !_filterModel.IsFilterRaw;

        public override bool IsLockEditVisible => _filterModel.IsLocked;

        public override NavigationToViewEnum MaskMode => _filterModel.MaskMode;

        public override PaintBrushSettingsViewModel PaintSettingsViewModel { get; }

        public override RadialSettingsViewModel RadialSettingsViewModel { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Forces false for a freemium user on a freemium tool with no attempts left, unless the
        /// current photo is the tutorial photo. For example, RemainingAttemptsCount 0 on a
        /// non-tutorial photo gives false even when isAccessible is true; the Use command's
        /// CanExecute is re-queried so the button follows the result.
        /// </summary>
        private void FilterApplicableChanged(bool isAccessible)
        {
            var isAccessibleTool = _freemiumFeatureHelper.IsFreemium && IsFreemiumTool && RemainingAttemptsCount <= 0 &&
                                   !_freemiumFeatureHelper.CheckIsTutorialPhoto() ? false : isAccessible;

            SetFilterApplicable(isAccessibleTool);
            RaisePropertyChanged(nameof(IsAccessible));
            ((DelegateCommandBase)IsUseCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Writes the flag onto the model itself, so IsFilterApplicable and IsAccessible read the
        /// new value when notified.
        /// </summary>
        private void SetFilterApplicable(bool isApplicable)
        {
            GetModel().IsFilterApplicable = isApplicable;
            RaisePropertyChanged(nameof(IsFilterApplicable));

            RaisePropertyChanged(nameof(IsAccessible));
        }

        /// <summary>
        /// Runs after each model update: visibility and the change-dependent flags are re-evaluated
        /// before the mask commands are refreshed.
        /// </summary>
        void OnFilterUpdated()
        {
            CheckElementsVisibility();
            RaisePropertyChanged(nameof(IsFilterChanged));
            RaisePropertyChanged(nameof(IsFilterEfftectsChanged));
            RaisePropertyChanged(nameof(IsRemoveEditVisible));

            UpdateMaskCommands();
        }

        /// <summary>
        /// Reading Count forces the lazy Items collection to be created from the model; the value
        /// itself is discarded.
        /// </summary>
        private void OnCheckInitItems()
        {
            var count = Items.Count;
        }

        /// <summary>
        /// Base expand logic runs before the model is told to start expanding.
        /// </summary>
        protected override void StartExpand()
        {
            base.StartExpand();

            _filterModel.StartExpand();
        }

        /// <summary>
        /// A mask mode is left for Editor, where the collapse leaves masking, before the tool's edit
        /// is finished, so the step its view records as it is left (a waiting gradient, a luminosity
        /// or colour range visit) is that edit's, and drawing into it ends.
        /// </summary>
        protected override void StartCollapse()
        {
            base.StartCollapse();

            if (MaskModesManager.Instance.IsMaskMode(NavigationManager.GetCurrentModule()))
            {
                NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Editor);
            }
            _filterModel.StartCollapse();
        }

        /// <summary>
        /// Pushes mask visibility into the brush settings and snapshots the model state for the
        /// collapse comparison. For an always-masked filter, masking is enabled only when the
        /// Editor module or brush mode is current.
        /// </summary>
        protected override void ExpandFinished()
        {
           SetCurrentBrushSettings();
           _stateOnExpand = GetCurrentState();
           if (IsMaskingAlwaysEnabled)
           {
               if (NavigationManager.IsCurrentModule(NavigationToViewEnum.Editor) ||
                   NavigationManager.IsBrushMode())
               {
                   EnableMasking();
               }
           }
            
           SendAnalyticsEvent(AnalyticsEventsEnum.FilterExpanded);
        }
        
        /// <summary>
        /// A changed state together with IsEditChanged sends per-value apply analytics; otherwise a
        /// collapsed event is sent unless the edit was removed. Navigation back to the Editor is
        /// awaited, so the model's collapse finish and the FilterCollapsed event both run after it
        /// completes.
        /// </summary>
        protected override async Task FinishCollapseAsync()
        {
            if (_stateOnExpand != GetCurrentState() && IsEditChanged)
            {
                SendApplyAnalytics();
            }
            else if (!GetModel().EditRemoved)
            {
                SendAnalyticsEvent(AnalyticsEventsEnum.FilterCollapsed);
            }

            SetCurrentBrushSettings();

            if (NavigationManager.IsInExtendedToolsMode() || NavigationManager.IsCurrentModule(NavigationToViewEnum.FilterWithMask))
            {
                await NavigationManager.NavigateToModuleAsync(NavigationToViewEnum.Editor).FreeContext();
            }

            OnFinishedCollapse();
            EventContainer.EventInstance.EventAggregator.GetEvent<Common.Infrastructure.Events.FiltersCommandEvents.FilterCollapsed>().Publish();
        }

        /// <summary>
        /// When the provider allows a request, one ApplyFilter event is sent per data entry:
        /// entries from index 1 onward go first, skipping nulls, and entry 0 goes last. For data
        /// [a, null, c] the events are c then a, and an empty list sends nothing.
        /// </summary>
        private void SendApplyAnalytics()
        {
            _filterValuesProvider ??= ApplicationEnvironment.IOContainer.Instance.Resolve<FilterValuesProvider>();

            if (_filterValuesProvider.CanSendRequest())
            {
                var data = _filterValuesProvider.GetAllData().ToList();
                for (int i = 1; i < data.Count; i++)
                {
                    if (data[i] != null)
                    {
                        SendAnalyticsEvent(AnalyticsEventsEnum.ApplyFilter, data[i]);
                    }
                }

                if (data.Count > 0)
                {
                    SendAnalyticsEvent(AnalyticsEventsEnum.ApplyFilter, data[0]);
                }
            }
        }

        protected override void OnAdjustmentReset()
        {
            NavigationManager.ExitBrushModeAsync();
        }

        /// <summary>
        /// Called at the end of FinishCollapseAsync; an override that skips this base call leaves
        /// the model's OnFinishedCollapse uncalled.
        /// </summary>
        public virtual void OnFinishedCollapse()
        {
            _filterModel.OnFinishedCollapse();
        }

        protected override void CurrentTabChangedExecute()
        {
            // Tab index 0 is reported as the mask selection tab, and any other index as the
            // adjustments tab.
            AnalyticsEventLabel analyticsEventLabel = CurrentTabIndex == 0 ? AnalyticsEventLabel.MaskSelectionTabSelected : AnalyticsEventLabel.AdjustmentsTabSelected;

            SendAnalyticsEvent(AnalyticsEventsEnum.MaskingTabChanged, analyticsEventLabel.GetDescription());
        }

        /// <summary>
        /// Single-argument analytics always carry the filter's original name as their label.
        /// </summary>
        public override void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent)
        {
            SendAnalyticsEvent(analyticsEvent, NameOriginal);
        }
        
        /// <summary>
        /// After the base update, a disabled filter forces an exit from brush mode, and the brush
        /// settings are resynced with mask visibility.
        /// </summary>
        public override void UpdateFilter()
        {
            base.UpdateFilter();

            if (!IsFilterEnabled)
            {
                NavigationManager.ExitBrushModeAsync();
            }
            
            SetCurrentBrushSettings();
        }

        /// <summary>
        /// Every brush tool settings view model receives the same mask visibility flag from the
        /// model's brush settings.
        /// </summary>
        void SetCurrentBrushSettings()
        {
            var isMaskVisible = GetModel().BrushSettings.IsMaskVisible;
            _linearSettingsViewModel.SetSettings(isMaskVisible);
            _horizonSettingsViewModel.SetSettings(isMaskVisible);
            RadialSettingsViewModel.SetSettings(isMaskVisible);
            PaintSettingsViewModel.SetSettings(isMaskVisible);
        }

        /// <summary>
        /// State Guid from the model's DTO; comparing two reads shows whether anything changed
        /// between expand and collapse.
        /// </summary>
        private Guid GetCurrentState() => _filterModel.GetDTO().State;

        /// <summary>
        /// Trace: when off, a call with true turns compare on and calls QuickCompareOn. A second
        /// call with true falls into the reset branch, and a call with false while on takes the
        /// lower path and calls QuickCompareOff.
        /// </summary>
        protected override void QuickCompareCommandExecute(bool? isQuickCompare)
        {
            // A null value, or repeating the value that is already on, switches compare off and
            // shows the edit again, so pressing compare twice toggles it back.
            if (isQuickCompare == null || (IsQuickCompare && IsQuickCompare == isQuickCompare.Value))
            {
                // The model is told to switch off only when compare was actually on.
                if (IsQuickCompare)
                {
                    GetModel().QuickCompareOff();
                }
                IsQuickCompare = false;
                return;
            }

            IsQuickCompare = isQuickCompare.Value;
            var model = GetModel();
            if (IsQuickCompare)
            {
                model.QuickCompareOn();
            }
            else
            {
                model.QuickCompareOff();
            }
        }

        /// <summary>
        /// The removal is reported with the model's original name after the model has dropped its
        /// edit.
        /// </summary>
        protected override void RemoveEditCommandExecute()
        {
            var model = GetModel();
            model.RemoveEdit();

            SendAnalyticsEvent(AnalyticsEventsEnum.FilterEditRemoved, model.NameOriginal);
        }

        /// <summary>
        /// The model is prepared for mask editing before navigation to the module named by the
        /// model's MaskMode starts.
        /// </summary>
        protected virtual void EnableMasking()
        {
            var model = GetModel();
            model.PrepareModelForEditMask();

            var mode = MaskMode;
            NavigationManager.NavigateToModuleAsync(mode);
        }
        

        /// <summary>
        /// Materialises the model's items into a new observable collection; the Items getter calls
        /// this on first read.
        /// </summary>
        protected ObservableCollection<IFilterItem> CreateItems()
        {
           return _filterModel.GetFilterItems().ToObservableCollection();
        }

        protected ExtraFilterTabViewModel CreateExtraFilterTab()
        {
           return _filterModel.GetExtraFilterTab();
        }

        /// <summary>
        /// Builds the enum name from the original name with spaces removed plus "Filter", parsed
        /// case-insensitively. For example, "Lens Corrections" becomes "LensCorrectionsFilter", and
        /// a name with no matching member yields Undefined.
        /// </summary>
        protected override DiscoverableFeatures GetDiscoverableFeature()
        {
            return Enum.TryParse(NameOriginal?.Replace(" ", string.Empty) + "Filter", true, out DiscoverableFeatures value) ? value : DiscoverableFeatures.Undefined;
        }

        /// <summary>
        /// Base disposal runs before the applicability handler is detached from the model.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            _filterModel.FilterApplicableChanged -= FilterApplicableChanged;
        }

        #endregion
    }

}
