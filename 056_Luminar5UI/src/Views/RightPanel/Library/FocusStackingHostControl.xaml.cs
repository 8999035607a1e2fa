/*
 * Shows a horizontal strip of focus-stacking item controls, three visible at a time, that mirrors
 * a bound observable collection. Add and remove notifications are queued and replayed one at a
 * time with timed animations. The Status property lets only one animated operation run at once,
 * and each async path sets it back to Default when it ends. _itemControls runs parallel to
 * ChildrenHost.Children, while _firstItemControl and _scrollOffset mark the left edge of the
 * visible window. A merge animates every control out, detaches the source and then calls
 * SelectResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Luminar.DAM.Core.Extensions.Interfaces;
using Common.Web.Helpers;
using Common.Infrastructure.Logics.Special;

namespace Luminar5.UI.Views.RightPanel.Library
{
    /// <summary>
    /// Interaction logic for FocusStackingHostControl.xaml
    /// </summary>
    public partial class FocusStackingHostControl : UserControl
    {
        /// <summary>
        /// Defaults to true and binds two-way, so an outer binding sees the value pushed by the
        /// Status setter: true only while Status is Default.
        /// </summary>
        public static readonly DependencyProperty OperationsAllowedProperty =
            DependencyProperty.Register("OperationsAllowed", typeof(bool), typeof(FocusStackingHostControl),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool OperationsAllowed
        {
            get => (bool)GetValue(OperationsAllowedProperty);
            set => SetValue(OperationsAllowedProperty, value);
        }

        /// <summary>
        /// Callback run at the end of MergeAsync, after the strip has been cleared and ItemsSource
        /// detached.
        /// </summary>
        public static readonly DependencyProperty SelectResultProperty =
            DependencyProperty.Register("SelectResult", typeof(Action), typeof(FocusStackingHostControl), new FrameworkPropertyMetadata(null));

        public Action SelectResult
        {
            get => (Action)GetValue(SelectResultProperty);
            set => SetValue(SelectResultProperty, value);
        }

        /// <summary>
        /// DefaultDuration is static and mutable, so a speed-up inside DequeueOperationsAsync is
        /// shared by every instance until ResetDefaultDuration restores it to DefaultTimeSpan.
        /// </summary>
        public static TimeSpan DefaultTimeSpan = TimeSpan.FromMilliseconds(350);
        public static Duration DefaultDuration = DefaultTimeSpan;        
        public const int ItemVisibleCount = 3;
        public const float LongAnimationAccelerationRatio = 0.75f;
        /// <summary>
        /// Static, so each constructed instance overwrites it with its own ChildrenHost.Width / 3.
        /// For example, a width of 300 gives 100 per item.
        /// </summary>
        public static double ItemWidth;
        
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(ObservableCollection<IFocusStackingItem>), typeof(FocusStackingHostControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (s, e) => ((FocusStackingHostControl)s).OnItemsSourceChanged(e)));

        public ObservableCollection<IFocusStackingItem> ItemsSource
        {
            get => (ObservableCollection<IFocusStackingItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        private FocusStackingItemControl _firstItemControl;
        /// <summary>
        /// Pixel distance the strip has scrolled left; each item sits at index * ItemWidth -
        /// _scrollOffset.
        /// </summary>
        private double _scrollOffset = 0;
        private Status _status;
        private Storyboard _scrollThumbAnimation;
        private DoubleAnimation _scrollThumbWidthAnimation;
        private DoubleAnimation _scrollThumbOffsetAnimation;
        /// <summary>
        /// Pending collection changes, each pairing an Add or Remove action with its item, replayed
        /// in arrival order by DequeueOperationsAsync.
        /// </summary>
        private Queue<KeyValuePair<NotifyCollectionChangedAction, IFocusStackingItem>>
            _operationQueue = new Queue<KeyValuePair<NotifyCollectionChangedAction, IFocusStackingItem>>();
        /// <summary>
        /// Kept in the same order as ChildrenHost.Children; controls are appended to both lists
        /// together.
        /// </summary>
        private List<FocusStackingItemControl> _itemControls = new List<FocusStackingItemControl>();

        public FocusStackingHostControl()
        {
            // ChildrenHost and the thumb resources exist only after InitializeComponent, so this
            // call must come first.
            InitializeComponent();
            InitScrollThumbAnimation();
            // The control stays non-interactive until a queue drain or CancelMerge turns hit
            // testing back on.
            Disable();
            Status = Status.Default;
            ItemWidth = ChildrenHost.Width / ItemVisibleCount;
        }

        private void InitScrollThumbAnimation()
        {
            // The storyboard is looked up once and replayed by ShowSrollThumb whenever the strip
            // overflows.
            _scrollThumbAnimation = Resources["ThumbStory"] as Storyboard;
            // No From value is set, so each run starts from the thumb's current width or offset
            // and overshoots slightly through BackEase.
            _scrollThumbWidthAnimation = new DoubleAnimation()
            {
                EasingFunction = new BackEase()
                {
                    EasingMode = EasingMode.EaseIn,
                    Amplitude = 0.3
                }
            };
            _scrollThumbOffsetAnimation = new DoubleAnimation()
            {
                EasingFunction = new BackEase()
                {
                    EasingMode = EasingMode.EaseIn,
                    Amplitude = 0.3
                }
            };
        }

        public void Disable()
        {
            IsHitTestVisible = false;
            DisableArrows();
        }

        public void BeginMerge()
        {
            MergeAsync();
        }

        public void CancelMerge()
        {
            // Both buttons are enabled first, and CheckArrows then turns off whichever has no
            // hidden item on its side.
            LeftButton.IsEnabled = true;
            RightButton.IsEnabled = true;
            CheckArrows();
            IsHitTestVisible = true;
            Status = Status.Default;
        }

        public Status Status
        {
            get => _status;
            private set
            {
                _status = value;
                OperationsAllowed = value == Status.Default;
            }
        }

        public async Task MergeAsync()
        {
            // A second merge request, or a merge during another animation, is ignored.
            if (Status != Status.Default)
                return;

            Status = Status.Merging;
            _operationQueue.Clear();
            DisableArrows();

            // Off-screen controls are dropped at once without animation, so only visible ones take
            // part in the staggered exit.
            foreach (var itemControl in _itemControls.Where(x => x.IsRightHidden || x.IsLeftHidden).ToList())
            {
                ChildrenHost.Children.Remove(itemControl);
                _itemControls.Remove(itemControl);
            }

            for (int mergedIndex = 0; mergedIndex < _itemControls.Count; mergedIndex++)
            {
                // Each visible control exits in turn while the ones after it slide left into its
                // slot. Removal from the host waits for the exit duration so the animation can
                // finish.
                _itemControls[mergedIndex].GoToExit();

                for (int i = mergedIndex + 1; i < _itemControls.Count; i++)
                {
                    _itemControls[i].ShiftLeft();
                }

                await Task.Delay(DefaultDuration.TimeSpan);
                ChildrenHost.Children.Remove(_itemControls[mergedIndex]);
            }

            // Clearing ItemsSource unsubscribes from the collection through OnItemsSourceChanged
            // before Reset discards the remaining controls.
            ItemsSource = null;
            Reset();
            Status = Status.Default;
            SelectResult?.Invoke();
        }

        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing first keeps an old collection from feeding the queue.
            if (e.OldValue is ObservableCollection<IFocusStackingItem> oldSource)
                oldSource.CollectionChanged -= OnSourceCollectionChanged;

            if (e.NewValue is ObservableCollection<IFocusStackingItem> newSource)
            {
                // When one source replaces another, queued changes and old controls belong to the
                // previous collection and are discarded. Setting null only unsubscribes and leaves
                // the controls in place.
                if (e.OldValue != null)
                {
                    _operationQueue.Clear();
                    Reset();
                }

                // Not awaited, and the subscription below starts right away, so changes made
                // during the initial load go into the queue and are drained when loading ends.
                InitialAddItemsAsync(newSource);
                newSource.CollectionChanged += OnSourceCollectionChanged;
            }
        }

        private async void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each added or removed item becomes its own queue entry, so a multi-item change is
            // animated item by item. Other actions add nothing, but a drain still runs.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems.Cast<IFocusStackingItem>())
                {
                    _operationQueue.Enqueue(
                        new KeyValuePair<NotifyCollectionChangedAction, IFocusStackingItem>(e.Action, item));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems.Cast<IFocusStackingItem>())
                {
                    _operationQueue.Enqueue(
                        new KeyValuePair<NotifyCollectionChangedAction, IFocusStackingItem>(e.Action, item));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                RemoveAll();
            }

            await DequeueOperationsAsync();
        }

        private async Task DequeueOperationsAsync()
        {
            // While another operation runs, entries stay queued; InitialAddItemsAsync calls this
            // again when it finishes.
            if (Status != Status.Default)
                return;

            Status = Status.Queuing;
            DisableArrows();

            while (_operationQueue.Count != 0)
            {
                var operation = _operationQueue.Dequeue();
                FocusStackingItemControl resultControl;

                if (operation.Key == NotifyCollectionChangedAction.Add)
                {
                    resultControl = InsertItem(operation.Value);
                }
                else
                {
                    resultControl = RemoveItem(operation.Value);
                }

                // Only changes inside the visible window are waited on. Each wait shortens the
                // shared duration by 0.75, for example 350 ms, then 262.5 ms, then about 196.9 ms,
                // so long batches speed up.
                if (!resultControl.IsLeftHidden && !resultControl.IsRightHidden)
                {
                    DefaultDuration = DefaultDuration.TimeSpan * LongAnimationAccelerationRatio;
                    await Task.Delay(DefaultDuration.TimeSpan);
                }

                // A removed control leaves the host only after its exit animation has had its
                // delay.
                if (operation.Key == NotifyCollectionChangedAction.Remove)
                    ChildrenHost.Children.Remove(resultControl);
            }

            ResetDefaultDuration();
            CheckArrows();
            ShowSrollThumb();
            IsHitTestVisible = true;
            Status = Status.Default;
        }

        private void ResetDefaultDuration()
        {
            DefaultDuration = DefaultTimeSpan;
        }

        private async Task InitialAddItemsAsync(ObservableCollection<IFocusStackingItem> items)
        {
            // Polls until idle, then drops the load if ItemsSource was replaced while waiting.
            while (Status != Status.Default)
                await Task.Delay(DefaultDuration.TimeSpan);

            if (items != ItemsSource)
                return;

            Status = Status.Queuing;

            foreach (var item in items)
            {
                var itemControl = new FocusStackingItemControl(item);
                itemControl.Removing += ItemControl_Removing;
                _itemControls.Add(itemControl);
                ChildrenHost.Children.Add(itemControl);
            }

            if (_itemControls.Count > 0)
            {
                _firstItemControl = _itemControls[0];

                // Only the first three placements are spaced by a delay, so visible items appear
                // one after another and the rest are placed at once.
                for (int i = 0; i < _itemControls.Count; i++)
                {
                    _itemControls[i].SetPosition(ItemWidth * i);
                    CheckArrows();

                    if (i < ItemVisibleCount)
                        await Task.Delay(DefaultDuration.TimeSpan);
                }
            }

            Status = Status.Default;
            // Not awaited; this replays changes that were queued during the load.
            DequeueOperationsAsync();
        }

        private FocusStackingItemControl InsertItem(IFocusStackingItem item)
        {
            var itemControl = new FocusStackingItemControl(item);
            itemControl.Removing += ItemControl_Removing;
            _itemControls.Add(itemControl);
            ChildrenHost.Children.Add(itemControl);

            // The new control is last in the host, so this index is the host's child count minus
            // one.
            var itemIndexInHost = ChildrenHost.Children.IndexOf(itemControl);

            // With three or fewer controls, a control at host index 0 becomes the left edge of the
            // window.
            if (_itemControls.Count <= ItemVisibleCount && itemIndexInHost == 0)
                _firstItemControl = itemControl;

            var firstItemIndex = _itemControls.IndexOf(_firstItemControl);

            // The three branches handle an item left of the window, right of it, or inside it.
            // Only the last animates. For example, with the window starting at 0 and a new index
            // of 2, controls after it bounce right and it enters at 2 * ItemWidth - _scrollOffset.
            if (itemIndexInHost < firstItemIndex)
            {
                _scrollOffset += ItemWidth;
                UpdatePositions();
            }
            else if (itemIndexInHost >= firstItemIndex + ItemVisibleCount)
            {
                UpdatePositions();
            }
            else
            {
                for (int i = 0; i < _itemControls.Count; i++)
                {
                    if (i > itemIndexInHost)
                    {
                        _itemControls[i].ShiftRightPumpy();
                    }
                }

                itemControl.SetPosition(itemIndexInHost * ItemWidth - _scrollOffset);
                itemControl.GoToEnterPumpy();
            }

            return itemControl;
        }

        private void UpdatePositions()
        {
            foreach (var itemControl in _itemControls)
            {
                // Places each control by list index without animation. IndexOf makes this
                // quadratic in the item count.
                itemControl.SetPosition(_itemControls.IndexOf(itemControl) * ItemWidth - _scrollOffset);
            }
        }

        private void ItemControl_Removing(FocusStackingItemControl control)
        {
            // Clicks are forwarded only while idle. Removing from ItemsSource raises
            // CollectionChanged, which queues the real removal.
            if (Status == Status.Default)
                ItemsSource.Remove(control.Model);
        }

        private FocusStackingItemControl RemoveItem(IFocusStackingItem model)
        {
            var itemControl = _itemControls.First(x => x.Model == model);
            int index = _itemControls.IndexOf(itemControl);
            var firstItemIndex = _itemControls.IndexOf(_firstItemControl);

            // If anything is hidden on the right, later items slide left to fill the gap.
            // Otherwise, if something is hidden on the left, earlier items slide right and the
            // window steps back one item. With nothing hidden, later items simply close the gap.
            if (_itemControls.Any(x => x.IsRightHidden))
            {
                for (int i = index + 1; i < _itemControls.Count; i++)
                {
                    _itemControls[i].ShiftLeft();
                }

                // If the removed control was at the window's left edge, its right neighbour takes
                // that role.
                if (index == firstItemIndex)
                    _firstItemControl = _itemControls[firstItemIndex + 1];
            }
            else if (_itemControls.Any(x => x.IsLeftHidden))
            {
                for (int i = 0; i < index; i++)
                {
                    _itemControls[i].ShiftRight();
                }

                _scrollOffset -= ItemWidth;
                _firstItemControl = _itemControls[firstItemIndex - 1];
            }
            else
            {
                for (int i = index + 1; i < _itemControls.Count; i++)
                {
                    _itemControls[i].ShiftLeft();
                }

                if (index == firstItemIndex && _itemControls.Count > 1)
                    _firstItemControl = _itemControls[firstItemIndex + 1];
            }

            _itemControls.Remove(itemControl);
            itemControl.Removing -= ItemControl_Removing;

            // When the last item goes, scrolling resets and ItemsSource is detached. Otherwise the
            // remaining models are renumbered from 1 in display order.
            if (_itemControls.Count == 0)
            {
                _firstItemControl = null;
                _scrollOffset = 0;
                ItemsSource = null;
            }
            else
            {
                for (int i = 0; i < _itemControls.Count; i++)
                {
                    _itemControls[i].Model.Index = i + 1;
                }
            }

            // The exiting control stays in ChildrenHost; DequeueOperationsAsync removes it after
            // the delay.
            itemControl.GoToExit();

            Analytics.Send(AnalyticsEventsEnum.FocusStackingRemoveImage, model.ImageModel.Guid);

            return itemControl;
        }

        private async void RemoveAll()
        {
            // RemovingAll blocks queue draining and arrow clicks until the exit animations end and
            // Reset runs.
            Status = Status.RemovingAll;
            _operationQueue.Clear();
            // Detaching here unsubscribes the collection, so later notifications from it are not
            // queued.
            ItemsSource = null;
            DisableArrows();

            foreach (var itemControl in _itemControls)
            {
                // Handlers are detached so a click during the exit cannot reach ItemsSource.
                itemControl.Removing -= ItemControl_Removing;
                itemControl.GoToExit();
            }

            await Task.Delay(DefaultDuration.TimeSpan);

            Reset();
            Status = Status.Default;
        }

        private void Reset()
        {
            // Clears both the host and the tracking list together so they stay parallel.
            ChildrenHost.Children.Clear();
            _scrollOffset = 0;
            _firstItemControl = null;
            _itemControls.Clear();
        }

        private async void OnLeftClick(object sender, RoutedEventArgs e)
        {
            if (Status != Status.Default)
                return;

            Status = Status.Shifting;
            _scrollOffset -= ItemWidth;
            // CheckArrows enables this button only when some control reports IsLeftHidden, and
            // this step moves the window's left edge to the previous control.
            _firstItemControl = _itemControls[_itemControls.IndexOf(_firstItemControl) - 1];

            foreach (var itemControl in _itemControls)
            {
                itemControl.ShiftRight();
            }

            CheckArrows();

            await Task.Delay(DefaultDuration.TimeSpan);

            Status = Status.Default;

            Analytics.Send(AnalyticsEventsEnum.FocusStackingLeftArrowClick, null);
        }

        private async void OnRightClick(object sender, RoutedEventArgs e)
        {
            // This handler rejects only Shifting, while OnLeftClick requires Default.
            if (Status == Status.Shifting)
                return;

            Status = Status.Shifting;
            _scrollOffset += ItemWidth;
            int firstItemIndex = _itemControls.IndexOf(_firstItemControl) + 1;

            // The left edge advances only if a next control exists, although the offset above
            // grows either way.
            if (_itemControls.Count > firstItemIndex)
            {
                _firstItemControl = _itemControls[firstItemIndex];
            }

            for (int i = 0; i < _itemControls.Count; i++)
            {
                var itemControl = _itemControls[i];
                int firstControlInView = _itemControls.IndexOf(_firstItemControl);
                // Each control receives the new first-visible index and its own index to compute
                // its shift.
                itemControl.ShiftLeft(firstControlInView, i);
            }

            CheckArrows();

            await Task.Delay(DefaultDuration.TimeSpan);

            Status = Status.Default;

            Analytics.Send(AnalyticsEventsEnum.FocusStackingRightArrowClick, null);
        }

        private void DisableArrows()
        {
            LeftButton.IsEnabled = false;
            RightButton.IsEnabled = false;
        }

        private void CheckArrows()
        {
            // Each arrow is enabled exactly when at least one control is hidden on its side.
            if (_itemControls.Any(x => x.IsLeftHidden))
            {
                LeftButton.IsEnabled = true;
            }
            else
            {
                LeftButton.IsEnabled = false;
            }

            if (_itemControls.Any(x => x.IsRightHidden))
            {
                RightButton.IsEnabled = true;
            }
            else
            {
                RightButton.IsEnabled = false;
            }
        }

        private void ShowSrollThumb()
        {
            if (_itemControls.Count == 0)
                return;

            // Thumb width is the visible fraction squared times the visible width. For example, 5
            // items at 100 give total 500, visible 300 and ratio 0.6, so the thumb is 180 wide and
            // an offset of 100 moves it 60.
            var totalWidth = _itemControls.Count * ItemWidth;
            var visibleWidth = ItemWidth * ItemVisibleCount;
            var ratio = visibleWidth / totalWidth;
            _scrollThumbWidthAnimation.To = visibleWidth * ratio;
            ScrollThumb.BeginAnimation(WidthProperty, _scrollThumbWidthAnimation);
            _scrollThumbOffsetAnimation.To = _scrollOffset * ratio;
            ThumbTranslate.BeginAnimation(TranslateTransform.XProperty, _scrollThumbOffsetAnimation);

            // The thumb storyboard plays only when there are more items than fit in view.
            if (_itemControls.Count > ItemVisibleCount)
                _scrollThumbAnimation.Begin();
        }
    }
}
