/*
 * Reorders a ListBox's items by dragging a collapsed BaseInstrumentViewModel item within the same
 * list. A mouse press starts a blocking DoDragDrop with a data object tagged with the source
 * ListBox. The drag handlers reject any other data, scroll near the viewport edges, move a
 * DragAdorner preview, and compute _insertIndex while showing an InsertionAdorner. On drop, the
 * model and the insert index are passed to ReorderCommand. Because the drag handlers run while
 * DoDragDrop is still on BeginDrag's stack, the fields set during the drag are visible to
 * BeginDrag after the call returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Common.Infrastructure.Logics.Loggers;
using Common.MVVM.Helper;
using Common.UI.Controls;
using Common.UserControls.Controls;
using Luminar.Filters.ViewModels.Base;
using Microsoft.Xaml.Behaviors;

namespace Luminar.UI.Behaviors
{
    public class ListBoxItemsReorderBehavior : Behavior<ListBox>
    {
        /// <summary>
        /// Key for the source ListBox. Every handler compares it by reference with
        /// AssociatedObject, so drags that come from other lists are refused.
        /// </summary>
        private const string DragSourceFormat = "ListBoxItemsReorderBehavior.DragSource";
        /// <summary>
        /// Scrolling starts within 60 px of the viewport's top or bottom and moves 20 px on each
        /// drag-over event.
        /// </summary>
        private const double ScrollingTolerancePixels = 60d;
        private const double ScrollingOffsetPixels = 20d;

        /// <summary>
        /// Defaults to false, so no drag starts until this is enabled.
        /// </summary>
        public static readonly DependencyProperty IsReordableProperty =
            DependencyProperty.Register(nameof(IsReordable), typeof(bool), typeof(ListBoxItemsReorderBehavior),
                new PropertyMetadata(false));

        /// <summary>
        /// Receives a value tuple of the model and the insert index. The index counts positions
        /// with the dragged item still in the list; moving item 0 to below item 2 gives 3.
        /// </summary>
        public static readonly DependencyProperty ReorderCommandProperty =
            DependencyProperty.Register(nameof(ReorderCommand), typeof(ICommand), typeof(ListBoxItemsReorderBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// Stays -1 until a drag-over event computes a position.
        /// </summary>
        private int _insertIndex = -1;
        /// <summary>
        /// Set by OnDrop when the drop point differs from the start point, and cleared at the end
        /// of BeginDrag.
        /// </summary>
        private bool _drag;
        /// <summary>
        /// The scroll offset at drag start, used to keep the preview aligned with the content after
        /// auto-scrolling.
        /// </summary>
        private double _dragStartVerticalOffset;
        private Point _dragStartPoint;
        private DragAdorner _dragAdorner;

        private InsertionAdorner _insertionAdorner;
        public bool IsReordable
        {
            get => (bool)GetValue(IsReordableProperty);
            set => SetValue(IsReordableProperty, value);
        }

        public ICommand ReorderCommand
        {
            get => (ICommand)GetValue(ReorderCommandProperty);
            set => SetValue(ReorderCommandProperty, value);
        }

        /// <summary>
        /// Blocks a nested BeginDrag while DoDragDrop is still running.
        /// </summary>
        private bool _isDraggingInternal;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += DraggingElementPreviewMouseDown;
            AssociatedObject.PreviewDragOver += ListDragOver;
            AssociatedObject.PreviewDrop += OnDrop;
            // Preview (tunneling) events let these handlers act before the item elements handle
            // the drag.
            AssociatedObject.PreviewDragLeave += OnDragLeave;
        }

        private void OnDragLeave(object sender, DragEventArgs args)
        {
            // For this list's own drag, leaving only removes the marker. For any other data, the
            // event is marked as allowing no effect and handled.
            if (args.Data.GetDataPresent(DragSourceFormat) &&
                args.Data.GetData(DragSourceFormat) == AssociatedObject)
            {
                ClearInsertionAdorner();
                return;
            }

            args.Effects = DragDropEffects.None;
            args.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs args)
        {
            if (!args.Data.GetDataPresent(DragSourceFormat) ||
                args.Data.GetData(DragSourceFormat) != AssociatedObject)
            {
                args.Effects = DragDropEffects.None;
                args.Handled = true;
                return;
            }

            ClearInsertionAdorner();

            // detect change position
            var position = args.GetPosition(AssociatedObject);
            // Point equality is exact, so a drop at precisely the start point counts as no
            // movement and executes no command.
            if (_dragStartPoint != position)
            {
                _drag = true;
            }

            if (_drag)
            {
                // The model is read under the base-type key that BeginDrag stored alongside the
                // runtime-type key.
                if (args.Data.GetData(typeof(BaseInstrumentViewModel)) is BaseInstrumentViewModel model)
                {
                    ReorderCommand?.Execute((model, _insertIndex));
                }
            }
        }

        private void DraggingElementPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            BeginDrag(e);
        }

        private void InitDrag(ListBox parent, MouseEventArgs e)
        {
            // The start point is recorded in list coordinates. If no descendant ScrollViewer is
            // found, _dragStartVerticalOffset keeps its previous value.
            if (e.LeftButton != MouseButtonState.Pressed || !IsReordable)
                return;

            _dragStartPoint = e.GetPosition(parent);
            var scrollViewer = UIHelper.FindChild<ScrollViewer>(parent);
            if (scrollViewer == null)
                return;

            _dragStartVerticalOffset = scrollViewer.VerticalOffset;
        }

        private void BeginDrag(MouseEventArgs e)
        {

            if (_isDraggingInternal)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed || !IsReordable)
                return;

            if (e.OriginalSource is Visual visual)
            {
                // The Border nearest the press point supplies both the data context checked here
                // and the visual that the adorner copies.
                var sourceVisual = UIHelper.FindParent<Border>(visual);
                // Do not drag if not in Collapsed state
                if (sourceVisual?.DataContext is BaseInstrumentViewModel model && model.IsCollapsed)
                {
                    try
                    {
                        _isDraggingInternal = true;
                        InitDrag(AssociatedObject, e);
                        _dragAdorner = DragAdorner.CreateAdorner(AssociatedObject, sourceVisual);
                        var dragData = new DataObject();
                        dragData.SetData(model.GetType(), model);
                        dragData.SetData(typeof(BaseInstrumentViewModel), model);
                        dragData.SetData(DragSourceFormat, AssociatedObject);

                        // DoDragDrop blocks until the drop or cancel. ListDragOver, OnDrop and
                        // OnDragLeave run during it, so _drag already reflects the drop when the
                        // call returns.
                        DragDrop.DoDragDrop(sourceVisual, dragData, DragDropEffects.Move);
                        if (_drag)
                        {
                            // Marking the press as handled only after a real move lets a plain
                            // click continue to normal ListBox selection.
                            e.Handled = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                    finally
                    {
                        // The preview is removed and the guard reset even when DoDragDrop throws.
                        _dragAdorner?.RemoveSelf();
                        _isDraggingInternal = false;
                    }
                }
                // Reset after every attempt whose source is a Visual, whether or not a drag
                // actually ran.
                _drag = false;
            }
        }

        private void ListDragOver(object sender, DragEventArgs args)
        {
            if (!args.Data.GetDataPresent(DragSourceFormat) || (args.Data.GetData(DragSourceFormat) != AssociatedObject))
            {
                args.Effects = DragDropEffects.None;
                args.Handled = true;
                return;
            }

            if (sender is not FrameworkElement listBox)
                return;

            // Auto-scrolling uses the ScrollViewer found among the list's ancestors.
            var scrollViewer = UIHelper.FindParent<ScrollViewer>(AssociatedObject);
            if (scrollViewer == null)
                return;

            var location = args.GetPosition(listBox);
            var listPosition = args.GetPosition(scrollViewer);
            var listPositionY = listPosition.Y;
            // Example: with a viewport 400 high, a pointer at y 30 scrolls up 20, a pointer at y
            // 350 (past 340) scrolls down 20, and positions in between do not scroll.
            if (listPositionY < ScrollingTolerancePixels)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - ScrollingOffsetPixels);
            }
            else if (listPositionY > scrollViewer.ViewportHeight - ScrollingTolerancePixels)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + ScrollingOffsetPixels);
            }

            // The preview offset is the pointer movement plus the scroll change since the start.
            // Moving 50 px down while the list scrolled 40 px gives 90.
            var topOffsetAddition = scrollViewer.VerticalOffset - _dragStartVerticalOffset;
            if (_dragAdorner is { } adorner)
            {
                adorner.OffsetTop = location.Y - _dragStartPoint.Y + topOffsetAddition;
            }

            var position = args.GetPosition(AssociatedObject);
            // When nothing hit-testable is under the pointer, the previous index and marker are
            // kept.
            if (AssociatedObject.InputHitTest(position) is not DependencyObject dependencyObject)
            {
                return;
            }

            var targetItem = ItemsControl.ContainerFromElement(AssociatedObject, dependencyObject) as ListBoxItem;

            if (targetItem is null)
            {
                // Cursor is in an empty area below the list, use the last item
                ClearInsertionAdorner();
                // When the list is empty, index -1 yields no container and no marker is shown.
                // _insertIndex is set to the end of the list here.
                _insertIndex = AssociatedObject.Items.Count;
                // For an empty list this asks for index -1, which yields no container; the index
                // stays 0 and no marker is shown.
                var lastItem = AssociatedObject.ItemContainerGenerator.ContainerFromIndex(AssociatedObject.Items.Count - 1) as ListBoxItem;
                if (lastItem is not null)
                {
                    ShowInsertionAdorner(lastItem, false);
                }
                return;
            }

            // The upper half of an item inserts before it. Example: for item 3 with height 40, a
            // pointer at y 15 gives 3 and at y 30 gives 4.
            var insertBefore = args.GetPosition(targetItem).Y < targetItem.ActualHeight / 2;
            var targetIndex = AssociatedObject.ItemContainerGenerator.IndexFromContainer(targetItem);
            _insertIndex = insertBefore ? targetIndex : targetIndex + 1;

            ShowInsertionAdorner(targetItem, insertBefore);
        }

        private void ClearInsertionAdorner()
        {
            if (_insertionAdorner is null) return;
            // The adorner is removed from the layer of the element it decorates, which can differ
            // from the current target.
            var adornerLayer = AdornerLayer.GetAdornerLayer(_insertionAdorner.AdornedElement);
            adornerLayer?.Remove(_insertionAdorner);
            _insertionAdorner = null;
        }

        private void ShowInsertionAdorner(UIElement targetItemContainer, bool insertBefore)
        {
            // At most one insertion marker is shown at a time.
            ClearInsertionAdorner();
            var adornerLayer = AdornerLayer.GetAdornerLayer(targetItemContainer);
            // Without an adorner layer, no marker is shown, but _insertIndex is already updated.
            if (adornerLayer == null) return;
            _insertionAdorner = new InsertionAdorner(targetItemContainer, insertBefore);
            adornerLayer.Add(_insertionAdorner);
        }
    }
}
