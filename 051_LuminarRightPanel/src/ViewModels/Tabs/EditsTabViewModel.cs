/*
 * Keeps the edits tab's two view lists, raw and non-raw edit views, in step with the current
 * layer's edit models and with which of them is current. Composer, layer and filter-availability
 * events lead to InitEdits, which resubscribes to the current layer, and then to a full rebuild
 * (ReinitList, InitViewModel) or to the incremental diff in OnEditsUpdates, both fed by
 * GetEditsModels through the filters factory. ValidateCurrentEdit then sets each view's active
 * state and which view expands, from the model's current edit. Most list work is queued on the
 * dispatcher, and _isEditsTabMode, set only after a build, keeps list rebuilds off while the tab
 * is not shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Instruments;
using Common.Infrastructure.Constants;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.ImageComposerEvents;
using Common.Infrastructure.Events.UpdateEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Tabs;
using Common.Localizer.Helpers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Tabs.Legacy;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Models;
using Common.Infrastructure.Tools;
using Common.Infrastructure.Tools.Favorites;
using Common.Settings;
using Common.Settings.Interfaces;
using Common.Web;
using Common.Web.Licensing;
using Luminar.Filters.Interfaces;
using Prism.Commands;
using Prism.Events;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Services;

#pragma warning disable 67

namespace Luminar.RightPanel.ViewModels.Tabs
{
#pragma warning disable S3881 // "IDisposable" should be implemented correctly
    public class EditsTabViewModel : BaseEditTabViewModel
#pragma warning restore S3881 // "IDisposable" should be implemented correctly
    {
        /// <summary>
        /// Raised with whether the layer now has edits: from the model count in OnEditsChanged,
        /// from NonRawEdits in OnEditsUpdates, and always false once the composer is being cleaned.
        /// </summary>
        public event Action<bool> EditsChanged;
        private readonly IEventAggregator _eventAggregator;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IImageComposerStorage _imageComposerStorage;
        private readonly ICommonSettings _commonSettings;
        private readonly IInstrumentCollapser _instrumentCollapser;
        private readonly IDispatcher _dispatcher;
        private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;
        private readonly IImageOperationManager _historyService;
        private readonly IHistoryNavigator _historyNavigator;
        private readonly ILicenseChecker _licenseChecker;
        private DelegateCommand _closeHintCommand;
        /// <summary>
        /// The four texts are lookup keys: the public properties below pass them through Translate
        /// on every read.
        /// </summary>
        private readonly string _hintText = "Select tool to modify previous step.";
        private readonly string _lockedExtensionsHintText = "Edits contain Pro Extensions";
        private readonly string _removeEditsButtonText = "Discard Edits";
        private readonly string _noEditsButtonText = "No Edits";
        /// <summary>
        /// The view last seen expanded or expanding, kept by IsCurrentEditExist and
        /// IsCurrentRawEditExist so a later check still counts it as current once it has collapsed;
        /// cleared on each navigation to the tab.
        /// </summary>
        private IEditFilterView _lastCurrentFilterView;
        /// <summary>
        /// One-shot request to expand the current edit's view; ExpandCurrentNonRawFilterAsync and
        /// ExpandCurrentRawFilterAsync consume and reset it, and while it is set
        /// ValidateCurrentEdit does not fall back to expanding the first view.
        /// </summary>
        private bool _shouldExpandCurrentFilter;
        /// <summary>
        /// True only after InitViewModel has run from OnNavigateTo; it gates ReinitList and picks
        /// the incremental path in OnEditsUpdates.
        /// </summary>
        private bool _isEditsTabMode;
        private DelegateCommand _closeProExtensionsHintCommand;
        private DelegateCommand _removeEditsCommand;
        private DelegateCommand _unlockExtensionsCommand;
        private readonly IToolsFiltersTabStateReporter _tabStateReporter;
        /// <summary>
        /// Both lists are created as RangeObservableCollection so InitViewModel can add all views
        /// with AddRange.
        /// </summary>
        public SortedObservableCollection<IEditFilterView> RawEdits { get; }
            = new RangeObservableCollection<IEditFilterView>();
        public SortedObservableCollection<IEditFilterView> NonRawEdits { get; }
            = new RangeObservableCollection<IEditFilterView>();
        /// <summary>
        /// Set while OnEditsUpdates diffs the list, so that ValidateCurrentEdit calls raised in
        /// between (for example by AnimationFinished during a collapse) return at once.
        /// </summary>
        bool _inUndoRedoProgress = false;

        public bool HasAnyEdits => NonRawEdits.Any() || RawEdits.Any();

        /// <summary>
        /// Only non-raw views count here; raw views alone give false.
        /// </summary>
        public bool HasAnyActiveEdits => NonRawEdits.Any(x => x.IsActive);

        /// <summary>
        /// The two hints exclude each other: the history hint shows only while the pro extensions
        /// hint is hidden, which it is whenever RawEdits is empty.
        /// </summary>
        public bool IsProExtensionsHintVisible => _commonSettings.VisibilitySettings.ProExtensionsHintVisible
                                                  && RawEdits.Any();

        public bool IsHintVisible => _commonSettings.VisibilitySettings.HistoryHintVisibility &&
                                     !IsProExtensionsHintVisible;

        public bool IsLockedExtensionsHintVisible => GetIsAnyVisibleLockedEditsExists();

        public string HintText => _hintText.Translate();
        public string LockedExtensionsHintText => _lockedExtensionsHintText.Translate();
        public string RemoveEditsButtonText => _removeEditsButtonText.Translate();
        public string NoEditsButtonText => _noEditsButtonText.Translate();

        public bool IsFreemium => _licenseChecker.IsFreemium;
        public bool IsTutorialPhoto => _imageComposerStorage.CurrentImageComposer?.IsImageTutorial ?? false;

        private readonly IRightPanelStateReporter _rightPanelStateReporter;
        /// <summary>
        /// The commands are created on first read and the same instance is returned afterwards.
        /// </summary>
        public DelegateCommand CloseHintCommand => _closeHintCommand
            ?? (_closeHintCommand = new DelegateCommand(CloseHintCommandExecute));

        public DelegateCommand CloseProExtensionsHintCommand => _closeProExtensionsHintCommand ??
                                                                (_closeProExtensionsHintCommand =
                                                                    new DelegateCommand(
                                                                        CloseProExtensionsHintCommandExecute));

        public DelegateCommand RemoveEditsCommand =>
            _removeEditsCommand ??
            (_removeEditsCommand = new DelegateCommand(RemoveEditsCommandExecute));

        public DelegateCommand UnlockExtensionsCommand =>
            _unlockExtensionsCommand ??
            (_unlockExtensionsCommand = new DelegateCommand(UnlockExtensionsCommandExecute));

        /// <summary>
        /// Subscribes to the composer storage, license checker and filters availability provider
        /// for the life of the instance; layer events are subscribed separately in InitEdits.
        /// </summary>
        public EditsTabViewModel(string name, IEventAggregator eventAggregator, IFiltersFactory filtersFactory,
            IImageComposerStorage imageComposerStorage, ICommonSettings commonSettings,
            IInstrumentCollapser collapser, IToolsFiltersTabStateReporter tabStateReporter,
            IDispatcher dispatcher, IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IRightPanelStateReporter rightPanelStateReporter,
            IHistogramManager histogramManager,
            IImageOperationManager historyService,
            IHistoryNavigator historyNavigator,
            ILicenseChecker licenseChecker)
            : base(imageComposerStorage, name, dispatcher, tabStateReporter, histogramManager, rightPanelStateReporter,
                eventAggregator, ButtonType.Edits)
        {
            _eventAggregator = eventAggregator;
            _filtersFactory = filtersFactory;
            _imageComposerStorage = imageComposerStorage;
            _imageComposerStorage.ComposerInit += OnComposerInit;
            _imageComposerStorage.ComposerReinit += OnComposerReinit;
            _imageComposerStorage.ComposerCleaning += OnComposerCleaning;
            _imageComposerStorage.PresetApplied += OnPresetApplied;
            _commonSettings = commonSettings;
            _instrumentCollapser = collapser;
            _tabStateReporter = tabStateReporter;
            _dispatcher = dispatcher;
            _filtersAvailabilityProvider = filtersAvailabilityProvider;
            _rightPanelStateReporter = rightPanelStateReporter;
            _historyService = historyService;
            _historyNavigator = historyNavigator;
            _licenseChecker = licenseChecker;
            _licenseChecker.UserChanged += OnUserChanged;
            _filtersAvailabilityProvider.NotSupportedFiltersUpdated += OnNotSupportedFiltersUpdated;
        }

        public override void OnNavigateTo()
        {
            // Cleared before the base call so an expanded view from an earlier visit cannot count
            // as current.
            _lastCurrentFilterView = null;
            base.OnNavigateTo();
            // The list is built later on the dispatcher, and the tab-mode flag goes up only after
            // it, so ReinitList ignores events that arrive before the first build.
            _dispatcher.BeginInvoke(() =>
            {
                InitViewModel();
                _isEditsTabMode = true;
            });
        }

        public override void OnNavigateFrom()
        {
            // Clearing uses the default fast-forward, which queues activation of all views and
            // makes the last edit current before the tab leaves.
            _dispatcher.BeginInvoke(() =>
            {
                CleanFiltersList();
                _isEditsTabMode = false;
            });
            base.OnNavigateFrom();
        }

        public override void SetShouldExpandCurrentFilter()
        {
            _shouldExpandCurrentFilter = true;
        }

        private void ReinitList()
        {
            // Outside the tab nothing is rebuilt; OnNavigateTo builds the list afresh when the tab
            // is shown again.
            if (_isEditsTabMode)
            {
                _dispatcher.BeginInvoke(() =>
                {
                    CleanFiltersList();
                    if (_imageComposerStorage.CurrentImageComposer != null) InitViewModel();
                });
            }
        }

        private void InitViewModel()
        {
            // CreateEdits returns an empty list or a sequence; GetEditsModels may yield null, and
            // then an empty list is used instead.
            var editsFilterViews = CreateEdits()?.ToList() ?? new List<IEditFilterView>();
            // Every view, raw or not, reports AnimationFinished to ValidateCurrentEdit, so the
            // active state is checked again after each expand or collapse animation.
            foreach (var tool in editsFilterViews)
                tool.Data.AnimationFinished += ValidateCurrentEdit;
            // Views are split by IsEditRaw while keeping the order from CreateEdits, which is the
            // reverse of the layer's GetEdits order.
            RawEdits.AddRange(editsFilterViews.Where(x => x.IsEditRaw));
            NonRawEdits.AddRange(editsFilterViews.Where(x => !x.IsEditRaw));
            RaisePropertyChanged(nameof(IsProExtensionsHintVisible));
            RaisePropertyChanged(nameof(IsLockedExtensionsHintVisible));
            RaisePropertyChanged(nameof(IsHintVisible));
            // Only non-raw views get the hover handler; CleanFiltersList unsubscribes it from the
            // same set.
            foreach (var edit in NonRawEdits) edit.Hovered += OnEditHovered;
            // Collapses any expanded instrument before ValidateCurrentEdit decides what to expand
            // for the new list.
            _instrumentCollapser.FastCollapseLastExpanded();
            ValidateCurrentEdit();
            _tabStateReporter.RaiseEditsTabLoaded();
            RaisePropertyChanged(nameof(HasAnyEdits));
            RaisePropertyChanged(nameof(HasAnyActiveEdits));
        }

        /// <summary>
        /// Undoes each view's subscriptions and disposes its data when it implements IDisposable,
        /// then empties both lists; isFastForward is false where the layer or composer is being
        /// replaced.
        /// </summary>
        private void CleanFiltersList(bool isFastForward = true)
        {
            foreach (var edit in NonRawEdits)
            {
                edit.Data.AnimationFinished -= ValidateCurrentEdit;
                edit.Hovered -= OnEditHovered;
                (edit.Data as IDisposable)?.Dispose();
            }

            foreach (var edit in RawEdits)
            {
                edit.Data.AnimationFinished -= ValidateCurrentEdit;
                (edit.Data as IDisposable)?.Dispose();
            }

            // FastForward only queues its work on the dispatcher, so it runs after the two Clear
            // calls below.
            if (isFastForward)
                FastForward();

            RawEdits.Clear();
            NonRawEdits.Clear();
        }

        private void OnComposerInit(bool isRaw)
        {
            // With no composer the event does nothing, so neither layer events nor the list
            // change.
            if (_imageComposerStorage.CurrentImageComposer != null)
            {
                InitEdits();
                ReinitList();
                RaisePropertyChanged(nameof(IsTutorialPhoto));
            }
        }

        private void OnComposerReinit()
        {
            InitEdits();
            ReinitList();
        }

        /// <summary>
        /// Layer events are dropped at once, before the queued clear runs, so the old layer cannot
        /// reach the handlers while the list is being emptied.
        /// </summary>
        private void OnComposerCleaning(IImageComposer composer)
        {
            if(composer?.CurrentLayer != null)
                UnsubscribeFromLayerEvents(composer.CurrentLayer);
            _dispatcher.BeginInvoke(() =>
            {
                // No fast-forward here, so the outgoing composer's current edit is left as it is.
                CleanFiltersList(false);
                EditsChanged?.Invoke(false);
            });
        }

        void OnPresetApplied()
        {
            // Raising EditsChanged on the current layer reaches OnEditsChanged through the
            // subscription made in InitEdits.
            ReinitEdits();
        }

        private void ReinitEdits()
        {
            _imageComposerStorage.CurrentImageComposer?.CurrentLayer?.RaiseEditsChanged();
        }

        private void InitEdits()
        {
            var currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            if (currentLayer != null)
            {
                // Unsubscribing first means calling this again for the same layer leaves one
                // handler per event instead of two.
                UnsubscribeFromLayerEvents(currentLayer);
                SubscribeToLayerEvents(currentLayer);
                // Raised after subscribing so OnEditsChanged runs once for the new layer's current
                // edits.
                currentLayer.RaiseEditsChanged();
            }
        }

        private IEnumerable<IEditModel> GetEditsModels()
        {
            // Keeps an edit unless its filter type is not supported in the lite version and it is
            // also reset. Example: an unsupported filter with IsReseted true is dropped, while the
            // same filter with IsReseted false stays and is shown. Returns null when there is no
            // composer, no layer or GetEdits returns null.
            var notSupportedTools = _filtersAvailabilityProvider.NotSupportedLiteVersionFilters.ToList();
            return _imageComposerStorage.CurrentImageComposer?.CurrentLayer?
                .GetEdits()?.Where(x => !notSupportedTools.Contains(x.FilterType) || !x.IsReseted);
        }

        private IEnumerable<IEditFilterView> CreateEdits()
        {
            IEnumerable<IEditFilterView> views = new List<IEditFilterView>();
            var currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            if (currentLayer != null)
            {
                // The factory may return null for a model; those are skipped, and the rest are
                // reversed so the last model in GetEdits order comes first.
                views = GetEditsModels()?
                    .Select(x => _filtersFactory.CreateEdit(x, currentLayer.LayerInfo))
                    .Where(view => view != null)
                    .Reverse();
            }
            return views;
        }

        /// <summary>
        /// True only with a current layer and at least one locked edit whose parameters differ from
        /// the defaults; a locked edit still at defaults shows no hint.
        /// </summary>
        private bool GetIsAnyVisibleLockedEditsExists()
        {
            var currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            var visibleLockedExtensions = false;
            var editModels = GetEditsModels();
            if (currentLayer != null && editModels != null)
            {
                var foundedNotDefaultParametersLocked = editModels
                    .Where(x => x.IsLocked)
                    .Any(edit => !currentLayer.GetEditHasDefaultParameters(edit.Id));
                if(foundedNotDefaultParametersLocked)
                    visibleLockedExtensions = true;
            }
            return visibleLockedExtensions;
        }

        private void OnEditsChanged(IEnumerable<IEditModel> editModels)
        {
            // A null model sequence counts as no edits.
            EditsChanged?.Invoke(editModels?.Any() ?? false);
            RaisePropertyChanged(nameof(HasAnyEdits));
            RaisePropertyChanged(nameof(HasAnyActiveEdits));

            // Validation is queued, and only while the tab is shown, because the views it touches
            // exist only then.
            if (_isEditsTabMode)
                _dispatcher.BeginInvoke(() => { ValidateCurrentEdit(); });
        }


        /// <summary>
        /// Layer edits were removed, reset, resurrected or rearranged. In the tab, the non-raw view
        /// list is diffed against the models instead of rebuilt; outside it, only the edits-changed
        /// notifications are sent.
        /// </summary>
        private void OnEditsUpdates()
        {
            if (_isEditsTabMode)
            {
                // Reversed so positions in editsList match positions in NonRawEdits, which
                // AddNewEdits uses as insert indexes.
                var editsList = GetEditsModels()?.Where(x => !x.IsRaw)?.Reverse()?.ToList();
                if (editsList != null)
                {
                    _inUndoRedoProgress = true;
                    var currentEdit = editsList?.FirstOrDefault(m => m.IsCurrent);
                    var currentInstrumentEditId = _instrumentCollapser.CurrentInstrument?.EditId;

                    // The expanded instrument is collapsed when there is no current edit or it
                    // belongs to another edit than the current one.
                    if (currentEdit == null || currentEdit.Id != currentInstrumentEditId)
                            _instrumentCollapser.FastCollapseLastExpanded();

                    RemoveNeedLessEdits(editsList);
                    AddNewEdits(editsList);

                    _inUndoRedoProgress = false;
                    // The same test as above: after a collapse, the current edit's view is
                    // expanded again through the one-shot flag.
                    if (currentEdit == null || currentEdit.Id != currentInstrumentEditId)
                    {
                        _shouldExpandCurrentFilter = true;
                        ValidateCurrentEdit();
                    }

                }

                EditsChanged?.Invoke(NonRawEdits.Any());
                RaisePropertyChanged(nameof(HasAnyEdits));
                RaisePropertyChanged(nameof(HasAnyActiveEdits));
            }
            else
            {
                OnEditsChanged(GetEditsModels());
            }
        }

        /// <summary>
        /// Hovering a view highlights it and every view up to, not including, the first active one.
        /// Example: five views, first active at index 2, hover index 0 highlights 0 and 1; with
        /// none active the end is Count, so hovering index 3 highlights 3 and 4. Hovering at or
        /// after the active index highlights nothing; leaving clears all highlights.
        /// </summary>
        private void OnEditHovered(object sender, bool isMouseOver)
        {
            if (isMouseOver)
            {
                var edit = (IEditFilterView)sender;
                var index = NonRawEdits.IndexOf(edit);
                var currentActiveEditIndex = NonRawEdits.IndexOf(NonRawEdits.FirstOrDefault(x => x.IsActive));
                if(currentActiveEditIndex == -1)
                    currentActiveEditIndex = NonRawEdits.Count;
                if (index < currentActiveEditIndex)
                    for (var i = index; i < currentActiveEditIndex; i++)
                        NonRawEdits[i].IsHighlighted = true;
            }
            else
            {
                foreach (var e in NonRawEdits)
                    e.IsHighlighted = false;
            }
        }

        private bool IsDiscardedEdits()
        {
            return _imageComposerStorage.CurrentImageComposer?.IsCurrentLayerDiscardedEdits() ?? false;
        }

        /// <summary>
        /// Nothing expands while the current layer's edits are discarded; with an empty list
        /// nothing happens either.
        /// </summary>
        private void ExpandFirstNonRawFilter()
        {
            if (!IsDiscardedEdits())
            {
                var filterView = NonRawEdits.FirstOrDefault();
                if (filterView == null) return;
                filterView.Data.ExpandAsync().DontAwait();
            }
        }

        private void ExpandFirstRawFilter()
        {
            if (!IsDiscardedEdits())
            {
                var filterView = RawEdits.FirstOrDefault();
                if (filterView == null) return;
                filterView.Data.ExpandAsync().DontAwait();
            }
        }

        private void CloseHintCommandExecute()
        {
            _commonSettings.SetHistoryHintVisibility(false);
            RaisePropertyChanged(nameof(IsHintVisible));
        }

        /// <summary>
        /// Closing this hint also turns off the history hint setting, so neither hint returns.
        /// </summary>
        private void CloseProExtensionsHintCommandExecute()
        {
            _commonSettings.SetHistoryHintVisibility(false);
            _commonSettings.SetProExtensionsHintVisibility(false);
            RaisePropertyChanged(nameof(IsProExtensionsHintVisible));
        }

        /// <summary>
        /// The layer id and current edit id are captured at click time; with no layer id no history
        /// action is recorded.
        /// </summary>
        private void RemoveEditsCommandExecute()
        {
            var currentComposer = _imageComposerStorage.CurrentImageComposer;
            var layerId = currentComposer?.CurrentLayer?.Id;
            var editId = currentComposer?.CurrentLayer?.GetCurrentEdit()?.Id;

            if (string.IsNullOrEmpty(layerId))
                return;

            // Redo resets the captured composer's current layer, finishes the current edit on it,
            // collapses the expanded instrument and marks all views inactive.
            Func<System.Threading.Tasks.Task> redo = () =>
            {
                _historyNavigator.SelectLayer(layerId);
                _historyNavigator.ShowEditsView();
                SetShouldExpandCurrentFilter();

                var currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
                currentComposer.ResetLayer(currentLayer);
                currentLayer.RaiseEditsChanged();
                currentComposer.FinishCurrentEdit(currentLayer.Id);
                _instrumentCollapser.CollapseLastExpandedAsync();
                DeactivateAllFilters();

                RaisePropertyChanged(nameof(HasAnyEdits));
                RaisePropertyChanged(nameof(HasAnyActiveEdits));
                Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.RemovingAllEditsClick);
                return System.Threading.Tasks.Task.CompletedTask;
            };

            // Undo selects the edit that was current at click time and, when the layer has a
            // current edit again, makes it current in the composer and validates the views.
            Func<System.Threading.Tasks.Task> undo = () =>
            {
                _historyNavigator.SelectEdit(layerId, editId);
                SetShouldExpandCurrentFilter();

                var currentEdit = _imageComposerStorage.CurrentImageComposer?.CurrentLayer.GetCurrentEdit();
                if (currentEdit != null)
                {
                    currentComposer.SetCurrentEdit(currentEdit);
                    ValidateCurrentEdit();
                }
                return System.Threading.Tasks.Task.CompletedTask;
            };

            // The pair goes to the history service; the removal itself is done by the redo
            // delegate.
            _historyService.RecordAction(redo, undo);
        }

        private void UnlockExtensionsCommandExecute()
        {
            _eventAggregator.GetEvent<Common.Infrastructure.Events.WebEvents.ShowExtensionsShopWithCheckout>().Publish(false);
        }

        private void DeactivateAllFilters()
        {
            DeactivateNonRawFilters();
            DeactivateRawFilters();
        }

        private void DeactivateNonRawFilters()
        {
            foreach (var editView in NonRawEdits)
            {
                editView.IsActive = false;
            }
        }

        private void DeactivateRawFilters()
        {
            foreach (var editView in RawEdits)
            {
                editView.IsActive = false;
            }
        }

        /// <summary>
        /// Queued on the dispatcher; unless edits are discarded it marks all non-raw views active
        /// and makes the last edit current.
        /// </summary>
        private void FastForward()
        {
            _dispatcher.BeginInvoke(() =>
            {
                if (!IsDiscardedEdits())
                {
                    ActivateAllFilters();
                    SetLastEditCurrentEdit();
                }
                RaisePropertyChanged(nameof(HasAnyEdits));
                RaisePropertyChanged(nameof(HasAnyActiveEdits));
            });
        }

        private void SetLastEditCurrentEdit()
        {
            var currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            // Takes the last model with a real filter type in GetEdits order; OrEmptyIfNull turns
            // a null sequence into no edit.
            var lastEdit = GetEditsModels().OrEmptyIfNull().LastOrDefault(x => x.FilterType != FilterType.None);
            if (lastEdit != null)
                if (!lastEdit.IsRaw || lastEdit.Id != currentLayer.GetCurrentEdit()?.Id)
                    _imageComposerStorage.CurrentImageComposer?.SetCurrentEdit(lastEdit);
        }

        private void ActivateAllFilters()
        {
            foreach (var filter in NonRawEdits)
            {
                filter.IsActive = true;
            }
        }

        private void ActivateAllRawFilters()
        {
            foreach (var filter in RawEdits)
            {
                filter.IsActive = true;
            }
        }

        private void ActivateFiltersAfterCurrent(IFilterView currentFilter)
        {
            // SkipWhile keeps the current view itself, so it and all views after it become active.
            foreach (var filter in NonRawEdits.SkipWhile(x => x != currentFilter))
            {
                filter.IsActive = true;
            }
        }

        private void DeactivateFiltersBeforeCurrent(IFilterView currentFilter)
        {
            // TakeWhile stops before the current view, which stays as ActivateFiltersAfterCurrent
            // leaves it; each change runs on the dispatcher through Invoke.
            foreach (var filter in NonRawEdits.TakeWhile(x => x != currentFilter))
            {
                _dispatcher.Invoke(() => filter.IsActive = false);
            }
        }

        /// <summary>
        /// Looks for a view that is expanded or expanding, non-raw first, and caches it. With none,
        /// the cached view still counts when it is the first non-raw view; this also holds when the
        /// cache is null and NonRawEdits is empty.
        /// </summary>
        private bool IsCurrentEditExist()
        {
            var lastEditedFilter = NonRawEdits.FirstOrDefault(x => !x.Data.IsCollapsed || x.Data.IsExpandInProgress)
                                   ?? RawEdits.FirstOrDefault(x => !x.Data.IsCollapsed || x.Data.IsExpandInProgress);
            if (lastEditedFilter != null)
            {
                _lastCurrentFilterView = lastEditedFilter;
                return true;
            }
            if (ReferenceEquals(_lastCurrentFilterView, NonRawEdits.FirstOrDefault())) return true;
            return false;
        }

        private bool IsCurrentRawEditExist()
        {
            var lastEditedFilter = RawEdits.FirstOrDefault(x => !x.Data.IsCollapsed || x.Data.IsExpandInProgress);
            if (lastEditedFilter != null)
            {
                _lastCurrentFilterView = lastEditedFilter;
                return true;
            }
            if (ReferenceEquals(_lastCurrentFilterView, RawEdits.FirstOrDefault())) return true;
            return false;
        }

        /// <summary>
        /// Any view in mid-expansion makes ValidateCurrentEdit wait; the AnimationFinished
        /// subscription calls it again afterwards.
        /// </summary>
        private bool IsExpandInProgress()
        {
            var expandInprogress = NonRawEdits.FirstOrDefault(x => x.Data.IsExpandInProgress) ??
                                   RawEdits.FirstOrDefault(x => x.Data.IsExpandInProgress);

            return expandInprogress != null;
        }

        /// <summary>
        /// Every handler here must have a match in UnsubscribeFromLayerEvents, which InitEdits
        /// calls before each subscribe.
        /// </summary>
        private void SubscribeToLayerEvents(ILayerModel layer)
        {
            layer.EditsChanged += OnEditsChanged;
            layer.EditRemoved += OnEditsUpdates;
            layer.EditReseted += OnEditsUpdates;
            layer.EditResurrect += OnEditsUpdates;
            layer.EditCollectionChanged += OnEditsUpdates;
        }

        private void UnsubscribeFromLayerEvents(ILayerModel layer)
        {
            layer.EditsChanged -= OnEditsChanged;
            layer.EditRemoved -= OnEditsUpdates;
            layer.EditReseted -= OnEditsUpdates;
            layer.EditResurrect -= OnEditsUpdates;
            layer.EditCollectionChanged -= OnEditsUpdates;
        }

        private  void ValidateCurrentEdit()
        {
            // Nothing runs without a current layer, during an expand animation or while
            // OnEditsUpdates is diffing; views with FilterType.None are left out of the model
            // list.
            if(_imageComposerStorage.CurrentImageComposer?.CurrentLayer == null || IsExpandInProgress() || _inUndoRedoProgress)
                return;
            var allEdits = GetEditsModels()?.Where(x => x.FilterType != FilterType.None).ToList();

            // все обычные эффекты
            if (NonRawEdits.HasItems())
            {
                var currentEdit = allEdits?.FirstOrDefault(x => x.IsCurrent);
                if (currentEdit == null)                // все в дефолте, ничего не выбрано
                {
                    DeactivateAllFilters();
                }
                else if (currentEdit.IsRaw)             // raw эффект - тогда обнулим NonRaw
                {
                    DeactivateNonRawFilters();
                    ActivateAllRawFilters();
                }
                else                                    // один из NonRaw редактов
                {
                    ExpandCurrentNonRawFilterAsync(currentEdit.Id);
                }

                // Without a pending expand request and with no expanded view, the first view is
                // expanded later at Background priority, after pending layout work.
                if (!_shouldExpandCurrentFilter && !IsCurrentEditExist())
                    _dispatcher.BeginInvoke(ExpandFirstNonRawFilter, DispatcherPriority.Background);
            }
            // нет обычных фильтров, но есть raw фильтры
            else if (!NonRawEdits.HasItems() && RawEdits.HasItems())
            {
                var currentEdit = allEdits?.FirstOrDefault(x => x.IsCurrent);
                if (currentEdit == null)
                {
                    DeactivateRawFilters();
                }
                else if (currentEdit.IsRaw)
                {
                    ExpandCurrentRawFilterAsync(allEdits, currentEdit.Id);
                }

                if (!_shouldExpandCurrentFilter && !IsCurrentRawEditExist())
                    _dispatcher.BeginInvoke(ExpandFirstRawFilter, DispatcherPriority.Background);
            }
            // Raised in every case, including when both lists are empty.
            RaisePropertyChanged(nameof(HasAnyEdits));
            RaisePropertyChanged(nameof(HasAnyActiveEdits));
        }

        private void ExpandCurrentNonRawFilterAsync(string currentEditId)
        {
            // Activates the current view and those after it, deactivates those before it, and
            // keeps all raw views active. When the view is not found the expand flag is left set
            // for a later call.
            var currentEditView = NonRawEdits?.FirstOrDefault(x => x.EditId == currentEditId);
            if (currentEditView != null)
            {
                DeactivateFiltersBeforeCurrent(currentEditView);
                ActivateFiltersAfterCurrent(currentEditView);
                ActivateAllRawFilters();
                // Started without awaiting; the view's AnimationFinished brings
                // ValidateCurrentEdit back once it ends.
                if (_shouldExpandCurrentFilter && currentEditView.Data.IsCollapsed)
                    currentEditView.Data.ExpandAsync().DontAwait();

                _shouldExpandCurrentFilter = false;
            }
        }

        private void ExpandCurrentRawFilterAsync(List<IEditModel> allEdits, string currentEditId)
        {
            // Maps a model index to a RawEdits index by counting from the end, since the views
            // were built in reverse. Example: three models with the current one at index 0 gives
            // RawEdits element 3 - 0 - 1 = 2.
            var visibleRaws = allEdits.FindIndex(e => e.Id == currentEditId);
            var currentEditView = visibleRaws != -1 ? RawEdits.ElementAt(allEdits.Count - visibleRaws - 1) : null;
            ActivateAllRawFilters();
            if (_shouldExpandCurrentFilter && currentEditView != null)
                currentEditView.Data.ExpandAsync().DontAwait();
            // The flag is cleared even when no view was found to expand.
            _shouldExpandCurrentFilter = false;
        }

        protected override void OnCurrentLayerChanged(CurrentLayerChangedEventArgs e)
        {
            // The previous layer's handlers are removed before InitEdits subscribes to the new
            // current layer.
            if (e.PreviousLayer != null) UnsubscribeFromLayerEvents(e.PreviousLayer);
            base.OnCurrentLayerChanged(e);
            InitEdits();
            if (IsSelected)
            {
                // Rebuilt with the expand flag set, so the new layer's current edit opens, and
                // without fast-forward, so its current edit is not changed.
                _dispatcher.BeginInvoke(() => {
                    _shouldExpandCurrentFilter = true;
                    CleanFiltersList(false);
                    if (_imageComposerStorage.CurrentImageComposer != null) InitViewModel();
                });
            }
        }

        private void OnNotSupportedFiltersUpdated()
        {
            // Locked tool names go to the composer only while the edits tab is the current right
            // panel mode.
            if (_rightPanelStateReporter.IsCurrentMode(NavigationToViewRightPanelEnum.TabEdits))
            {
                if (_imageComposerStorage?.CurrentImageComposer != null)
                {
                    _imageComposerStorage.CurrentImageComposer.SetLockedPaidTools(_filtersAvailabilityProvider.NotSupportedToolsNames);
                }
            }
            // Runs synchronously on the dispatcher so the layer subscription and list rebuild
            // follow the new availability at once.
            _dispatcher.Invoke(() =>
            {
                InitEdits();
                ReinitList();
            });
        }

        private void RemoveNeedLessEdits(List<IEditModel> edits)
        {
            // The views to drop are collected into a list first, so removing them does not change
            // NonRawEdits while it is being enumerated.
            var filterList = NonRawEdits?.Where(list => edits.All(newList => newList.Id != list.EditId)).ToList();

            if (filterList != null && filterList.Any())
            {
                foreach (var filters in filterList)
                {
                    filters.Data.AnimationFinished -= ValidateCurrentEdit;
                    filters.Hovered -= OnEditHovered;
                    (filters.Data as IDisposable)?.Dispose();
                }

                filterList.ForEachNullSafe(edit => NonRawEdits.Remove(edit));
            }
        }

        private void AddNewEdits(List<IEditModel> edits)
        {
            var currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
            // Models with no view yet, in editsList order, each inserted at its index in that
            // list.
            var newEdits = edits?.Where(newList => NonRawEdits.All(list => list.EditId != newList.Id)).ToList();

            if (newEdits != null && newEdits.Any())
            {
                foreach (var edit in newEdits)
                {
                    var currentIndex = edits.IndexOf(edit);
                    var newFilterView = _filtersFactory.CreateEdit(edit, currentLayer.LayerInfo);
                    if (newFilterView != null)
                    {
                        // Out-of-range indexes append instead. Example: editsList [C, B, A]
                        // against views [B, A] inserts C at 0; an index of 5 with two views puts
                        // it at 2.
                        if (currentIndex < 0 || currentIndex > NonRawEdits.Count)
                        {
                            currentIndex = NonRawEdits.Count;
                        }

                        NonRawEdits.Insert(currentIndex, newFilterView);
                        newFilterView.Data.AnimationFinished += ValidateCurrentEdit;
                        newFilterView.Hovered += OnEditHovered;
                    }
                }
            }
        }

        /// <summary>
        /// Only IsFreemium is refreshed; the argument is not used.
        /// </summary>
        private void OnUserChanged(string obj)
        {
            RaisePropertyChanged(nameof(IsFreemium));
        }
    }
}
