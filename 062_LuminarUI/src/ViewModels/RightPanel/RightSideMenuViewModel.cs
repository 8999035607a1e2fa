/*
 * Drives the right panel's tab bar: which sub-view is shown, which tab buttons appear active,
 * whether tabs may be switched, whether the upgrade button shows, and whether the gamification
 * checklist is available. Input comes from the navigation model (current view and switch flag),
 * the edits notifier, the license checker and several aggregator events (selected image, selected
 * node, module, plugin extension, tutorial and switch requests). Tab clicks and external requests
 * pass through CanSwitchTo before calling _navModel.SetView. The model's CurrentViewChanged event
 * feeds SetActiveView, which re-raises the button properties. Checklist availability is recomputed
 * whenever the node, module, account navigation or tutorial state changes.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.CommonEnums.Common.Editor.Capabilities;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Models;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.AnalyticsServices;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.TopMenu.ViewModels;
using Luminar.UI.Interfaces;
using Prism.Commands;
using Prism.Events;
using System;

namespace Luminar.UI.ViewModels.RightPanel
{
    /// <summary>
    /// Represents the right side menu view model, handling the state and behavior of the right panel.
    /// </summary>
    public class RightSideMenuViewModel : ObservableItem
    {
        private readonly IRightPanelNavigationModel _navModel;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IToolsFiltersTabStateNotifier _toolsFiltersTabStateNotifier;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseChecker _licenseChecker;

        private object _currentSubView;
        private bool _isPanelVisible;
        private bool _hasEdits;
        private bool _isPluginMode;
        /// <summary>
        /// Holds the last node from SelectedNodeModelChanged. It is null until that event arrives,
        /// and IsNodeBlockingDevelopSwitch treats null as blocking.
        /// </summary>
        private CatalogNodeModel _currentNode;
        /// <summary>
        /// Holds the last selected image. When it is null, OnSelectedImageChanged disables the
        /// develop switch.
        /// </summary>
        private IDAMImageModel _selectedModel;
        /// <summary>
        /// Both switch flags start true, so tabs can be used before any event has adjusted them.
        /// </summary>
        private bool _isPanelSwitchEnabled = true;
        private bool _isDevelopSwitchEnabled = true;
        private bool _isNeedToUpgrade;
        private bool _isGuidedTutorialActive;

        private DelegateCommand _openUgradeCommand;

        /// <summary>
        /// Gets or sets the help menu view model.
        /// </summary>
        public HelpMenuViewModel HelpMenuViewModel { get; set; }

        public IGamificationChecklistViewModel GamificationChecklistViewModel { get; }

        /// <summary>
        /// Gets or sets the current subview displayed in the right panel.
        /// </summary>
        public object CurrentSubView
        {
            get => _currentSubView;
            set
            {
                // SetProperty returns true only when the reference actually changes. The Is*Active
                // and CurrentPanelName properties are computed from CurrentSubView, so they are
                // re-announced only at that point.
                if (SetProperty(ref _currentSubView, value))
                {
                    RefreshButtonStates();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the panel is visible.
        /// </summary>
        public bool IsPanelVisible
        {
            get => _isPanelVisible;
            set => SetProperty(ref _isPanelVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether edits have been made.
        /// </summary>
        public bool HasEdits
        {
            get => _hasEdits;
            set => SetProperty(ref _hasEdits, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the plugin mode is active.
        /// </summary>
        public bool IsPluginMode
        {
            get => _isPluginMode;
            set => SetProperty(ref _isPluginMode, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether panel switching is enabled.
        /// </summary>
        public bool IsPanelSwitchEnabled
        {
            get => _isPanelSwitchEnabled;
            set => SetProperty(ref _isPanelSwitchEnabled, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether development switching is enabled.
        /// </summary>
        public bool IsDevelopSwitchEnabled
        {
            get => _isDevelopSwitchEnabled;
            set => SetProperty(ref _isDevelopSwitchEnabled, value);
        }

        public bool IsNeedToUpgrade
        {
            get => _isNeedToUpgrade;
            set => SetProperty(ref _isNeedToUpgrade, value);
        }

        /// <summary>
        /// Gets the command to switch the panel view.
        /// </summary>
        public DelegateCommand<NavigationToViewRightPanelEnum?> SwitchPanelCommand { get; }

        public DelegateCommand OpenUgradeCommand
        {
            // The command is created on first read and cached in the field.
            get => _openUgradeCommand ?? (_openUgradeCommand = new DelegateCommand(OpenUpgradeCommandExecute));
        }

        #region Button States

        /// <summary>
        /// Gets a value indicating whether the presets button is active.
        /// </summary>
        public bool IsPresetsActive => CurrentSubView is IView view &&
                                       view.DataContext is IRightPanelTab rightPanelTab &&
                                       rightPanelTab.TabType == NavigationToViewRightPanelEnum.Presets;

        /// <summary>
        /// Gets a value indicating whether the edits button is active.
        /// </summary>
        public bool IsEditsActive => CurrentSubView is IView view &&
                                       view.DataContext is IRightPanelTab rightPanelTab &&
                                       rightPanelTab.TabType == NavigationToViewRightPanelEnum.Develop;

        /// <summary>
        /// Gets a value indicating whether the tools button is active.
        /// </summary>
        public bool IsToolsActive => CurrentSubView is IView view &&
                                       view.DataContext is IRightPanelTab rightPanelTab &&
                                       rightPanelTab.TabType == NavigationToViewRightPanelEnum.ToolsFilters;

        /// <summary>
        /// Gets a value indicating whether the info button is active.
        /// </summary>
        public bool IsInfoActive => CurrentSubView is IView view &&
                                     view.DataContext is IRightPanelTab rightPanelTab &&
                                     rightPanelTab.TabType == NavigationToViewRightPanelEnum.Info;

        /// <summary>
        /// Gets a value indicating whether the extra panels button is active.
        /// </summary>
        public bool IsExtraActive => CurrentSubView is IView view &&
                                     view.DataContext is IRightPanelTab rightPanelTab &&
                                     rightPanelTab.TabType == NavigationToViewRightPanelEnum.Extra;

        /// <summary>
        /// Recomputed on every read; bindings learn of changes only through RefreshButtonStates.
        /// </summary>
        public string CurrentPanelName => GetCurrentPanelName();

        #endregion

        public RightSideMenuViewModel(
            IRightPanelNavigationModel navModel,
            IApplicationInfo applicationInfo,
            IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier,
            IEventAggregator eventAggregator,
            IPluginHelper pluginHelper,
            ILicenseChecker licenseChecker,
            IGamificationChecklistViewModel gamificationChecklistViewModel)
        {
            _navModel = navModel;
            _applicationInfo = applicationInfo;
            _toolsFiltersTabStateNotifier = toolsFiltersTabStateNotifier;
            _eventAggregator = eventAggregator;
            _licenseChecker = licenseChecker;
            GamificationChecklistViewModel = gamificationChecklistViewModel;

            HelpMenuViewModel = new HelpMenuViewModel(_applicationInfo);
            SwitchPanelCommand = new DelegateCommand<NavigationToViewRightPanelEnum?>(ExecuteSwitchPanel);


            _navModel.CurrentViewChanged += OnRightPanelCurrentViewChanged;
            _toolsFiltersTabStateNotifier.HasEditsChanged += OnHasEditsChanged;
            _navModel.IsSwitchEnabledChanged += OnSwitchEnabledChanged;
            _licenseChecker.UserChanged += OnUserChanged;

            // Starting values are read directly from their sources, because the change events
            // above only report later changes.
            IsPanelSwitchEnabled = _navModel.IsSwitchEnabled;
            IsPluginMode = pluginHelper.IsPluginMode;
            IsNeedToUpgrade = IsShowUpgradeButton();

            // Subscribe to events
            _eventAggregator.GetEvent<SelectedImageModelChanged>()
                       .Subscribe(OnSelectedImageChanged, ThreadOption.UIThread, true);

            _eventAggregator.GetEvent<SelectedNodeModelChanged>()
                            .Subscribe(OnSelectedNodeChanged, ThreadOption.UIThread, true);

            // Unlike the selection, plugin, tutorial and switch-request events, module and account
            // navigation are subscribed with weak references.
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnModuleChanged, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<PluginExtensionVisibilityChanged>()
                .Subscribe(OnPluginExtensionChanged, ThreadOption.UIThread, true);

            _eventAggregator.GetEvent<NavigationToAccountModuleEvent>().Subscribe(OnNavigationToAccountModule, ThreadOption.UIThread, false);

            _eventAggregator.GetEvent<GuidedTutorialActiveChanged>()
                .Subscribe(OnGuidedTutorialActiveChanged, ThreadOption.UIThread, true);
            _eventAggregator.GetEvent<SwitchRightPanelRequestedEvent>()
                .Subscribe(OnSwitchRightPanelRequested, ThreadOption.UIThread, true);

            // At construction _currentNode is still null, so the checklist and editing navigation
            // are both reported unavailable until a node is selected.
            UpdateGamificationChecklistAvailability();
        }

        /// <summary>
        /// The button shows only outside the Chinese version and only for non-freemium users who
        /// are on Lite or need an upgrade. For example, IsFreemium false with IsLiteVersion true
        /// gives true, while IsFreemium true gives false whatever the other flags are.
        /// </summary>
        private bool IsShowUpgradeButton() => _applicationInfo.IsChineseVersion == false &&
                                              _licenseChecker.IsFreemium == false &&
                                              (_licenseChecker.IsLiteVersion || _licenseChecker.IsNeedUpgrade);

        /// <summary>
        /// The string argument is ignored; the license flags are simply read again.
        /// </summary>
        private void OnUserChanged(string d)
        {
            IsNeedToUpgrade = IsShowUpgradeButton();
        }

        private void OnPluginExtensionChanged(PluginExtensionVisibilityArgs args)
        {
            // Any extension type other than Filters turns the develop switch off. This value stays
            // until the next node or image selection recomputes it.
            IsDevelopSwitchEnabled = args.ExtensionType == ExtensionType.Filters;
        }

        private void OnRightPanelCurrentViewChanged(IView view)
        {
            SetActiveView(view);
        }

        /// <summary>
        /// Updates the active view in the right panel.
        /// </summary>
        /// <param name="currentView">The current view.</param>
        public void UpdateActiveView(IView currentView)
        {
            SetActiveView(currentView);
        }

        /// <summary>
        /// A view with a null DataContext counts as no view. In that case the panel is hidden,
        /// every Is*Active reads false and CurrentPanelName is empty.
        /// </summary>
        private void SetActiveView(IView view)
        {
            bool isNotNull = view != null && view.DataContext != null;
            CurrentSubView = isNotNull ? view : null;
            IsPanelVisible = CurrentSubView != null;
        }

        /// <summary>
        /// Executes the switch panel command.
        /// </summary>
        /// <param name="targetView">The target view to switch to.</param>
        private void ExecuteSwitchPanel(NavigationToViewRightPanelEnum? targetView)
        {
            // A null command parameter, or a switch that is currently blocked, is ignored without
            // feedback.
            if (targetView == null || CanSwitchTo(targetView.Value) == false)
            {
                return;
            }

            // Toggle: if clicking the same panel button, close it (set to None)
            var newView = _navModel.IsCurrentMode(targetView.Value)
                ? NavigationToViewRightPanelEnum.None
                : targetView.Value;

            // Example: with Develop shown, targeting Develop sets None and sends no analytics.
            // With Develop shown, targeting Info sets Info and reports Info.
            _navModel.SetView(newView);

            // Send analytics for right panel navigation if not closed
            if (newView == targetView.Value)
            {
                SendRightSidebarAnalytics(targetView.Value);
            }
        }

        private static void SendRightSidebarAnalytics(NavigationToViewRightPanelEnum view)
        {
            // This is reached when the command targets None while the panel is already closed,
            // because the toggle then yields None again, which equals the target.
            if (view == NavigationToViewRightPanelEnum.None)
            {
                return;
            }

            Analytics.Send(
                AnalyticsEventsEnum.RightSidebar,
                view.GetDescription());
        }

        private bool CanSwitchTo(NavigationToViewRightPanelEnum targetView)
        {
            // Switching needs the global switch flag. While the develop switch is off, only tabs
            // outside the Presets, Develop and ToolsFilters group, such as Info or Extra, stay
            // reachable.
            return IsPanelSwitchEnabled
                && (IsDevelopSwitchEnabled || IsDevelopOrPresetsView(targetView) == false);
        }

        /// <summary>
        /// Unlike the command, an external request never toggles and sends no analytics: if the
        /// target is already shown, nothing changes.
        /// </summary>
        private void OnSwitchRightPanelRequested(NavigationToViewRightPanelEnum targetView)
        {
            if (CanSwitchTo(targetView) == false)
            {
                return;
            }

            if (_navModel.IsCurrentMode(targetView) == false)
            {
                _navModel.SetView(targetView);
            }
        }

        /// <summary>
        /// ToolsFilters is included alongside Presets and Develop, so all three are gated by the
        /// develop switch.
        /// </summary>
        private static bool IsDevelopOrPresetsView(NavigationToViewRightPanelEnum view)
        {
            return view == NavigationToViewRightPanelEnum.Presets
                || view == NavigationToViewRightPanelEnum.Develop
                || view == NavigationToViewRightPanelEnum.ToolsFilters;
        }

        private void OnSwitchEnabledChanged(bool isEnabled)
        {
            IsPanelSwitchEnabled = isEnabled;
        }

        /// <summary>
        /// Refreshes the button states by raising property changed events.
        /// </summary>
        private void RefreshButtonStates()
        {
            // These computed properties have no backing field, so their change notifications must
            // be raised by hand whenever CurrentSubView changes.
            RaisePropertyChanged(nameof(IsPresetsActive));
            RaisePropertyChanged(nameof(IsToolsActive));
            RaisePropertyChanged(nameof(IsEditsActive));
            RaisePropertyChanged(nameof(IsInfoActive));
            RaisePropertyChanged(nameof(IsExtraActive));
            RaisePropertyChanged(nameof(CurrentPanelName));
        }

        private void OnHasEditsChanged(bool hasEdits)
        {
            HasEdits = hasEdits;
        }

        private void OnSelectedNodeChanged(CatalogNodeModel node)
        {
            _currentNode = node;
            // Develop availability is recomputed with the new node but with whichever image was
            // selected before.
            IsDevelopSwitchEnabled = IsDevelopSwitchAvailable();

            // Marketplace section does not support the right panel — close the panel and disable switching
            bool isMarketplace = node is MarketplaceSectionNodeModel;
            // A marketplace section forces the panel closed, and is only closed if something is
            // currently open.
            if (isMarketplace && _navModel.IsCurrentMode(NavigationToViewRightPanelEnum.None) == false)
            {
                _navModel.SetView(NavigationToViewRightPanelEnum.None);
            }

            // This runs on every node change, so selecting any non-marketplace node turns
            // switching back on in the model.
            _navModel.SetSwitchEnabled(!isMarketplace);

            UpdateGamificationChecklistAvailability();
        }

        private void OnSelectedImageChanged(SelectedImageChangedParameters parameters)
        {
            _selectedModel = parameters.SelectedModel;
            // When no image is selected, the null-coalescing fallback means no edits are reported.
            HasEdits = _selectedModel?.GetImageWasEdited() ?? false;
            // In addition to IsDevelopSwitchAvailable, an image must be selected. This holds even
            // in plugin mode, where IsDevelopSwitchAvailable alone would return true.
            IsDevelopSwitchEnabled = IsDevelopSwitchAvailable() && _selectedModel != null;
        }

        private void OnModuleChanged(NavigationToViewEnum d)
        {
            UpdateGamificationChecklistAvailability();
        }

        private void OnNavigationToAccountModule(NavigationToAccountViewEnum d)
        {
            UpdateGamificationChecklistAvailability();
        }

        public bool IsGuidedTutorialActive
        {
            get => _isGuidedTutorialActive;
            private set => SetProperty(ref _isGuidedTutorialActive, value);
        }

        private void OnGuidedTutorialActiveChanged(bool isActive)
        {
            IsGuidedTutorialActive = isActive;
            UpdateGamificationChecklistAvailability();
        }

        private void UpdateGamificationChecklistAvailability()
        {
            bool isMyFavorites = NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.MyFavoritesModeDAM);
            bool isCollaborationShared = NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.CollaborationSharedWithMe);
            bool isCollaborationByMe = NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.CollaborationShared);

            // The checklist needs a selected node and is suppressed during the tutorial, in plugin
            // mode, in account mode, in generative modules, and in the favorites or either
            // collaboration module.
            bool canShowChecklist = _currentNode != null
                                    && IsGuidedTutorialActive == false
                                    && IsPluginMode == false
                                    && AccountNavigationManager.Instance.IsAccountMode() == false
                                    && NavigationManager.Instance.IsCurrentModuleGenerative() == false
                                    && isMyFavorites == false
                                    && isCollaborationShared == false
                                    && isCollaborationByMe == false;

            bool isEditorInDevelopView = NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.DevelopMode);
            // Editing navigation additionally needs a node that does not block develop, and either
            // the develop module or a module other than marketplace.
            bool canShowEditingNavigation = canShowChecklist
                                              && IsNodeBlockingDevelopSwitch() == false
                                              && (isEditorInDevelopView || NavigationManager.Instance.IsModuleMarketplace() == false);

            // The second argument is true exactly when one of the favorites or collaboration
            // modules is current, even though the checklist is reported unavailable in that case.
            GamificationChecklistViewModel?.SetChecklistAvailable(canShowChecklist, isMyFavorites || isCollaborationShared || isCollaborationByMe);
            GamificationChecklistViewModel?.SetEditingNavigationAvailable(canShowEditingNavigation);
        }

        private void OpenUpgradeCommandExecute()
        {
            _eventAggregator.GetEvent<ShowUpgradeShop>()
                .Publish(UtmEventsEnum.RightMenu);
            Analytics.Send(AnalyticsEventsEnum.ImportNow, "Right Sidebar Bottom");
        }

        private bool IsDevelopSwitchAvailable()
        {
            // A video or lost image blocks the develop switch outright, even in plugin mode.
            if ((_selectedModel?.IsVideo ?? false) || (_selectedModel?.IsLost ?? false))
            {
                return false;
            }

            // Because && binds tighter than ||, this reads as (not blocked and node has images) or
            // plugin mode. A null node counts as blocked, so the && short-circuits and the node's
            // image checks are never called on null.
            return !IsNodeBlockingDevelopSwitch() && (_currentNode.HasVisibleImages() || _currentNode.HasImages()) || IsPluginMode;
        }

        private bool IsNodeBlockingDevelopSwitch()
        {
            // A node blocks develop when it is null, when it is a trash or Luminar Mobile smart
            // filter, or when its type is PresetFilter.
            return _currentNode == null
                   || _currentNode is SmartFilterNodeModel { IsTrash: true }
                       or SmartFilterNodeModel { IsLuminarMobile: true }
                   || _currentNode.NodeType == NodeTypeEnum.PresetFilter;
        }

        /// <summary>
        /// Gets the current panel name as a string.
        /// </summary>
        /// <returns>The name of the current panel.</returns>
        private string GetCurrentPanelName()
        {
            // Presets, Extra and no tab all produce an empty name.
            if (CurrentSubView is IView { DataContext: IRightPanelTab rightPanelTab })
            {
                return rightPanelTab.TabType switch
                {
                    NavigationToViewRightPanelEnum.ToolsFilters => "Tools".Translate(),
                    NavigationToViewRightPanelEnum.Develop => "Edits".Translate(),
                    NavigationToViewRightPanelEnum.Info => "Info".Translate(),
                    _ => string.Empty
                };
            }

            return string.Empty;
        }
    }
}
