/*
 * Lets a user reorder ListBox items by dragging an element inside an item, and reports each move
 * through a command. Setting MoveCommand on a ListBox stores one instance of this class on that
 * ListBox, and that instance holds the drag state. Behaviors attached to elements in item
 * templates only route their events through the enclosing ListBox to it. Left-button mouse moves
 * start a WPF drag that carries the item's DataContext, an adorner follows the cursor while the
 * list scrolls near its edges, and a drop on an item executes MoveCommand with the dragged and
 * target data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Common.Filters.DataModels;
using Common.MVVM.Helper;
using Common.UserControls.Controls;

namespace Common.Filters.Behaviors
{
    public class ListBoxItemsReorderBehavior : Behavior<FrameworkElement>
    {
        #region Static dependencies

        /// <summary>
        /// Holds the per-ListBox instance that owns the drag state; it is only stored as a value
        /// and never attached, so its AssociatedObject stays null.
        /// </summary>
        public static readonly DependencyProperty ItemsReorderBehaviorProperty = DependencyProperty.RegisterAttached(
            "ItemsReorderBehavior", typeof(ListBoxItemsReorderBehavior), typeof(ListBoxItemsReorderBehavior));

        /// <summary>
        /// Set on the behavior itself, which is a DependencyObject, not on its element; this is why
        /// OnAttached reads GetAllowDragByThisElement(this).
        /// </summary>
        public static readonly DependencyProperty AllowDragByThisElementProperty = DependencyProperty.RegisterAttached(
            "AllowDragByThisElement", typeof(bool), typeof(ListBoxItemsReorderBehavior),
            new PropertyMetadata(false, AllowDragByThisElementPropertyChanged));

        public static readonly DependencyProperty MoveCommandProperty = DependencyProperty.RegisterAttached(
            "MoveCommand", typeof(ICommand), typeof(ListBoxItemsReorderBehavior),
            new PropertyMetadata(null, MoveCommandPropertyChanged));

        #endregion
        #region Fields


        private const double ScrollingTolerancePixels = 60;
        private const double ScrollingOffsetPixels = 20;
        private const int MinMouseMovements = 2;

        /// <summary>
        /// Static, so every instance and every ListBox share one count; it is reset when a move
        /// arrives without the left button and after each drop.
        /// </summary>
        private static int _countMouseMovements = 0;

        /// <summary>
        /// Format name for the drag data, taken from the class's full type name; a drop whose data
        /// has no entry under this name yields null and is ignored.
        /// </summary>
        private readonly string FormatSpecifier = typeof(ListBoxItemsReorderBehavior).FullName;

        private Point _dragStartPoint;
        private bool _drag;
        private double _dragStartVerticalOffset;
        private DragAdorner _dragAdorner;


        #endregion
        #region Static methods

        public static ListBoxItemsReorderBehavior GetItemsReorderBehavior(DependencyObject obj)
        {
            return (ListBoxItemsReorderBehavior)obj.GetValue(ItemsReorderBehaviorProperty);
        }

        public static void SetItemsReorderBehavior(DependencyObject obj, ListBoxItemsReorderBehavior value)
        {
            obj.SetValue(ItemsReorderBehaviorProperty, value);
        }

        public static bool GetAllowDragByThisElement(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDragByThisElementProperty);
        }

        public static void SetAllowDragByThisElement(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDragByThisElementProperty, value);
        }

        public static ICommand GetMoveCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(MoveCommandProperty);
        }

        public static void SetMoveCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(MoveCommandProperty, value);
        }

        /// <summary>
        /// Only the first non-null command on a ListBox creates its instance; later changes reuse
        /// it, and clearing the command leaves the instance in place. GetMoveCommand is read again
        /// at drop time, so the command set at that moment is the one executed.
        /// </summary>
        private static void MoveCommandPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                return;
            }

            if (!(sender is ListBox listBox))
            {
                return;
            }

            var reorderBehavior = GetItemsReorderBehavior(listBox);
            if (reorderBehavior != null)
            {
                return;
            }

            reorderBehavior = new ListBoxItemsReorderBehavior();

            SetItemsReorderBehavior(listBox, reorderBehavior);
        }

        private static void AllowDragByThisElementPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(bool)args.NewValue)
            {
                return;
            }

            if (!(sender is ListBoxItemsReorderBehavior reorderBehavior) || reorderBehavior.AssociatedObject == null)
            {
                return;
            }

            // The handler is added when the value becomes true, or on attach if it was set earlier, and is never removed.
            reorderBehavior.AssociatedObject.MouseMove += DraggingElementPreviewMouseMove;
        }

        /// <summary>
        /// Runs for each element that carries the behavior: it makes the element accept drops and
        /// hooks Drop on its ListBoxItem. Removing the handler before adding it keeps a single
        /// handler when Loaded fires more than once.
        /// </summary>
        private static void DraggingElementLoaded(object sender, RoutedEventArgs e)
        {
            if(!(sender is UIElement pathData))
            {
                return;
            }

            var parent = pathData.FindParent<ListBoxItem>();
            if(parent == null)
            {
                return;
            }

            pathData.AllowDrop = true;
            parent.Drop -= Parent_Drop;
            parent.Drop += Parent_Drop;
        }

        /// <summary>
        /// Drops are caught on the item container and passed to the ListBox's stored instance,
        /// which holds the drag start data.
        /// </summary>
        private static void Parent_Drop(object sender, DragEventArgs e)
        {
            if (!(sender is ListBoxItem parent))
            {
                return;
            }

            var listBox = parent.FindParent<ListBox>();
            if(listBox == null)
            {
                return;
            }

            var reorder = GetItemsReorderBehavior(listBox);
            if (reorder == null)
            {
                return;
            }

            reorder.EndDrop(parent, e);
        }

        /// <summary>
        /// The shared static handler finds the per-ListBox instance from the sender, so the drag
        /// state lives there and not in the behavior that received the event.
        /// </summary>
        private static void DraggingElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if(e.LeftButton != MouseButtonState.Pressed)
            {
                _countMouseMovements = 0;
                return;
            }

            if (!(sender is UIElement pathData))
            {
                return;
            }

            var listBox = pathData.FindParent<ListBox>();
            if (listBox == null)
            {
                return;
            }

            var reorder = GetItemsReorderBehavior(listBox);
            if (reorder == null)
            {
                return;
            }

            // Skips the first few pressed moves: with MinMouseMovements at 2, the counter passes
            // 0, 1 and 2 returning false, and the fourth pressed move, at count 3, goes on to the
            // drag.
            if (!reorder.IsEnoughDelayed())
            {
                return;
            }

            // InitDrag records the start point only once per drag, and BeginDrag then checks the
            // system drag distance before starting DoDragDrop.
            reorder.InitDrag(listBox, e);
            reorder.BeginDrag(sender, e);
        }

        #endregion
        #region Methods

        /// <summary>
        /// Reads and increments the static counter, so the delay is counted across all lists
        /// together.
        /// </summary>
        private bool IsEnoughDelayed()
        {
            if (_countMouseMovements > MinMouseMovements)
            {
                return true;
            }

            _countMouseMovements++;
            return false;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += DraggingElementLoaded;
            if (GetAllowDragByThisElement(this))
            {
                AssociatedObject.MouseMove += DraggingElementPreviewMouseMove;
            }
        }

        /// <summary>
        /// If the ListBox has no ScrollViewer, the start point is still updated but _drag stays
        /// false, so the next move records the start point again.
        /// </summary>
        private void InitDrag(ListBox parent, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (_drag)
            {
                return;
            }

            _dragStartPoint = e.GetPosition(parent);
            var scrollViewer = parent.FindChild<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }

            _dragStartVerticalOffset = scrollViewer.VerticalOffset;
            _drag = true;
        }

        private void BeginDrag(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point position = e.GetPosition(null);
            Vector diff = _dragStartPoint - position;

            // The drag is skipped only while both axes are under the system minimum drag distance;
            // moving far enough on either axis starts it.
            if (Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // The container is found from the element actually hit, not from the sender, so the
            // dragged item is the one under the mouse.
            var itemContainer = ((DependencyObject)e.OriginalSource).FindParent<ListBoxItem>();
            if (itemContainer == null)
            {
                return;
            }

            var listBox = itemContainer.FindParent<ListBox>();
            if(listBox == null)
            {
                return;
            }

            _dragAdorner = DragAdorner.CreateAdorner(listBox, itemContainer);
            listBox.PreviewDragOver += ListDragOver;

            var dragData = new DataObject(FormatSpecifier, itemContainer.DataContext);
            // DoDragDrop blocks until the drop finishes or is cancelled, so the cleanup below runs
            // after EndDrop and ends the drag state either way.
            DragDrop.DoDragDrop(itemContainer, dragData, DragDropEffects.Move);

            listBox.PreviewDragOver -= ListDragOver;
            listBox.Drop -= EndDrop;
            _dragAdorner.RemoveSelf();
            _drag = false;
        }

        private void EndDrop(object sender, DragEventArgs e)
        {
            _drag = false;

            if (!(sender is UIElement element))
            {
                return;
            }

            var listBox = element.FindParent<ListBox>();
            if(listBox == null)
            {
                return;
            }

            var parameter = e.Data.GetData(FormatSpecifier);
            if (parameter == null)
            {
                return;
            }

            // The target data is null when the drop sender is not a ListBoxItem, and the command
            // receives it that way.
            var targetContainer = sender as ListBoxItem;

            var dataContext = targetContainer?.DataContext;

            var param = new ItemsReorderCommandParameters(parameter, dataContext);

            var command = GetMoveCommand(listBox);
            command?.Execute(param);
            _countMouseMovements = 0;
        }

        /// <summary>
        /// Scrolls 20 pixels per drag-over event while the cursor is within 60 pixels of the top or
        /// bottom edge. The adorner moves by the cursor's travel plus the scroll change since the
        /// drag began. Example: start Y 100, cursor Y 250 and a list scrolled 40 since the start
        /// give OffsetTop 250 - 100 + 40 = 190.
        /// </summary>
        private void ListDragOver(object sender, DragEventArgs args)
        {
            if (!(sender is FrameworkElement mainElement))
            {
                return;
            }

            var currentPosition = args.GetPosition(mainElement);
            var curY = currentPosition.Y;

            var offSet = 0d;
            var scrollViewer = mainElement.FindChild<ScrollViewer>();
            if (scrollViewer != null)
            {
                if (curY < ScrollingTolerancePixels)
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - ScrollingOffsetPixels);
                }
                else if (curY > mainElement.ActualHeight - ScrollingTolerancePixels)
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + ScrollingOffsetPixels);
                }

                offSet = scrollViewer.VerticalOffset - _dragStartVerticalOffset;
            }

            if(_dragAdorner != null)
            {
                _dragAdorner.OffsetTop = curY - _dragStartPoint.Y + offSet;
            }
        }

        #endregion

        
    }
}
