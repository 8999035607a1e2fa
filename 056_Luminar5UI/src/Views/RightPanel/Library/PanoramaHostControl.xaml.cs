/*
 * Hosts a horizontal strip of PanoramaItemControl children, three visible at a time, that mirrors
 * the ObservableCollection bound to ItemsSource and animates each change. A new collection is laid
 * out by InitialAddItemsAsync, and later Add and Remove notifications are queued and drained one
 * at a time by DequeueOperationsAsync. Status acts as a shared lock: each async path starts only
 * from Default, sets its own status and returns to Default, and OperationsAllowed follows it.
 * _itemControls, _firstItemControl and _scrollOffset describe the layout, with an item placed at
 * index times ItemWidth minus the offset.
 */
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Luminar5.UI.Views.RightPanel.Library
{   
    public partial class PanoramaHostControl : UserControl
    {
        /// <summary>
        /// Base delay for every wait in this control, in step with the item animations.
        /// </summary>
        public static TimeSpan DefaultTimeSpan = TimeSpan.FromMilliseconds(350);
        /// <summary>
        /// Static and mutable, so all instances share it: DequeueOperationsAsync shortens it per
        /// visible operation and ResetDefaultDuration restores it to DefaultTimeSpan.
        /// </summary>
        public static Duration DefaultDuration = DefaultTimeSpan;

        /// <summary>
        /// Bindable mirror of Status == Default, written by the Status setter so outside UI can
        /// tell when the strip is busy.
        /// </summary>
        public static readonly DependencyProperty OperationsAllowedProperty =
            DependencyProperty.Register(nameof(OperationsAllowed), typeof(bool), typeof(PanoramaHostControl),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Invoked at the end of MergeAsync, after the strip has been cleared.
        /// </summary>
        public static readonly DependencyProperty SelectResultProperty = 
            DependencyProperty.Register(nameof(SelectResult), typeof(Action), typeof(PanoramaHostControl),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Invoked at the end of RemoveAllAsync, after a Reset notification from the source
        /// collection.
        /// </summary>
        public static readonly DependencyProperty AllImagesRemovedProperty =
            DependencyProperty.Register(nameof(AllImagesRemoved), typeof(Action), typeof(PanoramaHostControl),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Changing this unhooks the old collection and lays out the new one; RemoveItem,
        /// RemoveAllAsync and MergeAsync set it to null, which only unhooks.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = 
            DependencyProperty.Register(nameof(ItemsSource), typeof(ObservableCollection<IBracketExtensionItem>), typeof(PanoramaHostControl),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (s, e) => { ((PanoramaHostControl)s).OnItemsSourceChanged(e); }));

        /// <summary>
        /// Number of item slots that fit in ChildrenHost; it drives ItemWidth, the visible-zone
        /// test in InsertItem and the scroll thumb ratio.
        /// </summary>
        public const int ItemVisibleCount = 3;

        /// <summary>
        /// Factor applied to DefaultDuration after each visible queued operation. For example,
        /// after ten such operations the delay is 350 × 0.98^10 ≈ 286 ms.
        /// </summary>
        public const float LongAnimationAccelerationRatio = 0.98f;

        /// <summary>
        /// Width of one slot, set in the constructor as ChildrenHost.Width / 3 (300 gives 100).
        /// Being static, the last constructed instance sets it for all.
        /// </summary>
        public static double ItemWidth;

        /// <summary>
        /// Receives the removed item's IsVideo flag when the user removes an item while the strip
        /// is idle.
        /// </summary>
        public Action<bool> ItemRemoved { get; set; }
        /// <summary>
        /// Raised by Reset, so it fires after both MergeAsync and RemoveAllAsync.
        /// </summary>
        public Action ItemsRemoved { get; set; }
        /// <summary>
        /// Raised only by InitialAddItemsAsync with the image models of the initial items; queued
        /// inserts do not raise it.
        /// </summary>
        public Action<List<IDAMImageModel>> ItemsAdded { get; set; }

        public bool OperationsAllowed
        {
            get { return (bool)GetValue(OperationsAllowedProperty); }
            set { SetValue(OperationsAllowedProperty, value); }
        }

        public Action SelectResult
        {
            get { return (Action)GetValue(SelectResultProperty); }
            set { SetValue(SelectResultProperty, value); }
        }

        public Action AllImagesRemoved
        {
            get { return (Action)GetValue(AllImagesRemovedProperty); }
            set { SetValue(AllImagesRemovedProperty, value); }
        }

        public ObservableCollection<IBracketExtensionItem> ItemsSource
        {
            get { return (ObservableCollection<IBracketExtensionItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Pending changes from the source collection; only Add and Remove keys are ever enqueued.
        /// Cleared by MergeAsync and RemoveAllAsync.
        /// </summary>
        private Queue<KeyValuePair<NotifyCollectionChangedAction, IBracketExtensionItem>> _operationQueue =
                new Queue<KeyValuePair<NotifyCollectionChangedAction, IBracketExtensionItem>>();

        /// <summary>
        /// Controls in display order; a control's index here is its slot in the strip.
        /// </summary>
        private List<PanoramaItemControl> _itemControls = new List<PanoramaItemControl>();

        /// <summary>
        /// Leftmost control in the visible zone; null only when the strip is empty.
        /// </summary>
        private PanoramaItemControl _firstItemControl;

        /// <summary>
        /// Horizontal scroll in pixels; it only moves in whole ItemWidth steps and is 0 when the
        /// strip is empty.
        /// </summary>
        private double _scrollOffset;

        private Status _status;
        public Status Status
        {
            get 
            { 
                return _status; 
            }
            // Any status other than Default turns OperationsAllowed off for bound UI.
            private set
            {
                _status = value;
                OperationsAllowed = value == Status.Default;
            }
        }

        private Storyboard _scrollThumbAnimation;
        private DoubleAnimation _scrollThumbWidthAnimation;
        private DoubleAnimation _scrollThumbOffsetAnimation;

        #region Constructors

        public PanoramaHostControl()
        {
            InitializeComponent();

            InitScrollThumbAnimation();

            // Starts non-hit-testable with arrows off; input is enabled again only when a queue
            // drain or CancelMerge finishes.
            Disable();

            Status = Status.Default;
            ItemWidth = ChildrenHost.Width / ItemVisibleCount;
        }

        private void InitScrollThumbAnimation()
        {
            // Null if the resource is missing or is not a Storyboard. The two DoubleAnimations set
            // no Duration, so WPF's automatic one-second default applies, with a slight BackEase
            // overshoot.
            _scrollThumbAnimation = Resources["ThumbStory"] as Storyboard;
            _scrollThumbWidthAnimation = new DoubleAnimation() { EasingFunction = new BackEase() { EasingMode = EasingMode.EaseOut, Amplitude = 0.3 } };
            _scrollThumbOffsetAnimation = new DoubleAnimation() { EasingFunction = new BackEase() { EasingMode = EasingMode.EaseOut, Amplitude = 0.3 } };
        }

        #endregion Constructors

        // Methods

        public void Disable()
        {
            IsHitTestVisible = false;
            DisableArrows();
        }

        public void BeginMerge()
        {
            // Fire-and-forget: the returned task is not observed.
            MergeAsync();
        }

        public void CancelMerge()
        {
            // Both buttons are switched on first, but CheckArrows right after leaves each enabled
            // only if items are hidden on its side.
            LeftButton.IsEnabled = true;
            RightButton.IsEnabled = true;

            CheckArrows();

            IsHitTestVisible = true;
            Status = Status.Default;
        }

        public async Task MergeAsync()
        {
            // Ignored while another operation is running.
            if (Status != Status.Default)
            {
                return;
            }

            Status = Status.Merging;

            // Pending changes are dropped because the whole strip is about to be cleared.
            _operationQueue.Clear();
            DisableArrows();

            // Remove hidden items
            var hidden = _itemControls.Where(x => x.IsRightHidden || x.IsLeftHidden).ToList();
            // Hidden controls are removed at once with no animation, so the exit sequence below
            // runs only on the visible ones.
            foreach (var item in hidden)
            {
                ChildrenHost.Children.Remove(item);
                _itemControls.Remove(item);
            }

            // Each visible item exits in turn while the items after it slide left one slot; with
            // three visible items this takes about 3 × 350 ms. The list itself is emptied later by
            // Reset.
            for (int i = 0; i < _itemControls.Count; i++)
            {
                _itemControls[i].GoToExit();

                for (int j = i + 1; j < _itemControls.Count; j++)
                {
                    _itemControls[j].ShiftLeft();
                }
                await Task.Delay(DefaultDuration.TimeSpan);
                ChildrenHost.Children.Remove(_itemControls[i]);
            }

            // Unhooks the collection before Reset so no further notifications reach the queue.
            ItemsSource = null;

            Reset();
            Status = Status.Default;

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
                // Not awaited: layout runs asynchronously using a snapshot, while the handler is
                // attached at once so later changes are queued.
                InitialAddItemsAsync(newValue.ToList());
                newValue.CollectionChanged += OnSourceCollectionChanged;
            }
        }

        private async void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each changed item becomes its own queue entry, so a multi-item change is
                    // animated one item at a time.
                    foreach (var item in e.NewItems.Cast<IBracketExtensionItem>().ToList())
                    {
                        _operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, IBracketExtensionItem>(e.Action, item));
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems.Cast<IBracketExtensionItem>().ToList())
                    {
                        _operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, IBracketExtensionItem>(e.Action, item));
                    }
                    break;
                // Reset bypasses the queue; RemoveAllAsync also clears it. Other actions such as
                // Move or Replace enqueue nothing but still trigger a drain.
                case NotifyCollectionChangedAction.Reset:
                    await RemoveAllAsync();
                    break;
            }

            // If another operation holds Status, this returns at once and the entries wait for the
            // next drain.
            await DequeueOperationsAsync();
        }

        private async Task DequeueOperationsAsync()
        {
            // Only one drain runs at a time; entries left here are picked up by whichever path
            // calls this next from Default.
            if (Status != Status.Default) return;

            Status = Status.Queuing;

            DisableArrows();

            while (_operationQueue.Count != 0)
            {

                var operation = _operationQueue.Dequeue();
                PanoramaItemControl resultControl;

                if (operation.Key == NotifyCollectionChangedAction.Add)
                {
                    resultControl = InsertItem(operation.Value);
                }
                else
                {
                    resultControl = RemoveItem(operation.Value);
                }

                // Waits only when the affected control is in the visible zone, and shortens the
                // next wait by 2% so long batches speed up; hidden changes apply with no delay.
                if (!resultControl.IsLeftHidden && !resultControl.IsRightHidden)
                {
                    DefaultDuration = DefaultDuration.TimeSpan * LongAnimationAccelerationRatio;
                    await Task.Delay(DefaultDuration.TimeSpan);
                }

                // A removed control stays in ChildrenHost during the wait so its exit animation,
                // started in RemoveItem, can finish.
                if (operation.Key == NotifyCollectionChangedAction.Remove)
                {
                    ChildrenHost.Children.Remove(resultControl);
                }
            }

            // After the batch the duration returns to 350 ms, and arrows, thumb and hit testing
            // are restored before Status goes back to Default.
            ResetDefaultDuration();
            CheckArrows();
            ShowSrollThumb();
            IsHitTestVisible = true;

            Status = Status.Default;
        }

        private void ResetDefaultDuration()
        {
            // Reset default duration for next use (if it was altered)
            DefaultDuration = DefaultTimeSpan;
        }

        private async Task InitialAddItemsAsync(List<IBracketExtensionItem> items)
        {
            // Another operation is running: queue the items, poll every DefaultDuration until
            // Status is Default, then drain them.
            if (Status != Status.Default)
            {
                // Another operation is running: the items go ahead of any later change in the
                // queue and are drained once the status is back at Default.
                foreach (var item in items)
                {
                    _operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, IBracketExtensionItem>(NotifyCollectionChangedAction.Add, item));
                }

                while (Status != Status.Default)
                {
                    await Task.Delay(DefaultDuration.TimeSpan);
                }

                await DequeueOperationsAsync();
                return;
            }

            Status = Status.Queuing;

            foreach (var item in items)
            {
                var control = new PanoramaItemControl(item);
                control.Removing += ItemControl_Removing;
                _itemControls.Add(control);
                ChildrenHost.Children.Add(control);
            }

            // Items are placed one slot apart from x = 0; only the first three wait between
            // placements, so the visible ones appear staggered and the rest are placed at once.
            if (_itemControls.Count > 0)
            {
                ItemsAdded?.Invoke(_itemControls.Select(x => x.Model.ImageModel).ToList());
                _firstItemControl = _itemControls[0];
                for (int i = 0; i < _itemControls.Count; i++)
                {
                    _itemControls[i].SetPosition(ItemWidth * i);

                    CheckArrows();

                    if (i < ItemVisibleCount) await Task.Delay(DefaultDuration.TimeSpan);
                }
            }

            Status = Status.Default;
            // Not awaited; drains changes queued while the initial layout was running.
            DequeueOperationsAsync();
        }

        private PanoramaItemControl InsertItem(IBracketExtensionItem item)
        {
            var resultControl = new PanoramaItemControl(item);
            resultControl.Removing += ItemControl_Removing;
            // New items are always appended, so the inserted index equals the previous count.
            var insertedIndex = _itemControls.Count;
            _itemControls.Insert(insertedIndex, resultControl);

            ChildrenHost.Children.Insert(insertedIndex, resultControl);

            // An insert into an empty strip makes that control the first visible one.
            if (_itemControls.Count <= ItemVisibleCount && insertedIndex == 0)
            {
                _firstItemControl = resultControl;
            }

            var firstControlRealIndex = _itemControls.IndexOf(_firstItemControl);

            // An item placed left of the view moves the offset by one slot so the visible items
            // keep their positions.
            if (insertedIndex < firstControlRealIndex)
            {
                _scrollOffset += ItemWidth;
                UpdatePositions();

                return resultControl;
            }
            else if (insertedIndex >= firstControlRealIndex + ItemVisibleCount)
            {
                UpdatePositions();
                return resultControl;
            }

            // "Pumpy" insert (inserted item is within visible zone)
            for (int i = 0; i < _itemControls.Count; i++)
            {
                if (i > insertedIndex)
                {
                    _itemControls[i].ShiftRightPumpy();
                }
            }

            // Places the control at its slot, for example index 2, offset 0 and width 100 give x =
            // 200, then plays its enter animation.
            resultControl.SetPosition(insertedIndex * ItemWidth - _scrollOffset);

            resultControl.GoToEnterPumpy();

            return resultControl;
        }

        private void UpdatePositions()
        {
            foreach (var item in _itemControls)
            {
                // Example: index 4, offset 200 and width 100 give x = 200, the third visible slot.
                item.SetPosition(_itemControls.IndexOf(item) * ItemWidth - _scrollOffset);
            }
        }

        private void ItemControl_Removing(PanoramaItemControl control)
        {
            // Requests outside Default are ignored; removing from ItemsSource raises Remove, which
            // goes through the queue and RemoveItem.
            if (Status == Status.Default)
            {
                ItemsSource.Remove(control.Model);
                ItemRemoved?.Invoke(control.Model.ImageModel.IsVideo);
            }
        }

        private PanoramaItemControl RemoveItem(IBracketExtensionItem model)
        {
            // First throws if no control holds this model.
            var modelControl = _itemControls.First(x => x.Model == model);
            var modelControlRealIndex = _itemControls.IndexOf(modelControl);
            var firstControlRealIndex = _itemControls.IndexOf(_firstItemControl);

            // Hidden items on the right slide in to fill the gap; a removed first control passes
            // the first role to its right neighbour.
            if (_itemControls.Any(x => x.IsRightHidden))
            {
                /* SCENARIO 1: removed item is not newest AND there are more hidden elements from the RIGHT

                    [..] - portion of panorama within visible zone
                    LeftButtonEnabled  = true 
                    RightButtonEnabled = false 

                    0 1 2 3 [4] 5 6 
                    1 2 3 V [4] 5 6     >>>     1 2 3 [4] 5 6 V <<< 



                 * SCENARIO 2: removed item is not newest AND there are more hidden elements from the LEFT
                 *
                       0 1 2 [3] 4 5 
                       V 0 1 [2] 3 4 5     >>>     0 1 2 [3] 4 5 V <<< 


                 * SCENARIO 3: removed item IS newest OR there is no hidden elements from either side
                 *
                       ... 3 [4] 5
                       ... V [3] 4 5     >>>     ... [4] 5 V <<< 

                */

                    for (int i = modelControlRealIndex + 1; i < _itemControls.Count; i++)
                    {
                        _itemControls[i].ShiftLeft();
                    }

                    if (modelControlRealIndex == firstControlRealIndex)
                    {
                        _firstItemControl = _itemControls[firstControlRealIndex + 1];
                    }
            }
            else if (_itemControls.Any(x => x.IsLeftHidden))
            {
                // With hidden items only on the left, the items before the gap slide right, the
                // offset drops one slot, and the left neighbour becomes first.
                for (int i = 0; i < modelControlRealIndex; i++)
                {
                    _itemControls[i].ShiftRight();
                }

                _scrollOffset -= ItemWidth;

                _firstItemControl = _itemControls[firstControlRealIndex - 1];
            }
            else
            {
                // Nothing is hidden: later items close the gap, and the next control becomes first
                // only if one remains.
                for (int i = modelControlRealIndex + 1; i < _itemControls.Count; i++)
                {
                    _itemControls[i].ShiftLeft();
                }

                if (modelControlRealIndex == firstControlRealIndex)
                {
                    if (_itemControls.Count > 1)
                    {
                        _firstItemControl = _itemControls[firstControlRealIndex + 1];
                    }
                }
            }

            // The control leaves the list but stays in ChildrenHost; DequeueOperationsAsync
            // removes it from there after the exit animation.
            _itemControls.Remove(modelControl);
            modelControl.Removing -= ItemControl_Removing;

            if (_itemControls.Count == 0)
            {
                _firstItemControl = null;
                _scrollOffset = 0;

                // Emptying the strip also unhooks the source collection through the ItemsSource
                // change callback.
                ItemsSource = null;
            }

            modelControl.GoToExit();

            Common.Web.Helpers.Analytics.Send(Common.Infrastructure.Logics.Special.AnalyticsEventsEnum.FileDeleted, model?.ImageModel?.Guid);

            return modelControl;
        }

        private async Task RemoveAllAsync()
        {
            Status = Status.RemovingAll;

            // Pending changes are meaningless once everything is gone.
            _operationQueue.Clear();

            ItemsSource = null;

            DisableArrows();

            // Handlers are detached before the exit animations so a control cannot request its own
            // removal while leaving.
            for (int i = 0; i < _itemControls.Count; i++)
            {
                _itemControls[i].Removing -= ItemControl_Removing;
                _itemControls[i].GoToExit();
            }

            // One shared delay covers all exit animations, which run in parallel.
            await Task.Delay(DefaultDuration.TimeSpan);

            Reset();

            Status = Status.Default;

            AllImagesRemoved?.Invoke();
        }

        private void Reset()
        {
            // Clears visuals and layout state; also called by MergeAsync.
            ChildrenHost.Children.Clear();
            ItemsRemoved?.Invoke();
            _scrollOffset = 0;
            _firstItemControl = null;
            _itemControls.Clear();
        }

        private async void OnLeftClick(object sender, RoutedEventArgs e)
        {
            if (Status != Status.Default)
            {
                return;
            }

            Status = Status.Shifting;

            // Scrolls back one slot: the offset drops by ItemWidth, the left neighbour becomes
            // first, and every control moves right.
            _scrollOffset -= ItemWidth;
            _firstItemControl = _itemControls[_itemControls.IndexOf(_firstItemControl) - 1];

            foreach (var item in _itemControls)
            {
                item.ShiftRight();
            }

            CheckArrows();

            // Keeps Status at Shifting for the animation time so clicks during the slide are
            // ignored.
            await Task.Delay(DefaultDuration.TimeSpan);

            Status = Status.Default;

            Common.Web.Helpers.Analytics.Send(Common.Infrastructure.Logics.Special.AnalyticsEventsEnum.BeforeOptionsShow);
        }

        private async void OnRightClick(object sender, RoutedEventArgs e)
        {
            if (Status != Status.Default)
            {
                return;
            }

            Status = Status.Shifting;

            // Mirror of OnLeftClick: the offset grows by one slot, the right neighbour becomes
            // first, and every control moves left.
            _scrollOffset += ItemWidth;
            _firstItemControl = _itemControls[_itemControls.IndexOf(_firstItemControl) + 1];

            foreach (var item in _itemControls)
            {
                item.ShiftLeft();
            }

            CheckArrows();

            await Task.Delay(DefaultDuration.TimeSpan);

            Status = Status.Default;

            Common.Web.Helpers.Analytics.Send(Common.Infrastructure.Logics.Special.AnalyticsEventsEnum.AfterOptionsShow);
        }

        private void DisableArrows()
        {
            LeftButton.IsEnabled = false;
            RightButton.IsEnabled = false;
        }

        /// <summary>
        /// Each arrow is enabled only if some control is hidden on its side.
        /// </summary>
        private void CheckArrows()
        {
            if (_itemControls.Any(x => x.IsLeftHidden)) LeftButton.IsEnabled = true;
            else LeftButton.IsEnabled = false;

            if (_itemControls.Any(x => x.IsRightHidden)) RightButton.IsEnabled = true;
            else RightButton.IsEnabled = false;
        }

        private void ShowSrollThumb()
        {
            if (_itemControls.Count == 0)
            {
                return;
            }
            // Thumb width and offset scale by visible width over total width. For example, 6 items
            // of width 100 give a ratio of 0.5, a 150-pixel thumb, and an offset of 200 mapped to
            // 100.
            var panoramaWidth = _itemControls.Count * ItemWidth;
            var panoramaVisibleWidth = ItemWidth * ItemVisibleCount;
            var visibleWidthRatio = panoramaVisibleWidth / panoramaWidth;

            _scrollThumbWidthAnimation.To = panoramaVisibleWidth * visibleWidthRatio;
            ScrollThumb.BeginAnimation(WidthProperty, _scrollThumbWidthAnimation);

            _scrollThumbOffsetAnimation.To = _scrollOffset * visibleWidthRatio;
            ThumbTranslate.BeginAnimation(TranslateTransform.XProperty, _scrollThumbOffsetAnimation);

            // The thumb storyboard starts only when more items exist than fit in view.
            if (_itemControls.Count > ItemVisibleCount)
            {
                _scrollThumbAnimation.Begin();
            }
        }
    }
}
