/*
 * Hosts the presets panel as a tabbed frame of template tabs, with a back stack of visited tabs
 * and a back title taken from the top of that stack. It keeps the selected template in
 * INewTemplateStorage in step with the image composer. Selection is cleared when the view is left,
 * when the composer is cleaned, when an edit is removed from the current layer, and when the
 * template notifier reports a change. Preset undo/redo events reselect the template whose Guid
 * matches the PresetInfo and restore its amount. It also exposes freemium state, refreshing the
 * remaining TemplatesThree attempts on navigation and whenever the helper reports a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Core.Events;
using Common.Core.Interfaces.Tutorial.ToolTips;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Events.UndoRedoEvents;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Exceptions;
using Common.Infrastructure.Images;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.Filters.Tabs.Buttons;
using Luminar.Libraries.Core.Misc;
using Luminar.Filters.Tabs;
using Luminar5.UI.ViewModels.DiscoveryEvents;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar.DAM.Library.Interfaces;
using Common.Infrastructure.ImageProcessing;
using Common.ImageProcessing.Base.Edits;
using Luminar5.UI.RightPanel.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Navigation;
using Luminar5.Core.Templates.Storages;
using Luminar5.Core.Templates.UserTemplates.Metadata;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Settings.FeaturesDiscoverability;
using Common.Settings.Freemium;
using Prism.Commands;
using Prism.Events;
using DocumentEvents = Common.Core.Events.DocumentEvents;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
	public class PresetsTabViewModel : TabbedFrameViewModel<ITemplatesTabViewModel>, INavigationItem
	{
		/// <summary>
		/// Built once by the buttons factory. The first button's tab becomes _defaultTab, which
		/// decides whether the back button shows.
		/// </summary>
		private readonly List<ITabButton<ITemplatesTabViewModel>> _tabButtons;

		private readonly IDispatcher _uiDispatcher;

		private readonly IEventAggregator _eventAggregator;

		private readonly ITemplatesViewModelsFactory _factory;

		private readonly MainContainer _mainContainer;

		private readonly ITemplatesTabNavigator _tabNavigator;

		private readonly IExtensionsManager _extensionsManager;

		private readonly INewTemplateStorage _templateStorage;

		private readonly ITemplatesTabViewModel _defaultTab;

		private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;

		private bool _isEnabled;

		/// <summary>
		/// Backs RemainingAttemptsCount and only ever holds the count for
		/// FreemiumFeatures.TemplatesThree.
		/// </summary>
		private int _remainingAttemptsCount;

		private DelegateCommand _upgradeCommand;

		protected override NavigationToViewRightPanelEnum PanelMode { get; } = NavigationToViewRightPanelEnum.RetouchTools;

		public bool IsSelected { get; set; }

		/// <summary>
		/// Computed on each read from the back stack, so callers must raise a change for BackTitle
		/// whenever the stack changes.
		/// </summary>
		public override string BackTitle => SetBackTitle();

		/// <summary>
		/// Compares by reference to the first button's tab instance, so the button is hidden only
		/// on that exact tab.
		/// </summary>
		public override bool IsBackButtonVisible => !IsDefaultTab();

		public bool IsEnabled
		{
			get => _isEnabled;
			set => SetProperty(ref _isEnabled, value);
		}

		public bool IsFreemium => _freemiumFeatureHelper.IsFreemium;

		/// <summary>
		/// False when no model is selected in the main container.
		/// </summary>
		public bool IsTutorialPhoto => _mainContainer.SelectedModel?.IsImageTutorial ?? false;

		public int RemainingAttemptsCount
		{
			get => _remainingAttemptsCount;
			set => SetProperty(ref _remainingAttemptsCount, value);
		}

		public event Action<bool> VisibilityChanged;

		/// <summary>
		/// Created lazily on first access and reused afterwards.
		/// </summary>
		public DelegateCommand UpgradeCommand => _upgradeCommand ?? (_upgradeCommand = new DelegateCommand(UpgradeCommandExecute));

		public PresetsTabViewModel(IDispatcher uiDispatcher, IEventAggregator eventAggregator,
			ITemplatesViewModelsFactory factory, ITemplatesTabNavigator tabNavigator, MainContainer mainContainer,
			IImageComposerStorage composerStorage, ITemplatesButtonsFactory buttonsFactory,
			IExtensionsManager extensionsManager, INewTemplateStorage templateStorage, ILicenseChecker licenseChecker,
			ITemplateNotifier templateNotifier, IFreemiumFeatureHelper freemiumFeatureHelper)
			: base(uiDispatcher, tabNavigator, composerStorage)
		{
			_tabButtons = buttonsFactory.CrateTabButtons();
			_uiDispatcher = uiDispatcher;
			_eventAggregator = eventAggregator;
			// Every aggregator subscription uses ThreadOption.UIThread, so these handlers can set
			// bound properties directly.
			eventAggregator.GetEvent<NavigationToTemplates>().Subscribe(SetUserTab, ThreadOption.UIThread);
			eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Subscribe(OnNavigateToModule, ThreadOption.UIThread);
			eventAggregator.GetEvent<DocumentEvents.EditingEnabledChanged>().Subscribe(OnEditingEnabledChanged, ThreadOption.UIThread);
			eventAggregator.GetEvent<PresetUndoRedoExecute>().Subscribe(OnUndoRedoExecuted, ThreadOption.UIThread);
			eventAggregator.GetEvent<ResetAdjustmentsUndoRedoExecute>().Subscribe(OnResetAdjustments, ThreadOption.UIThread);
			_factory = factory;
			_mainContainer = mainContainer;
			_tabNavigator = tabNavigator;
			_extensionsManager = extensionsManager;
			_templateStorage = templateStorage;
			templateNotifier.SelectionChanged += OnSelectionChanged;
			// The null-conditional only guards a null list. On an empty list, First throws
			// InvalidOperationException.
			_defaultTab = _tabButtons?.First()?.GetTab();
			composerStorage.CurrentLayerChanged += OnCurrentLayerChanged;
			composerStorage.ComposerCleaning += OnComposerCleaning;
			composerStorage.ComposerInit += OnComposerInit;
			_freemiumFeatureHelper = freemiumFeatureHelper;
			licenseChecker.UserChanged += OnUserChanged;
			// IsEnabled starts true only if a composer already exists. After that,
			// EditingEnabledChanged events drive it.
			CachePreviousState();
			IsEnabled = composerStorage.CurrentImageComposer != null;
		}

		public override void OnNavigateFrom()
		{
			base.OnNavigateFrom();
			RemoveCurrentSelection();
		}

		public override void OnNavigateTo()
		{
			base.OnNavigateTo();
			_eventAggregator.GetEvent<ZoomEnabled>().Publish(true);
			_freemiumFeatureHelper.AttemptsCountChanged += OnAttemptsCountChanged;
			_freemiumFeatureHelper.UpdateFreemiumInfoForUser += OnUpdateFreemiumInfoForUser;
			RaisePropertyChanged(nameof(IsFreemium));
			RaisePropertyChanged(nameof(IsTutorialPhoto));
			// Read once here as a starting value; OnAttemptsCountChanged only updates it when the
			// helper raises a change.
			RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumFeatures.TemplatesThree);
		}

		private void OnUndoRedoExecuted(PresetInfo presetInfo)
		{
			ChangePresetSelection(presetInfo);
		}

		private void OnResetAdjustments(PresetInfo presetInfo)
		{
			// Before reselecting, the currently selected template's preview is reset to
			// MiplDefaultAmount for the current image.
			_templateStorage.GetAllTemplates().FirstOrDefault(t => t.IsSelected)?.UpdatePreviewAmount(_composerStorage.CurrentImageComposer?.ImageGuid, CancellationToken.None, BaseTemplateViewModel.MiplDefaultAmount);
			ChangePresetSelection(presetInfo);
		}

		private void ChangePresetSelection(PresetInfo presetInfo)
		{
			// Uuid matching ignores case. If nothing matches, for example after undoing back to a
			// state with no preset, the selection is cleared instead.
			var template = _templateStorage.GetAllTemplates().FirstOrDefault(t => t.Guid.Equals(presetInfo.Uuid, StringComparison.OrdinalIgnoreCase));
			if (template != null)
			{
				// Clears the old selection only when switching, so at most one template stays
				// selected. The amount from the state is applied in both cases.
				if (!template.IsSelected)
				{
					RemoveCurrentSelection();
					template.IsSelected = true;
				}

				template.SetAmountFromState(presetInfo.Amount);
			}
			else
			{
				RemoveCurrentSelection();
			}
		}

		protected override void BackCommandExecute()
		{
			// Pops only when the stack is non-empty, because popping an empty Stack throws.
			if (BackStack.Count > 0)
			{
				BackStack.Pop();
				RaisePropertyChanged(nameof(BackTitle));
			}

			RaisePropertyChanged(nameof(IsBackButtonVisible));

			base.BackCommandExecute();
		}

		protected override void OnNavigated(ITemplatesTabViewModel content)
		{
			// Pushes the tab being left unless it is the same tab, so re-navigating to the current
			// tab adds no duplicate back entry.
			if (CurrentTab != null && CurrentTab != content)
			{
				BackStack.Push(CurrentTab);
			}

			base.OnNavigated(content);
			RaisePropertyChanged(nameof(BackTitle));
			RaisePropertyChanged(nameof(IsBackButtonVisible));
		}

		private string SetBackTitle()
		{
			// For example, opening a collection from the default tab pushes the default tab, so
			// the title becomes its translated title. With an empty stack the title falls back to
			// the translated "Presets".
			return BackStack.Count > 0 ? BackStack.Peek().Title.Translate() : "Presets".Translate();
		}

		protected override void SetFirstTab()
		{
			// Keeps an existing tab when the frame re-initialises, so the user's position
			// survives.
			if (CurrentTab == null)
			{
				base.SetFirstTab();
			}
		}

		private void SubscribeToLayerEvents(ILayerModel layer)
		{
			if (layer != null)
			{
				layer.EditRemoved += OnEditRemoved;
			}
		}

		private void UnsubscribeFromLayerEvents(ILayerModel layer)
		{
			if (layer != null)
			{
				layer.EditRemoved -= OnEditRemoved;
			}
		}

		private void OnComposerInit(bool _)
		{
			// The bool argument is ignored. Hooks the new composer's current layer and caches its
			// starting state.
			SubscribeToLayerEvents(_composerStorage.CurrentImageComposer?.CurrentLayer);
			CachePreviousState();
		}

		private void OnComposerCleaning(Common.Infrastructure.ImageProcessing.Composer.IImageComposer composer)
		{
			UnsubscribeFromLayerEvents(composer?.CurrentLayer);
			// Unhooks the layer of the composer being cleaned, then queues the selection clear on
			// the UI dispatcher instead of running it inline.
			_uiDispatcher.BeginInvoke(RemoveCurrentSelection);
		}

		private void OnCurrentLayerChanged(CurrentLayerChangedEventArgs args)
		{
			// Moves the EditRemoved hook so that only removals on the current layer clear the
			// selection. Null layers are skipped by both helpers.
			UnsubscribeFromLayerEvents(args.PreviousLayer);
			SubscribeToLayerEvents(args.CurrentLayer);
		}

		private void OnSelectionChanged(INewTemplateModel model)
		{
			RemoveCurrentSelection();
		}

		private void OnEditRemoved()
		{
			_uiDispatcher.BeginInvoke(RemoveCurrentSelection);
		}

		private void SetUserTab()
		{
			var userCollection = _factory.GetUserCollection();
			_tabNavigator.Navigate(userCollection);
		}

		private void RemoveCurrentSelection()
		{
			// Clears only the first selected template it finds, which relies on the
			// single-selection rule kept by ChangePresetSelection.
			var currentTemplateModel = _templateStorage.GetAllTemplates().FirstOrDefault(pm => pm.IsSelected);
			if (currentTemplateModel != null)
			{
				currentTemplateModel.IsSelected = false;
			}
		}

		protected override List<ITabButton<ITemplatesTabViewModel>> GetTabButtons()
		{
			return _tabButtons;
		}

		protected override void OnFrameContentChanged()
		{
			base.OnFrameContentChanged();
			// When the frame shows a templates tab with a selected template, that template's
			// amount is synced to the composer's preset amount. With no composer or no preset
			// amount, it is reset to 100 and its text becomes "100".
			if (MainFrame?.Content is BaseTemplatesTab baseTemplatesTab)
			{
				var baseTemplateViewModel = baseTemplatesTab.GetSelectedTemplate();
				if (baseTemplateViewModel != null)
				{
					var presetAmount = _composerStorage.CurrentImageComposer?.GetPresetAmount();
					if (presetAmount != null)
					{
						baseTemplateViewModel.OnAmountChanged(presetAmount.Value);
					}
					else
					{
						baseTemplateViewModel.Amount = 100;
						baseTemplateViewModel.ValueAmountStr = baseTemplateViewModel.Amount.ToString();
					}
				}
			}

			RaisePropertyChanged(nameof(IsBackButtonVisible));
		}

		public void OnNavigateToModule(NavigationToViewRightPanelEnum navigation)
		{
			// Only navigation to RetouchTools, the same value as PanelMode, caches the composer
			// state.
			if (navigation == NavigationToViewRightPanelEnum.RetouchTools)
			{
				CachePreviousState();
			}
		}

		private void CachePreviousState()
		{
			_composerStorage.CurrentImageComposer?.CacheCurrentState();
		}

		protected override bool NeedClearBackEntries(ITemplatesTabViewModel oldTab, ITemplatesTabViewModel newTab)
		{
			// Back entries are cleared only when the tab Type changes. Two null tabs compare
			// equal, so nothing is cleared.
			return oldTab?.Type != newTab?.Type;
		}

		private bool IsDefaultTab()
		{
			return CurrentTab == _defaultTab;
		}

		private void OnUserChanged(string userName)
		{
			// A user change reloads the templates and re-evaluates IsFreemium.
			_extensionsManager.RaiseUpdateTemplates();
			RaisePropertyChanged(nameof(IsFreemium));
		}

		private void OnEditingEnabledChanged(bool isEnabled)
		{
			IsEnabled = isEnabled;
		}

		private void UpgradeCommandExecute()
		{
			_freemiumFeatureHelper.ShowUpgrade();
		}

		private void OnAttemptsCountChanged(FreemiumFeatures features)
		{
			// Changes to other freemium features are ignored.
			if (features == FreemiumFeatures.TemplatesThree)
			{
				RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumFeatures.TemplatesThree);
			}
		}

		private void OnUpdateFreemiumInfoForUser()
		{
			RaisePropertyChanged(nameof(IsFreemium));
			RaisePropertyChanged(nameof(IsTutorialPhoto));
			// Reuses the change handler to re-read the TemplatesThree count.
			OnAttemptsCountChanged(FreemiumFeatures.TemplatesThree);
		}
	}
}
