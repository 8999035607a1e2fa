/*
 * Keeps Crop2 composition suggestions in step with the crop model. RefreshAsync fetches
 * suggestions for the current aspect-and-orientation key, caches the item view models per key, and
 * splits them into three primary items and a popup list. The crop model owns the selection:
 * SyncSelection mirrors it onto each shown item's IsSelected flag. The selection last made under
 * each key is remembered so that undo/redo can restore it. Orientation and image events are
 * handled on the dispatcher, and Reset drops all caches when the image changes. Native preview
 * data is disposed once it has been converted or discarded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Crop.Helpers;
using Common.Crop.Models;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics.Loggers;
using Common.ImageProcessing.Primitives;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Instruments.ViewModels.Crop2
{
    /// <summary>
    /// Smart Composition controller for Crop2.
    /// </summary>
    public class SmartCompositionsViewModel : BaseFilterItem
    {
        #region Fields

        /// <summary>
        /// Number of suggestions that ShowItems places in PrimaryItems; the rest go to MoreItems.
        /// </summary>
        public const int PrimaryItemsCount = 3;

        private readonly CropImageModel _cropModel;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Source of the request in flight, or null. RefreshAsync's finally block compares against
        /// it by reference, so a superseded request does not clear the loading state of a newer
        /// one.
        /// </summary>
        private CancellationTokenSource _refreshCancellation;
        private DelegateCommand _moreCompositionsCommand;
        /// <summary>
        /// Key of the suggestions currently shown. Null forces the next RefreshAsync to reload even
        /// when the key is the same.
        /// </summary>
        private (DoubleSize Aspect, bool IsOrientationChanged)? _currentKey;
        /// <summary>
        /// Key captured when undo/redo starts, so that RestoreSelectionAfterUndoRedo can tell
        /// whether the operation changed it.
        /// </summary>
        private (DoubleSize Aspect, bool IsOrientationChanged)? _keyBeforeUndoRedo;
        private bool _isMorePopupOpen;
        private bool _isLoading;
        /// <summary>
        /// Passed to GetCompositionsAsync. It becomes true after the first successful request and
        /// returns to false only on Reset.
        /// </summary>
        private bool _isAnalysisImageReady;

        #endregion Fields


        #region Properties

        /// <summary>
        /// Gets the first suggestions shown as slider markers.
        /// </summary>
        public ObservableCollection<CompositionItemViewModel> PrimaryItems { get; } = new ObservableCollection<CompositionItemViewModel>();

        /// <summary>
        /// Gets the remaining suggestions available from the popup.
        /// </summary>
        public ObservableCollection<CompositionItemViewModel> MoreItems { get; } = new ObservableCollection<CompositionItemViewModel>();

        /// <summary>
        /// Gets whether there are suggestions beyond the primary ones.
        /// </summary>
        public bool HasMoreItems => MoreItems.Count > 0;

        /// <summary>
        /// Gets the currently selected suggestion (from popup selection, or from crop model defined by user).
        /// </summary>
        public CompositionItemViewModel SelectedItem => PrimaryItems.Concat(MoreItems).FirstOrDefault(item => item.IsSelected);

        /// <summary>
        /// Gets or sets whether the "more compositions" popup is open.
        /// </summary>
        public bool IsMorePopupOpen
        {
            get => _isMorePopupOpen;
            set => SetProperty(ref _isMorePopupOpen, value);
        }

        /// <summary>
        /// Gets whether suggestions are being requested or processed.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            private set => SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// Gets whether a selected composition is currently being applied.
        /// </summary>
        public bool IsApplyingComposition { get; private set; }

        /// <summary>
        /// Gets the command that opens or closes the more compositions popup.
        /// </summary>
        public DelegateCommand MoreCompositionsCommand => _moreCompositionsCommand ?? (_moreCompositionsCommand =
            new DelegateCommand(
                () => IsMorePopupOpen = !IsMorePopupOpen,
                () => HasMoreItems));


        #endregion Properties

        #region Events

        /// <summary>
        /// Occurs after user selects a composition using current-aspect workflow.
        /// </summary>
        public event Action<CompositionItemViewModel> CompositionSelected;

        #endregion Events


        /// <summary>
        /// Item view models per key. Entries survive Clear and are dropped only by Reset, so
        /// revisiting a key reuses the items and their already converted previews.
        /// </summary>
        private readonly Dictionary<(DoubleSize, bool), List<CompositionItemViewModel>> _cache = new Dictionary<(DoubleSize, bool), List<CompositionItemViewModel>>();
        /// <summary>
        /// Last selected suggestion per key, saved whenever the key is left. Null is stored when
        /// nothing was selected.
        /// </summary>
        private readonly Dictionary<(DoubleSize, bool), CompositionSuggestion> _selectionByKey = new Dictionary<(DoubleSize, bool), CompositionSuggestion>();


        #region Constructor

        public SmartCompositionsViewModel(CropImageModel cropModel, IDispatcher dispatcher)
        {
            _cropModel = cropModel;
            _dispatcher = dispatcher;
            _cropModel.OrientationChanged += OnOrientationChanged;
            _cropModel.SelectedCompositionChanged += OnSelectedCompositionChanged;
            _cropModel.ImageChanged += OnImageChanged;
            _cropModel.UndoRedoStarted += OnUndoRedoStarted;
            _cropModel.UndoRedoFinished += OnUndoRedoFinished;
        }

        #endregion Constructor

        /// <summary>
        /// Refreshes suggestions only if current aspect or orientation has changed.
        /// </summary>
        public async Task RefreshAsync(CompositionsTriggerEnum trigger, Stopwatch waitTime = null)
        {
            if (waitTime == null)
                waitTime = Stopwatch.StartNew();

            var aspect = _cropModel.GetCurrentCompositionAspect();
            var key = (aspect, _cropModel.IsOrientationChanged());
            // Returns early when the key is unchanged and items are shown or still loading. An
            // unchanged key with no items and no load in progress, for example after a cancelled
            // or failed request, tries again.
            if (_currentKey == key && (PrimaryItems.Count > 0 || IsLoading))
                return;

            // Saves the selection under the outgoing key before Clear wipes the model's selection.
            if (_currentKey != null)
                _selectionByKey[_currentKey.Value] = SelectedItem?.Suggestion;

            // The older request is cancelled first, so when it resumes it sees its token cancelled
            // and cannot fill the freshly cleared collections.
            Cancel();
            Clear();
            _currentKey = key;

            // Cached items are shown without a request, so IsLoading stays false and no analytics
            // are sent.
            if (_cache.TryGetValue(key, out var cachedItems))
            {
                ShowItems(cachedItems);
                return;
            }

            var cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            // Stored before the await so that Cancel, or a later RefreshAsync, can reach this
            // request.
            _refreshCancellation = cancellation;
            IsLoading = true;
            try
            {
                // ConfigureAwait(true) resumes on the captured context, so the collections below
                // are updated on the thread that started the refresh.
                var result = await _cropModel.GetCompositionsAsync(aspect, _isAnalysisImageReady, token).ConfigureAwait(true);
                // Cancelled or unsuccessful results release their previews, because no item will
                // own them. Only the Failed status is logged.
                if (token.IsCancellationRequested || result.Status != CompositionSearchStatusEnum.Success)
                {
                    if (result.Status == CompositionSearchStatusEnum.Failed)
                        Log.Error("[Crop2] Smart Compositions failed: " + result.Error);

                    DisposePreviews(result.Suggestions);
                    return;
                }

                _isAnalysisImageReady = true;

                var items = new List<CompositionItemViewModel>();

                foreach (var suggestion in result.Suggestions)
                {
                    // Suggestions without a crop are skipped and their previews freed.
                    if (suggestion?.Crop == null)
                    {
                        DisposePreview(suggestion);
                        continue;
                    }

                    items.Add(new CompositionItemViewModel(
                        suggestion, 
                        CreatePreview(suggestion), 
                        OnItemSelected));
                }

                // Items are brought to the current orientation before they are cached.
                // OnOrientationChangedCore only updates items that are already in the cache.
                ApplyOrientation(items);
                _cache[key] = items;
                ShowItems(items);
                CropAnalytics.SendCompositionsShown(items.Count, waitTime.Elapsed, trigger);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.Error("[Crop2] Smart Compositions request failed", ex);
            }
            finally
            {
                // Only the request still registered clears the loading state. The token source is
                // disposed in every case.
                if (ReferenceEquals(_refreshCancellation, cancellation))
                {
                    _refreshCancellation = null;
                    IsLoading = false;
                }
                cancellation.Dispose();
            }
        }

        /// <summary>
        /// Cancels any in-flight suggestions request and clears transient state.
        /// </summary>
        public void Cancel()
        {
            // Taking the field out before cancelling means the cancelled request's finally block
            // will not match it, so that block leaves IsLoading to the caller.
            var cancellation = _refreshCancellation;
            _refreshCancellation = null;
            cancellation?.Cancel();
            IsLoading = false;
        }

        /// <summary>
        /// Clears current suggestion state without destroying the controller.
        /// </summary>
        public void Clear()
        {
            // Clearing the model selection and then syncing resets IsSelected on the outgoing
            // items. This matters because those items stay cached and can be shown again.
            IsMorePopupOpen = false;
            _cropModel.SetSelectedComposition(null);
            SyncSelection();
            PrimaryItems.Clear();
            MoreItems.Clear();
            RaiseItemsChanged();
        }

        /// <summary>
        /// Resets transient suggestion state after reset/new image/composition unavailable.
        /// </summary>
        public void Reset()
        {
            // Off the dispatcher thread, Reset queues itself and returns at once, so the state is
            // reset later rather than by the time the call returns.
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke((Action)Reset);
                return;
            }

            Cancel();
            Clear();
            // Unlike Clear, this drops the per-key caches and remembered selections, so the next
            // RefreshAsync always requests new suggestions.
            _cache.Clear();
            _selectionByKey.Clear();
            _currentKey = null;
            _isAnalysisImageReady = false;
        }

        /// <summary>
        /// Clears crop-model selected suggestion without opening native selection popup.
        /// </summary>
        public void ClearSelection()
        {
            _cropModel.SetSelectedComposition(null);
        }

        /// <summary>
        /// Adds result items to visible collections according to the fixed UI split (3/rest).
        /// </summary>
        private void ShowItems(IEnumerable<CompositionItemViewModel> items)
        {
            foreach (var item in items)
            {
                // Items are placed in input order. With five items, the first three become primary
                // and items four and five go to MoreItems.
                if (PrimaryItems.Count < PrimaryItemsCount)
                    PrimaryItems.Add(item);
                else
                    MoreItems.Add(item);
            }

            // Marks whichever item matches the model selection; cached items may still carry
            // IsSelected flags from earlier.
            SyncSelection();
            RaiseItemsChanged();
        }

        /// <summary>
        /// Reacts to crop model orientation changes.
        /// </summary>
        private void OnOrientationChanged()
        {
            if (_dispatcher.CheckAccess())
            {
                OnOrientationChangedCore();
                return;
            }

            _dispatcher.BeginInvoke((Action)OnOrientationChangedCore);
        }

        private void OnOrientationChangedCore()
        {
            // Updates every cached item, not just the visible ones, so cached items shown later
            // already match the orientation.
            ApplyOrientation(_cache.Values.SelectMany(items => items));
            // When the shown key's orientation flag no longer matches the model, the selection is
            // saved and the key is nulled so RefreshAsync cannot return early. The refresh is then
            // queued at background priority.
            if (_currentKey != null && _currentKey.Value.IsOrientationChanged != _cropModel.IsOrientationChanged())
            {
                _selectionByKey[_currentKey.Value] = SelectedItem?.Suggestion;
                _currentKey = null;
                _cropModel.SetSelectedComposition(null);

                _dispatcher.BeginInvoke(
                    (Action)(() => _ = RefreshAsync(CompositionsTriggerEnum.OrientationChanged)),
                    DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Updates suggestions preview to the current crop orientation.
        /// </summary>
        private void ApplyOrientation(IEnumerable<CompositionItemViewModel> items)
        {
            var isOrientationChanged = _cropModel.IsOrientationChanged();
            foreach (var item in items)
                item.UpdateOrientation(_cropModel.ApplyOrientation, isOrientationChanged, _cropModel.ToDisplayCorner);
        }

        /// <summary>
        /// Reacts to external selection changes keeping view-model selection synchronized with model.
        /// </summary>
        private void OnSelectedCompositionChanged()
        {
            SyncSelection();
        }

        /// <summary>
        /// Synchronizes selected items with crop model.
        /// </summary>
        private void SyncSelection()
        {           
            var suggestion = _cropModel.SelectedComposition;
            var found = false;
            
            foreach (var item in PrimaryItems.Concat(MoreItems))
            {
                // Matching is by reference, so only the exact suggestion instance held by a shown
                // item counts.
                item.IsSelected = suggestion != null && ReferenceEquals(item.Suggestion, suggestion);
                found |= item.IsSelected;
            }

            // A model selection that none of the shown items holds is cleared, and the method
            // returns without raising the SelectedItem change.
            if (suggestion != null && !found)
            {
                _cropModel.SetSelectedComposition(null);
                return;
            }

            RaisePropertyChanged(nameof(SelectedItem));
        }

        private void OnUndoRedoStarted()
        {
            _keyBeforeUndoRedo = _currentKey;
        }

        private void OnUndoRedoFinished()
        {
            // Copied into a local so the deferred call uses the key from this undo/redo, even if
            // another one starts before it runs.
            var keyBefore = _keyBeforeUndoRedo;

            // Deferred through the dispatcher, so _currentKey is read after queued work rather
            // than at the moment undo/redo finishes.
            _dispatcher.BeginInvoke(
                (Action)(() => RestoreSelectionAfterUndoRedo(keyBefore)),
                DispatcherPriority.Loaded);
        }

        private void RestoreSelectionAfterUndoRedo((DoubleSize Aspect, bool IsOrientationChanged)? keyBefore) 
        {
            // Nothing is restored when no key is set, when the key is unchanged across the
            // undo/redo, or while a request is loading.
            if (_currentKey == null || _currentKey == keyBefore || IsLoading)
                return;

            // Only a non-null remembered suggestion is restored. It has to be the same instance as
            // a shown item's Suggestion, or SyncSelection clears it again.
            if (_selectionByKey.TryGetValue(_currentKey.Value, out var suggestion) &&
                suggestion != null)
            {
                _cropModel.SetSelectedComposition(suggestion);
            }
        }

        /// <summary>
        /// Resets suggestions when the source image changes.
        /// </summary>
        private void OnImageChanged()
        {
            // Always queued, even on the dispatcher thread, so the reset runs after the current
            // event handler returns.
            _dispatcher.BeginInvoke((Action)Reset);
        }

        private void OnItemSelected(CompositionItemViewModel item)
        {
            IsMorePopupOpen = false;
            // The popup closes even when the selection is ignored. Choosing the item that is
            // already selected does nothing more.
            if (item == null || ReferenceEquals(item, SelectedItem))
                return;

            SendCompositionSelectAnalytics(item);

            // The flag stays true while the handlers run. It is cleared only by a queued
            // background-priority call, which is queued even if a handler throws.
            IsApplyingComposition = true;
            try
            {
                CompositionSelected?.Invoke(item);
            }
            finally
            {
                _dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        IsApplyingComposition = false;
                    }),
                    DispatcherPriority.Background);
            }
        }

        private void SendCompositionSelectAnalytics(CompositionItemViewModel item)
        {
            // The position is 1-based, counting primary items first and then MoreItems. With three
            // primary items, the second popup item is reported as 5.
            var index = PrimaryItems.Concat(MoreItems).ToList().IndexOf(item) + 1;
            CropAnalytics.SendCompositionSelect(item.Suggestion, index, MoreItems.Contains(item));
        }

        private void RaiseItemsChanged()
        {
            RaisePropertyChanged(nameof(HasMoreItems));
            MoreCompositionsCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Converts native preview data to a WPF bitmap preview and disposes suggestion-owned preview data.
        /// </summary>
        private static BitmapSource CreatePreview(CompositionSuggestion suggestion)
        {
            // In every path the preview is detached from the suggestion and disposed. A failed
            // conversion produces an item with a null preview.
            var preview = suggestion.Preview;
            if (preview == null)
                return null;

            try
            {
                return Common.Core.Models.Image.NativeImageCodec.CreateBitmapFrame(preview);
            }
            catch (Exception ex)
            {
                Log.Error("[Crop2] Failed to convert composition preview", ex);
                return null;
            }
            finally
            {
                suggestion.Preview = null;
                preview.Dispose();
            }
        }

        /// <summary>
        /// Removes suggestion-owned preview data that will not be consumed by the UI.
        /// </summary>
        private static void DisposePreviews(IEnumerable<CompositionSuggestion> suggestions)
        {
            if (suggestions == null)
                return;

            foreach (var suggestion in suggestions)
                DisposePreview(suggestion);
        }

        /// <summary>
        /// Removes suggestion-owned preview data that will not be consumed by the UI.
        /// </summary>
        private static void DisposePreview(CompositionSuggestion suggestion)
        {
            var preview = suggestion?.Preview;
            if (preview == null)
                return;

            // Nulling the reference before disposing stops a later call from disposing the same
            // preview twice.
            suggestion.Preview = null;
            preview.Dispose();
        }
    }

    public enum CompositionAlignmentEnum { Horizontal, Vertical, Square }
}
