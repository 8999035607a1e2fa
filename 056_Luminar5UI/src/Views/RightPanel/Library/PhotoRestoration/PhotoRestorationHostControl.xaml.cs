/*
 * Shows one animated card for each item of a bound observable collection and keeps the cards in
 * step with that collection. Setting the collection adds the cards one at a time, with a delay
 * that gets shorter each time. Later Add and Remove notifications go into a queue that is drained
 * only when Status is Default, while a Reset notification tears every card down at once. Status
 * acts as a busy lock shared by these paths, and its setter copies it into the inherited
 * OperationsAllowed flag. A card's remove button changes the source collection rather than the
 * card, and the notification that follows removes the card.
 */
using Common.UI;
using Luminar.DAM.Core.Extensions.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Status = Luminar5.UI.Views.RightPanel.Library.Status;

namespace Luminar5.UI.Views.RightPanel.Library.PhotoRestoration
{
    /// <summary>
    /// Interaction logic for PhotoRestorationHostControl.xaml
    /// </summary>
    public partial class PhotoRestorationHostControl : UserControl
    {
        /// <summary>
        /// Each added card multiplies the shared duration by this ratio, so a long list enters
        /// faster and faster; for example 350 ms becomes 343 ms, then about 336 ms.
        /// </summary>
        public const float LongAnimationAccelerationRatio = 0.98f;

        /// <summary>
        /// Static, so all hosts share the width that the most recently constructed host took from
        /// ChildrenHost.
        /// </summary>
        public static double ItemWidth;

        /// <summary>
        /// Base pacing for card entry and exit; both fields are static, so every host sees the
        /// shortening done during an initial add until ResetDefaultDuration restores
        /// DefaultTimeSpan.
        /// </summary>
        public static TimeSpan DefaultTimeSpan = TimeSpan.FromMilliseconds(350);
        public static Duration DefaultDuration = DefaultTimeSpan;

        /// <summary>
        /// Inherits down the element tree, so descendants can bind to it; only the Status setter
        /// writes it here.
        /// </summary>
        public static readonly DependencyProperty OperationsAllowedProperty
            = DependencyProperty.Register("OperationsAllowed", typeof(bool), typeof(PhotoRestorationHostControl),
                   new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        public bool OperationsAllowed
        {
            get { return (bool)GetValue(OperationsAllowedProperty); ; }
            set { SetValue(OperationsAllowedProperty, value); }
        }

        /// <summary>
        /// Callback run by BeginPhotoRestoration after the cards are cleared; a null value is
        /// skipped.
        /// </summary>
        public static readonly DependencyProperty SelectResultProperty
            = DependencyProperty.Register("SelectResult", typeof(Action), typeof(PhotoRestorationHostControl),
                   new FrameworkPropertyMetadata(null));
        public Action SelectResult
        {
            get { return (Action)GetValue(SelectResultProperty); ; }
            set { SetValue(SelectResultProperty, value); }
        }

        /// <summary>
        /// Two-way by default, so the null assignments made in this class flow back to the bound
        /// source; every change goes to OnItemsSourceChanged.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty
            = DependencyProperty.Register("ItemsSource",
                typeof(ObservableCollection<IExtensionItem>), typeof(PhotoRestorationHostControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (s, e) =>
                {
                    ((PhotoRestorationHostControl)s).OnItemsSourceChanged(e);
                }));

        public ObservableCollection<IExtensionItem> ItemsSource
        {
            get { return (ObservableCollection<IExtensionItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Busy lock for the queue, the initial add and the clearing paths; most of them start only
        /// from Default, but RemoveAll takes it regardless.
        /// </summary>
        private Status _status;
        public Status Status
        {
            get { return _status; }
            private set
            {
                _status = value;
                // OperationsAllowed is true only in Default, so it is false during Queuing,
                // Merging and RemovingAll.
                OperationsAllowed = value == Status.Default;
            }
        }

        /// <summary>
        /// Pending Add and Remove notifications with their items, in arrival order, held while
        /// Status is not Default.
        /// </summary>
        private Queue<KeyValuePair<NotifyCollectionChangedAction, IExtensionItem>> _operationQueue =
            new Queue<KeyValuePair<NotifyCollectionChangedAction, IExtensionItem>>();

        /// <summary>
        /// Cards in creation order, kept alongside ChildrenHost.Children; RemoveItem looks a card
        /// up here by its model.
        /// </summary>
        private List<PhotoRestorationItemControl> _itemControls = new List<PhotoRestorationItemControl>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PhotoRestorationHostControl"/> class.
        /// </summary>
        public PhotoRestorationHostControl()
        {
            InitializeComponent();

            // The host starts with hit testing off; DequeueOperations or CancelPhotoRestoration
            // turn it back on.
            Disable();

            Status = Status.Default;
            ItemWidth = ChildrenHost.Width;
        }

        public void Disable()
        {
            IsHitTestVisible = false;
        }

        public void BeginPhotoRestoration()
        {
            // Ignored while another operation runs, so a call made during clearing or queuing does
            // nothing.
            if(Status != Status.Default)
            {
                return;
            }
            // Merging holds the lock and clears OperationsAllowed while the cards and the source
            // are dropped.
            Status = Status.Merging;

            _operationQueue.Clear();
            // Nulling the source unhooks the old collection through OnItemsSourceChanged, so no
            // notification arrives while the cards are cleared.
            ItemsSource = null;
            Reset();
            Status = Status.Default;

            // The callback runs only after Status is back to Default, so a new ItemsSource it sets
            // is loaded rather than ignored.
            SelectResult?.Invoke();
        }

        public void CancelPhotoRestoration()
        {
            // Cancelling only restores input and the Default state; the cards, the queue and the
            // source are left as they are.
            IsHitTestVisible = true;
            Status = Status.Default;
        }

        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // The old collection is unhooked first so its later changes no longer reach this host.
            if (e.OldValue is ObservableCollection<IExtensionItem> oldCollection)
            {
                oldCollection.CollectionChanged -= OnSourceCollectionChanged;
            }

            if (e.NewValue is ObservableCollection<IExtensionItem> collection)
            {
                // Not awaited. It runs synchronously up to its first delay with Status set to
                // Queuing, so notifications from the subscription below are only queued until the
                // add finishes and drains them.
                InitialAddItemsAsync(collection);
                collection.CollectionChanged += OnSourceCollectionChanged;
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Each item of a multi-item notification becomes its own queue entry.
                foreach (var newItem in e.NewItems.Cast<IExtensionItem>())
                {
                    _operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, IExtensionItem>(e.Action, newItem));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var oldItem in e.OldItems.Cast<IExtensionItem>())
                {
                    _operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, IExtensionItem>(e.Action, oldItem));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset skips the queue and the Status check and clears every card at once.
                RemoveAll();
            }

            // Returns at once unless Status is Default; otherwise the entries stay queued for the
            // running operation to drain.
            DequeueOperations();
        }

        private void DequeueOperations()
        {
            if (Status != Status.Default)
            {
                return;
            }
            Status = Status.Queuing;

            // Only Remove entries act on the cards here; each one takes its card out of the list
            // and out of ChildrenHost.
            while (_operationQueue.Count != 0)
            {
                var item = _operationQueue.Dequeue();
                if (item.Key == NotifyCollectionChangedAction.Remove)
                {
                    var control = RemoveItem(item.Value);
                    ChildrenHost.Children.Remove(control);
                }
            }

            // After draining, the duration goes back to 350 ms and input is enabled, which also
            // ends the disabled state set in the constructor.
            ResetDefaultDuration();
            IsHitTestVisible = true;
            Status = Status.Default;
        }

        private void ResetDefaultDuration()
        {
            DefaultDuration = DefaultTimeSpan;
        }

        private async Task InitialAddItemsAsync(ObservableCollection<IExtensionItem> items)
        {
            if (Status != Status.Default)
            {
                return;
            }
            Status = Status.Queuing;

            // Every item gets a card; a copy is iterated so changes made meanwhile are queued.
            foreach (var item in items.ToList())
            {
                var control = new PhotoRestorationItemControl(item);


                control.Removing += ItemControl_Removing;
                _itemControls.Add(control);

                ChildrenHost.Children.Add(control);
                // The card was just added, so this holds for every card: each one shortens the
                // duration, plays the pumpy entry and waits that long before the next, so three
                // cards wait 343, 336 and about 329 ms.
                if (_itemControls.Count > 0)
                {
                    DefaultDuration = DefaultDuration.TimeSpan * LongAnimationAccelerationRatio;
                    control.GoToEnterPumpy();
                    await Task.Delay(DefaultDuration.TimeSpan);
                }
            }
            Status = Status.Default;

            // Drains whatever changed in the collection while the cards were being added.
            DequeueOperations();
        }

        private void ItemControl_Removing(PhotoRestorationItemControl control)
        {
            // Clicks made while the host is busy are ignored; otherwise removing the model from
            // the source raises a Remove notification, which is queued and then removes the card.
            if (Status == Status.Default)
            {
                ItemsSource.Remove(control.Model);
            }
        }

        private PhotoRestorationItemControl RemoveItem(IExtensionItem model)
        {
            // First throws InvalidOperationException if no card has this model.
            var control = _itemControls.First(x => x.Model == model);
            _itemControls.Remove(control);
            control.Removing -= ItemControl_Removing;

            if (_itemControls.Count == 0)
            {
                // Dropping the last card also drops the source collection and its subscription;
                // the two-way binding passes the null on, so the next collection set is bound again.
                ItemsSource = null;
            }

            // Starts the card's exit state; DequeueOperations takes it out of ChildrenHost right
            // after this returns.
            control.GoToExit();
            Common.Web.Helpers.Analytics.Send(Common.Infrastructure.Logics.Special.AnalyticsEventsEnum.PhotoRestorationControl_SelectionRemoved,
                model.ImageModel.Guid);

            return control;
        }

        private async void RemoveAll()
        {
            // RemovingAll holds off queue draining and card clicks until the delay below ends.
            Status = Status.RemovingAll;
            _operationQueue.Clear();
            // Unhooks the source, so no further notifications reach the host during teardown.
            ItemsSource = null;

            foreach (var item in _itemControls)
            {
                // Handlers are detached before the exit state so that a card clicked now can no
                // longer change the source.
                item.Removing -= ItemControl_Removing;
                item.GoToExit();
            }
            // Waiting one current duration gives the exit animations time to play before the cards
            // are dropped from the panel.
            await Task.Delay(DefaultDuration.TimeSpan);

            Reset();
            Status = Status.Default;
        }

        private void Reset()
        {
            // The panel and the card list are cleared together so they stay in step.
            ChildrenHost.Children.Clear();
            _itemControls.Clear();
        }
    }
}
