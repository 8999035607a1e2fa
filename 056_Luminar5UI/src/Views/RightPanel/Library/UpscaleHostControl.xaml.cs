/*
 * Hosts UpscaleItemControl views that mirror an ObservableCollection of IExtensionItem bound to
 * ItemsSource. Setting a collection adds a control per item with staggered enter animations and
 * then subscribes to its changes. Later adds and removes are queued and applied in order by
 * DequeueOperations, while a Reset exits everything after a delay. Queued changes are applied only
 * while Status is Default, and every Status assignment also sets OperationsAllowed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.DAM.Core.Extensions.Interfaces;
using System.Threading.Tasks;
using MahApps.Metro.Controls;

namespace Luminar5.UI.Views.RightPanel.Library;

	/// <summary>
	/// Interaction logic for UpscaleHostControl.xaml
	/// </summary>
	public partial class UpscaleHostControl : UserControl
	{
		/// <summary>
		/// Each item of an initial fill shortens the delay by 2%: the first waits 343 ms, the
		/// second 336.14 ms, and so on.
		/// </summary>
		public const float LongAnimationAccelerationRatio = 0.98f;
		public static TimeSpan DefaultTimeSpan = TimeSpan.FromMilliseconds(350);
		/// <summary>
		/// Static and shared by every instance. An initial fill shortens it, and
		/// ResetDefaultDuration restores it to 350 ms.
		/// </summary>
		public static Duration DefaultDuration = DefaultTimeSpan;
		/// <summary>
		/// Static and set from ChildrenHost.Width by each constructor, so the last host created
		/// sets it.
		/// </summary>
		public static double ItemWidth;

		public static readonly DependencyProperty OperationsAllowedProperty =
			DependencyProperty.Register(
				"OperationsAllowed",
				typeof(bool),
				typeof(UpscaleHostControl),
				new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty SelectResultProperty =
			DependencyProperty.Register(
				"SelectResult",
				typeof(Action),
				typeof(UpscaleHostControl),
				new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Two-way by default, so the nulls this control assigns pass on to the bound source.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register(
				nameof(ItemsSource),
				typeof(ObservableCollection<IExtensionItem>),
				typeof(UpscaleHostControl),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					(s, e) => ((UpscaleHostControl)s).OnItemsSourceChanged(e)));

		public bool OperationsAllowed
		{
			get => (bool)GetValue(OperationsAllowedProperty);
			set => SetValue(OperationsAllowedProperty, value);
		}

		public Action SelectResult
		{
			get => (Action)GetValue(SelectResultProperty);
			set => SetValue(SelectResultProperty, value);
		}

		public ObservableCollection<IExtensionItem> ItemsSource
		{
			get => (ObservableCollection<IExtensionItem>)GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		private Status _status;
		public Status Status
		{
			get => _status;
			private set
			{
				_status = value;
				OperationsAllowed = value == Status.Default;
			}
		}

		/// <summary>
		/// Pending (action, item) pairs, applied first-in first-out by DequeueOperations.
		/// </summary>
		private Queue<KeyValuePair<NotifyCollectionChangedAction, IExtensionItem>> _operationQueue =
			new Queue<KeyValuePair<NotifyCollectionChangedAction, IExtensionItem>>();

		private List<UpscaleItemControl> _itemControls = new List<UpscaleItemControl>();

		public UpscaleHostControl()
		{
			InitializeComponent();
			// Hit testing starts off and is turned on by DequeueOperations or CancelUpscale.
			Disable();
			Status = Status.Default;
			ItemWidth = ChildrenHost.Width;
		}

		public void Disable()
		{
			IsHitTestVisible = false;
		}

		/// <summary>
		/// Does nothing unless idle. Queued changes are dropped, ItemsSource is unbound and all
		/// controls are removed at once, without exit animations, before SelectResult runs.
		/// </summary>
		public void BeginUpscale()
		{
			if (Status != Status.Default)
			{
				return;
			}

			Status = Status.Merging;
			_operationQueue.Clear();
			ItemsSource = null;
			Reset();
			Status = Status.Default;
			SelectResult?.Invoke();
		}

		public void CancelUpscale()
		{
			IsHitTestVisible = true;
			Status = Status.Default;
		}

		private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is ObservableCollection<IExtensionItem> oldSource)
			{
				oldSource.CollectionChanged -= OnSourceCollectionChanged;
			}

			if (e.NewValue is ObservableCollection<IExtensionItem> newSource)
			{
				// The task is not awaited, so the subscription happens after the first item is
				// added. Changes raised during the fill only queue while Status is Queuing.
				InitialAddItemsAsync(newSource);
				newSource.CollectionChanged += OnSourceCollectionChanged;
			}
		}

		private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Add and Remove queue one entry per item and Reset removes everything; any other
			// action only triggers the flush attempt.
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				foreach (IExtensionItem item in e.NewItems.Cast<IExtensionItem>())
				{
					_operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, IExtensionItem>(e.Action, item));
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				foreach (IExtensionItem item in e.OldItems.Cast<IExtensionItem>())
				{
					_operationQueue.Enqueue(new KeyValuePair<NotifyCollectionChangedAction, IExtensionItem>(e.Action, item));
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				// RemoveAll sets Status to RemovingAll before it first awaits, so the
				// DequeueOperations call below returns without work.
				RemoveAll();
			}

			DequeueOperations();
		}

		private void DequeueOperations()
		{
			if (Status != Status.Default)
			{
				return;
			}

			Status = Status.Queuing;
			while (_operationQueue.Count != 0)
			{
				var operation = _operationQueue.Dequeue();
				if (operation.Key == NotifyCollectionChangedAction.Remove)
				{
					// RemoveItem starts the exit animation, and the control then leaves
					// ChildrenHost at once.
					UpscaleItemControl control = RemoveItem(operation.Value);
					ChildrenHost.Children.Remove(control);
				}
				else if (operation.Key == NotifyCollectionChangedAction.Add)
				{
					var control = new UpscaleItemControl(operation.Value);
					control.Removing += ItemControl_Removing;
					_itemControls.Add(control);
					ChildrenHost.Children.Add(control);
					control.GoToEnterPumpy();
				}
			}

			// Restores the 350 ms duration that an initial fill shortened.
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
			// Each item in a snapshot of the collection gets a control.
			foreach (IExtensionItem item in items.ToList())
			{
				var control = new UpscaleItemControl(item);
				control.Removing += ItemControl_Removing;
				_itemControls.Add(control);
				ChildrenHost.Children.Add(control);
				if (_itemControls.Count > 0)
				{
					DefaultDuration = DefaultDuration.TimeSpan * LongAnimationAccelerationRatio;
					control.GoToEnterPumpy();
					// Waiting the shrinking duration staggers the enter animations.
					await Task.Delay(DefaultDuration.TimeSpan);
				}
			}
			Status = Status.Default;
			// Applies changes that were queued while the fill ran.
			DequeueOperations();
		}

		private void ItemControl_Removing(UpscaleItemControl control)
		{
			// Removes the model only when idle; the resulting collection change then queues and
			// applies the removal.
			if (Status == Status.Default)
			{
				ItemsSource.Remove(control.Model);
			}
		}

		private UpscaleItemControl RemoveItem(IExtensionItem model)
		{
			// First throws InvalidOperationException if no control wraps this model.
			UpscaleItemControl control = _itemControls.First(x => x.Model == model);
			_itemControls.Remove(control);
			control.Removing -= ItemControl_Removing;
			if (_itemControls.Count == 0)
			{
				// Clearing ItemsSource after the last control unsubscribes from the collection; the
				// two-way binding passes the null on, so the next collection set is bound again.
				ItemsSource = null;
			}

			control.GoToExit();
			Analytics.Send(AnalyticsEventsEnum.SmartObjectBrush_Remove_Single, model.ImageModel.Guid);
			return control;
		}

		/// <summary>
		/// Starts exit animations on all controls, waits one DefaultDuration, then clears the
		/// children and the control list.
		/// </summary>
		private async void RemoveAll()
		{
			Status = Status.RemovingAll;
			_operationQueue.Clear();
			ItemsSource = null;
			foreach (UpscaleItemControl control in _itemControls)
			{
				control.Removing -= ItemControl_Removing;
				control.GoToExit();
			}

			await Task.Delay(DefaultDuration.TimeSpan);
			Reset();
			Status = Status.Default;
		}

		private void Reset()
		{
			ChildrenHost.Children.Clear();
			_itemControls.Clear();
		}
	}
