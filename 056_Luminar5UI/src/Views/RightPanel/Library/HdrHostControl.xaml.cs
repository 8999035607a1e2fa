/*
 * Shows a horizontal strip of item controls, three at a time, from a bound observable collection,
 * with arrow buttons to scroll and a thumb that tracks the position. Each source item gets a
 * lazily built control. It is created and put on the ChildrenHost canvas only when it comes into
 * view or has to animate, and a scroll offset plus an anchor control define the window. Source
 * additions and removals are queued and replayed one at a time, with a wait after each change that
 * lands in view so its animation can play. Status keeps operations from overlapping, and entry
 * points check it before starting. A merge animates the visible items out, clears the source and
 * then calls SelectResult.
 */
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.DAM.Core.Extensions.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Luminar5.UI.Views.RightPanel.Library
{
    public partial class HdrHostControl : UserControl
    {
        /// <summary>
        /// Number of slots in the viewport. ItemWidth is the host width divided by this, so a
        /// 300-wide ChildrenHost gives 100 per slot.
        /// </summary>
        public const int ItemVisibleCount = 3;
        /// <summary>
        /// Factor applied to DefaultDuration after each animated step, so consecutive animations in
        /// one batch run faster: 350 ms becomes 343 ms, then about 336 ms.
        /// </summary>
        public const float LongAnimationAccelerationRatio = 0.98f;
        /// <summary>
        /// Base duration that DefaultDuration returns to after each queue drain.
        /// </summary>
        public static TimeSpan DefaultTimeSpan = TimeSpan.FromMilliseconds(350);
        /// <summary>
        /// Static and mutable, so a shortened value is shared by all instances until
        /// ResetDefaultDuration runs. It also sets the polling interval in InitialAddItemsAsync.
        /// </summary>
        public static Duration DefaultDuration = DefaultTimeSpan;
        /// <summary>
        /// Static and set in each constructor, so the last constructed instance's width applies to
        /// all.
        /// </summary>
        public static double ItemWidth;
        /// <summary>
        /// Anchor of the window: the index of its model in ItemsSource is the first visible index.
        /// </summary>
        private HdrItemControl _firstItemControl;
        /// <summary>
        /// Scroll position, moved in whole ItemWidth steps: 0 shows entries 0 to 2, and 2*ItemWidth
        /// shows entries 2 to 4.
        /// </summary>
        private double _scrollOffset;
        private Status _status;
        /// <summary>
        /// Pending source changes as an action plus (index, item). Add entries are appended at the
        /// end whatever index they carry, while Remove entries carry the list index to take out.
        /// </summary>
        private Queue<KeyValuePair<NotifyCollectionChangedAction, (int Index, IBracketExtensionItem Item)>> _operationQueue = new Queue<KeyValuePair<NotifyCollectionChangedAction, (int, IBracketExtensionItem)>>();
        /// <summary>
        /// One entry per item, in arrival order. Reading Value builds the control through
        /// CreateItemContainer, which also adds it to the canvas.
        /// </summary>
        private List<Lazy<HdrItemControl>> _itemControls = new List<Lazy<HdrItemControl>>();

        /// <summary>
        /// Storyboard from the control's resources, started only when there are more entries than
        /// slots.
        /// </summary>
        private Storyboard _scrollThumbAnimation;
        private DoubleAnimation _scrollThumbWidthAnimation;
        private DoubleAnimation _scrollThumbOffsetAnimation;

        /// <summary>
        /// True only while Status is Default. It binds two-way by default, so a bound view model
        /// can see when the strip is busy.
        /// </summary>
        public static readonly DependencyProperty OperationsAllowedProperty =
            DependencyProperty.Register(
                nameof(OperationsAllowed), typeof(bool), typeof(HdrHostControl),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        public bool OperationsAllowed
        {
            get => (bool)GetValue(OperationsAllowedProperty);
            set => SetValue(OperationsAllowedProperty, value);
        }

        /// <summary>
        /// Callback invoked at the end of a merge.
        /// </summary>
        public static readonly DependencyProperty SelectResultProperty =
            DependencyProperty.Register(
                nameof(SelectResult), typeof(Action), typeof(HdrHostControl),
                new FrameworkPropertyMetadata(null)
            );
        public Action SelectResult
        {
            get => (Action)GetValue(SelectResultProperty);
            set => SetValue(SelectResultProperty, value);
        }

        /// <summary>
        /// A new source unhooks the old collection and loads the new one through
        /// OnItemsSourceChanged.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(ObservableCollection<IBracketExtensionItem>), typeof(HdrHostControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (s, e) => (s as HdrHostControl).OnItemsSourceChanged(e)));

        public ObservableCollection<IBracketExtensionItem> ItemsSource
        {
            get => (ObservableCollection<IBracketExtensionItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Status Status
        {
            get => _status;
            // Every status change also writes OperationsAllowed, a dependency property, so it has
            // to run on the control's thread.
            private set
            {
                _status = value;

                OperationsAllowed = value == Status.Default;
            }
        }

        public HdrHostControl()
        {
            InitializeComponent();

            InitScrollThumbAnimation();

            // Starts with hit testing and arrows off; the first queue drain or CancelMerge turns
            // them back on.
            Disable();
            
            Status = Status.Default;
            // Reads the XAML width, so it has to follow InitializeComponent.
            ItemWidth = ChildrenHost.Width / ItemVisibleCount;
        }

        private void InitScrollThumbAnimation()
        {
            _scrollThumbAnimation = Resources["ThumbStory"] as Storyboard;
                
            // The width and offset animations share a BackEase with slight overshoot;
            // ShowSrollThumb fills in their To values.
            _scrollThumbWidthAnimation = new DoubleAnimation()
            {
                EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.3 },
            };
                
            _scrollThumbOffsetAnimation = new DoubleAnimation()
            {
                EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.3 },
            };
        }

        /// <summary>
        /// Blocks input and arrows without touching Status.
        /// </summary>
        public void Disable()
        {
            IsHitTestVisible = false;
            DisableArrows();
        }

        public void BeginMerge()
        {
            // Not awaited; MergeAsync returns at once unless Status is Default.
            MergeAsync();
        }

        public void CancelMerge()
        {
            // Both buttons are enabled first, then CheckArrows turns off whichever cannot scroll
            // at the current offset.
            LeftButton.IsEnabled = true;
            RightButton.IsEnabled = true;

            CheckArrows();

            IsHitTestVisible = true;

            Status = Status.Default;
        }

        public void CancelMergeWithClear()
        { 
            // RemoveAll sets RemovingAll and returns at its first await, so CancelMerge puts
            // Status back to Default while the exiting controls are still waiting to leave the
            // canvas.
            RemoveAll();
            
            CancelMerge();
        }

        public async Task MergeAsync()
        {
            if (Status != Status.Default)
            {
                return;
            }

            Status = Status.Merging;

            // Queued changes are dropped because the merge clears the source at the end.
            _operationQueue.Clear();
            DisableArrows();

            // Entries that are not built or are hidden to the left or right are taken off the
            // canvas and out of the list first, so only the visible ones take part in the exit
            // sequence.
            _itemControls.Where(x => !x.IsValueCreated || x.Value.IsRightHidden || x.Value.IsLeftHidden).ToList()
                .ForEach(c =>
                {
                    ChildrenHost.Children.Remove(c.Value);

                    _itemControls.Remove(c);
                });

            // Entries leave one by one: each one exits while the later ones slide left into its
            // slot, and after one DefaultDuration it leaves the canvas. Three visible entries take
            // about three durations.
            for (int i = 0; i < _itemControls.Count; i++)
            {
                _itemControls[i].Value.GoToExit();

                for (int c = i + 1; c < _itemControls.Count ; c++)
                {
                    if (_itemControls[c].IsValueCreated)
                    {
                        _itemControls[c].Value.ShiftLeft();
                    }
                }

                await Task.Delay(DefaultDuration.TimeSpan);

                if (_itemControls[i].IsValueCreated)
                {
                    ChildrenHost.Children.Remove(_itemControls[i].Value);
                }
            }

            // Clearing the source unhooks its CollectionChanged handler before Reset empties the
            // canvas and state.
            ItemsSource = null;

            Reset();

            Status = Status.Default;

            // Status is back at Default before the callback, so a source assigned from it loads
            // directly instead of being queued.
            SelectResult?.Invoke();
        }

        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ObservableCollection<IBracketExtensionItem> oldValue)
            {
                oldValue.CollectionChanged -= OnSourceCollectionChanged;
            }

            if (e.NewValue is ObservableCollection<IBracketExtensionItem> newValue)
            {
                // Not awaited, so the handler is attached right after the load's synchronous part;
                // changes raised during the entry animations are queued while Status is Queuing.
                InitialAddItemsAsync(newValue);

                newValue.CollectionChanged += OnSourceCollectionChanged;
            }
        }
        
        /// <summary>
        /// Only Add, Remove and Reset change the queue; any other action just triggers a drain of
        /// what is already there.
        /// </summary>
        private async void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Each item in a multi-item event is queued with the same starting index.
                foreach (var item in e.NewItems.Cast<IBracketExtensionItem>())
                {
                    _operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, (int, IBracketExtensionItem)>(
                        e.Action, (e.NewStartingIndex, item)
                    ));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems.Cast<IBracketExtensionItem>())
                {
                    _operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, (int, IBracketExtensionItem)>(
                        e.Action, (e.OldStartingIndex, item)
                    ));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // RemoveAll clears the queue and leaves Status at RemovingAll while it waits, so
                // the drain below returns straight away.
                RemoveAll();
            }

            // If another operation is running, this returns at once and the entries wait for a
            // later drain. Arrow shifts and initial loads start one when they finish.
            await DequeueOperationsAsync();
        }

        private async Task DequeueOperationsAsync()
        {
            if (Status != Status.Default)
            {
                return;
            }

            Status = Status.Queuing;

            DisableArrows();

            while (_operationQueue.Count != 0)
            {
                // Changes are applied in arrival order, one per pass.
                var operation = _operationQueue.Dequeue();

                int actionIndex;
                Lazy<HdrItemControl> removedLazyItemControl = null;

                if (operation.Key == NotifyCollectionChangedAction.Add)
                {
                    actionIndex = InsertItem(operation.Value.Item);
                }
                else
                {
                    // The entry is looked up before RemoveItem drops it from the list, so its
                    // control can still be taken off the canvas after the exit animation.
                    if (operation.Value.Index >= 0 && operation.Value.Index < _itemControls.Count)
                    {
                        removedLazyItemControl = _itemControls[operation.Value.Index];
                    }

                    actionIndex = RemoveItem(operation.Value.Index);
                    
                    Analytics.Send(AnalyticsEventsEnum.SkyEdit_Hdr_Item_Remove, operation.Value.Item.ImageModel.Guid);
                }

                // Only changes inside the visible window wait for an animation; with entries 2 to
                // 4 shown, removing entry 6 costs no delay.
                var firstVisibleIndex = GetFirstVisibleItemIndex();
                var lastVisibleIndex = firstVisibleIndex + ItemVisibleCount;

                if (actionIndex >= firstVisibleIndex && actionIndex < lastVisibleIndex)
                {
                    // Each animated step shortens the shared duration by 2%, so a long batch
                    // speeds up; it is restored after the loop.
                    DefaultDuration = (Duration)(DefaultDuration.TimeSpan * LongAnimationAccelerationRatio);

                    await Task.Delay(DefaultDuration.TimeSpan);
                }

                // Leaving the canvas after the wait lets the exit animation be seen; off-screen
                // removals leave at once.
                if (operation.Key == NotifyCollectionChangedAction.Remove && removedLazyItemControl != null && removedLazyItemControl.IsValueCreated)
                {
                    ChildrenHost.Children.Remove(removedLazyItemControl.Value);
                }
            }

            ResetDefaultDuration();

            CheckArrows();
            // The thumb is resized and moved only here, once the queue is empty.
            ShowSrollThumb();

            IsHitTestVisible = true;

            Status = Status.Default;
        }

        private void ResetDefaultDuration()
        {
            DefaultDuration = DefaultTimeSpan;
        }
        
        private HdrItemControl CreateItemContainer(IBracketExtensionItem item)
        {
            var container = new HdrItemControl(item);
            // Places the control at its source index relative to the scroll: index 4 with offset
            // 200 and ItemWidth 100 starts at x=200. With no source the index counts as 0.
            var offset = (ItemsSource?.IndexOf(item) ?? 0) * ItemWidth - _scrollOffset;
            container.SetPosition(offset);

            // The control's Removing event turns into a source removal, which comes back as a
            // queued Remove.
            container.Removing += ItemControl_Removing;              
              
            ChildrenHost.Children.Add(container);
              
            return container;
        }
        
        private async Task InitialAddItemsAsync(IEnumerable<IBracketExtensionItem> items)
        {
            if (Status != Status.Default)
            {
                // Another operation is running: the items go ahead of any later change in the
                // queue and are drained once the status is back at Default.
                foreach (var item in items)
                {
                    _operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, (int, IBracketExtensionItem)>(
                        NotifyCollectionChangedAction.Add, (-1, item)
                    ));
                }

                // Polls every DefaultDuration until the running operation releases Status, then
                // drains.
                while (Status != Status.Default)
                {
                    await Task.Delay(DefaultDuration.TimeSpan);
                }

                await DequeueOperationsAsync();
                return;
            }

            // Queuing holds back changes raised during the entry animations; the drain at the end
            // picks them up.
            Status = Status.Queuing;

            foreach (var item in items)
            {
                _itemControls.Add(new Lazy<HdrItemControl>(() =>
                {
                    return CreateItemContainer(item);
                }));
            }
            
            if (_itemControls.Count > 0)
            {
                // Reading Value builds the first control so it can anchor the window.
                _firstItemControl = _itemControls[0].Value;

                // Only the first three controls are built. Each one is placed in its slot and
                // followed by a slightly shorter wait than the last, giving a staggered entry;
                // from 350 ms the first wait is about 336 ms.
                for (int i = 0; i < ItemVisibleCount && i < _itemControls.Count; i++)
                {
                    _itemControls[i].Value.SetPosition(ItemWidth * i);

                    DefaultDuration = (Duration)(DefaultDuration.TimeSpan * LongAnimationAccelerationRatio);

                    await Task.Delay(DefaultDuration.TimeSpan * LongAnimationAccelerationRatio);
                }
            }
            
            CheckArrows();

            Status = Status.Default;

            // Drains anything queued meanwhile. Even with an empty queue the drain restores the
            // duration, shows the thumb and re-enables hit testing.
            DequeueOperationsAsync().DontAwait();
        }

        /// <summary>
        /// Appends a control and returns its index so the caller can tell whether the change is in
        /// view.
        /// </summary>
        private int InsertItem(IBracketExtensionItem item)
        {
            int index = _itemControls.Count;

            _itemControls.Insert(index, new Lazy<HdrItemControl>(() =>
            {
                return CreateItemContainer(item);
            }));

            if (index == 0)
            {
                // The first entry becomes the window anchor, which builds it right away.
                _firstItemControl = _itemControls[index].Value;
            }

            var firstVisible = GetFirstVisibleItemIndex();

            // A new entry left of the window pushes the offset one slot on, so the same entries
            // stay visible.
            if (index < firstVisible)
            {
                _scrollOffset += ItemWidth;

                UpdatePositions();
            }
            else if (index >= firstVisible + ItemVisibleCount)
            {
                // Beyond the window the new entry stays unbuilt; only controls already built are
                // re-placed.
                UpdatePositions();
            }
            else
            {
                // Inside the window the later built controls slide right and the new one plays its
                // enter animation. With entries 0 and 1 shown, a third entry gets index 2 and
                // animates in.
                for (int i = index + 1; i < _itemControls.Count; i++)
                {
                    if (_itemControls[i].IsValueCreated)
                    {
                        _itemControls[i].Value.ShiftRightPumpy();
                    }
                }

                _itemControls[index].Value.GoToEnterPumpy();
            }

            return index;
        }

        private void UpdatePositions()
        {
            // Snaps each built control to index*ItemWidth minus the offset; with offset 100, index
            // 3 goes to x=200.
            foreach (var item in _itemControls.Where(i => i.IsValueCreated))
            {
                item.Value.SetPosition(_itemControls.IndexOf(item) * ItemWidth - _scrollOffset);
            }
        }

        private void ItemControl_Removing(HdrItemControl control)
        {
            // Removal requests are ignored while any operation runs.
            if (Status == Status.Default)
            { 
                ItemsSource.Remove(control.Model);
            }
        }

        private int RemoveItem(int itemIndex)
        {
            if (itemIndex >= 0)
            {
                // The source has already dropped the item, so if it was the anchor its model is
                // not found and the window start falls back to itemIndex. A negative itemIndex
                // changes nothing and is returned as is.
                var firstVisible = GetFirstVisibleItemIndex();

                if (firstVisible < 0)
                {
                    firstVisible = itemIndex;
                }

                Lazy<HdrItemControl> removedLazyItemControl;

                // With three slots this is the last entry being removed while scrolled. Everything
                // before it slides right and the offset backs up one slot so the window stays
                // full. With 5 entries showing 2 to 4, removing 4 shifts entries 0 to 3 right, the
                // offset goes from 200 to 100 and entry 1 becomes the anchor.
                if (firstVisible > 0 && itemIndex + ItemVisibleCount > (_itemControls.Count + 1))
                {
                    for (int i = 0; i < itemIndex; i++)
                    {
                        if (_itemControls[i].IsValueCreated)
                        {
                            _itemControls[i].Value.ShiftRight();
                        }
                    }

                    _scrollOffset -= ItemWidth;

                    _firstItemControl = _itemControls[firstVisible - 1].Value;
                }
                else
                {
                    // Otherwise the later entries slide left. Unbuilt ones up to one past the
                    // window are first built at their old slot, so the slot that opens fills with
                    // an animation.
                    for (int i = itemIndex + 1; i < _itemControls.Count; i++)
                    {
                        if (!_itemControls[i].IsValueCreated && i <= firstVisible + ItemVisibleCount)
                        {
                            _itemControls[i].Value.SetPosition(i * ItemWidth - _scrollOffset);
                        }

                        if (_itemControls[i].IsValueCreated)
                        {
                            _itemControls[i].Value.ShiftLeft();
                        }
                    }

                    // When the anchor itself goes, the next entry takes over; after RemoveAt it
                    // sits at the anchor's old index.
                    if (itemIndex == firstVisible || firstVisible == -1)
                    {
                        if (_itemControls.Count > 1)
                        {
                            _firstItemControl = _itemControls[firstVisible + 1].Value;
                        }
                    }
                }

                removedLazyItemControl = _itemControls[itemIndex];

                if (removedLazyItemControl.IsValueCreated)
                {
                    var removedItemControl = removedLazyItemControl.Value;

                    // Unhooked before exiting so the departing control cannot request another
                    // removal.
                    removedItemControl.Removing -= ItemControl_Removing;

                    // The control stays on the canvas here; DequeueOperationsAsync removes it
                    // after its wait.
                    removedItemControl.GoToExit();
                }

                _itemControls.RemoveAt(itemIndex);

                // An empty list resets the scroll state and clears the source, which also unhooks
                // its handler.
                if (_itemControls.Count == 0)
                {
                    _firstItemControl = null;
                    _scrollOffset = 0;
                    ItemsSource = null;
                }
            }

            return itemIndex;
        }

        /// <summary>
        /// Runs synchronously up to the delay, so callers see the list cleared and Status at
        /// RemovingAll when it returns.
        /// </summary>
        private async void RemoveAll()
        {
            Status = Status.RemovingAll;

            _operationQueue.Clear();

            // Nulling the source unhooks its handler, so no changes arrive during the exit.
            ItemsSource = null;

            DisableArrows();

            // Built controls are captured before the list is cleared so they can still leave the
            // canvas later.
            var exitingControls = _itemControls.Where(i => i.IsValueCreated).Select(i => i.Value).ToList();

            foreach (var lazyItemControl in exitingControls)
            {
                lazyItemControl.Removing -= ItemControl_Removing;

                lazyItemControl.GoToExit();
            }

            // Item state is dropped right away, so a source assigned during the exit delay starts
            // from an empty strip.
            _itemControls.Clear();
            _scrollOffset = 0;
            _firstItemControl = null;

            // Waits for the exit animations before the exiting controls leave the canvas.
            await Task.Delay(DefaultDuration.TimeSpan);

            exitingControls.ForEach(c => ChildrenHost.Children.Remove(c));

            Status = Status.Default;
        }

        /// <summary>
        /// Unlike RemoveAll, clears the canvas at once without exit animations; a merge calls it
        /// after animating the items out itself.
        /// </summary>
        private void Reset()
        {
            ChildrenHost.Children.Clear();
            _scrollOffset = 0;
            _firstItemControl = null;

            _itemControls.Clear();
        }

        /// <summary>
        /// Scrolls one slot back: the entry just left of the window is built if needed and all
        /// built controls slide right. Showing 2 to 4 at offset 200, the offset becomes 100 and
        /// entry 1 becomes the anchor.
        /// </summary>
        private async void OnLeftClick(object sender, RoutedEventArgs e)
        {
            if (Status != Status.Default)
            {
                return;
            }
            
            Status = Status.Shifting;

            _scrollOffset -= ItemWidth;

            // The lookup goes through the anchor, not the offset, so it still returns the old
            // first index.
            var firstVisible = GetFirstVisibleItemIndex();

            for (int i = 0; i < _itemControls.Count; i++)
            {
                if (_itemControls[i].IsValueCreated || i == firstVisible - 1)
                {
                    _itemControls[i].Value.ShiftRight();
                }
            }

            _firstItemControl = _itemControls[firstVisible - 1].Value;
            
            CheckArrows();
            
            // Status stays Shifting during the slide, so changes arriving meanwhile wait in the
            // queue and are drained afterwards.
            await Task.Delay(DefaultDuration.TimeSpan);

            Status = Status.Default;

            if (_operationQueue.Count != 0)
            {
                DequeueOperationsAsync().DontAwait();
            }

            Analytics.Send(AnalyticsEventsEnum.SkyEdit_Hdr_ArrowLeft, null);
        }

        /// <summary>
        /// Scrolls one slot forward. Built controls and those up to the entry just right of the
        /// window slide left; showing 0 to 2, entries 0 to 3 move, entry 1 becomes the anchor and
        /// the offset becomes ItemWidth.
        /// </summary>
        private async void OnRightClick(object sender, RoutedEventArgs e)
        {
            if (Status == Status.Shifting)
            {
                return;
            }
            
            Status = Status.Shifting;

            var firstVisible = GetFirstVisibleItemIndex();

            for (int i = 0; i < _itemControls.Count; i++)
            {
                if (_itemControls[i].IsValueCreated || i < firstVisible + 1 + ItemVisibleCount)
                {
                    _itemControls[i].Value.ShiftLeft();
                }
            }

            _firstItemControl = _itemControls[firstVisible + 1].Value;

            _scrollOffset += ItemWidth;
            
            CheckArrows();
            
            await Task.Delay(DefaultDuration.TimeSpan);
            
            Status = Status.Default;

            if (_operationQueue.Count != 0)
            {
                DequeueOperationsAsync().DontAwait();
            }

            Analytics.Send(AnalyticsEventsEnum.SkyEdit_Hdr_ArrowRight, null);
        }

        private void DisableArrows()
        {
            LeftButton.IsEnabled = false;
            RightButton.IsEnabled = false;
        }

        private int GetFirstVisibleItemIndex()
        {
            // Returns -1 when there is no source or the anchor's model is no longer in it.
            return ItemsSource?.IndexOf(_firstItemControl.Model) ?? -1;
        }

        private void CheckArrows()
        {
            // Left is on whenever the offset is above 0. Right stays on while the offset is below
            // the last full window: with 5 entries at width 100, until it reaches 200. With three
            // or fewer entries and offset 0, right stays off.
            if (_scrollOffset > 0)
            {
                LeftButton.IsEnabled = true;
            }
            else
            {
                LeftButton.IsEnabled = false;
            }

            if (_scrollOffset < ItemWidth * (_itemControls.Count - ItemVisibleCount))
            {
                RightButton.IsEnabled = true;
            }
            else
            {
                RightButton.IsEnabled = false;
            }
        }
    
        /// <summary>
        /// The thumb width is the viewport scaled by viewport/content, and its offset is the scroll
        /// scaled the same way. 5 entries at width 100 give ratio 0.6 and width 180, and offset 200
        /// maps to 120. An empty list leaves the thumb as it is.
        /// </summary>
        private void ShowSrollThumb()
        {
            if (_itemControls.Count == 0)
            {
                return;
            }
            
            var cnt = _itemControls.Count;
            var contentWidth = cnt * ItemWidth;
            var viewportWidth = ItemWidth * ItemVisibleCount;
            var ratio = viewportWidth / contentWidth;
            
            _scrollThumbWidthAnimation.To = (viewportWidth * ratio);
            ScrollThumb.BeginAnimation(FrameworkElement.WidthProperty, _scrollThumbWidthAnimation);

            _scrollThumbOffsetAnimation.To = (_scrollOffset * ratio);
            ThumbTranslate.BeginAnimation(TranslateTransform.XProperty, _scrollThumbOffsetAnimation);

            // The storyboard starts only when there is something to scroll.
            if (_itemControls.Count > ItemVisibleCount)
            {
                _scrollThumbAnimation.Begin();
            }
        }
    }
}
