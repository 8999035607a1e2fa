/*
 * Lays out items at fixed rectangles that a subclass supplies, and creates containers only for
 * items near the viewport. When items change or the available size changes, measuring recomputes
 * the extent and rebuilds a QuadTree of item bounds. It then queries the tree with a padded
 * visible rect to get the range of item indexes to realize, recycles containers outside that range
 * and generates the missing ones. Scrolling moves a TranslateTransform on the panel itself. Each
 * offset or viewport change clears the cached range and invalidates measure, so the next pass
 * realizes again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Luminar.DAM.Gallery.VirtualCanvas
{
    public abstract class VirtualCanvasBase : VirtualizingPanel, IScrollInfo
    {
        #region SelectedItem Property
        /// <summary>
        /// Setting a new value scrolls to it; values that are not IVirtualChild are ignored by
        /// ScrollIntoView.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(VirtualCanvasBase), new PropertyMetadata(null, SelectedItemPropertyChanged));

        public object SelectedItem
        {
            get => this.GetValue(SelectedItemProperty);
            set => this.SetValue(SelectedItemProperty, value);
        }

        private static void SelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is VirtualCanvasBase canvas)
                canvas.ScrollIntoView(e.NewValue);
        }
        #endregion

        #region Fields
        /// <summary>
        /// Pixels moved by one line or wheel step.
        /// </summary>
        private const int SmallScrollIncrement = 48;
        private Size _extent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);
        private Point _offset;
        private Size _measuredSize = new Size(0, 0);
        /// <summary>
        /// -1 on both means no cached range, so the next EnsureVisibleItems cannot skip generation.
        /// </summary>
        private int _firstVisibleItemIndex = -1;
        private int _lastVisibleItemIndex = -1;
        /// <summary>
        /// Set at construction and by OnItemsChanged, cleared once MeasureOverride has rebuilt the
        /// extent and index.
        /// </summary>
        private volatile bool _needToCalculateExtent = true;
        /// <summary>
        /// Offsets are applied as negative translations, so content slides while children keep
        /// their absolute arrange rects.
        /// </summary>
        private readonly TranslateTransform _translate = new TranslateTransform();
        private QuadTree<IVirtualChild> _index;
        #endregion

        public VirtualCanvasBase()
        {
            // An empty tree lets visible-range queries run before the first measure.
            _index = new QuadTree<IVirtualChild>();
            RenderTransform = _translate;
            Loaded += this.OnLoaded;
        }

        /// <summary>
        /// Repeats the scroll after loading, since a SelectedItem set earlier was scrolled against
        /// whatever extent and viewport existed then.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.SelectedItem != null)
                this.ScrollIntoView(this.SelectedItem);
        }

        private IEnumerable<IVirtualChild> GetChildrenIntersecting(Rect bounds) => _index?.GetNodesInside(bounds);

        /// <summary>
        /// Every item must be an IVirtualChild or the foreach cast throws. Index is the item's
        /// position in Items, also for an item with no size yet. The union starts from an empty Rect
        /// at the origin, so items spanning 100..500 give an extent width of 500.
        /// </summary>
        private Size CalculateExtent(System.Windows.Controls.ItemsControl itemsControl)
        {
            Rect resultExtent = new Rect();
            var itemIndex = 0;
            foreach (IVirtualChild child in itemsControl.Items)
            {
                var childBounds = this.GetChildBounds(child);
                child.Index = itemIndex++;
                if (childBounds.Width <= 0 || childBounds.Height <= 0)
                    continue;
                resultExtent = Rect.Union(resultExtent, childBounds);
            }

            // The tree's bounds are needed before any insert, so building it takes a second pass
            // over the items; the union always contains the origin, so these bounds cover every
            // sized item.
            _index = new QuadTree<IVirtualChild>() { Bounds = new Rect(0, 0, resultExtent.Width, resultExtent.Height) };

            foreach (IVirtualChild child in itemsControl.Items)
            {
                Rect childBounds = this.GetChildBounds(child);

                if (childBounds.Width <= 0 || childBounds.Height <= 0)
                    continue;

                _index.Insert(child, childBounds);
            }

            return resultExtent.Size;
        }

        protected abstract Rect GetChildBounds(IVirtualChild child);

        protected override Size MeasureOverride(Size availableSize)
        {
            var itemsControl = ItemsControl.GetItemsOwner(this);
            // The rebuild is O(items) and runs only after an item change or a new available size.
            if (_needToCalculateExtent || _measuredSize != availableSize)
            {
                var newExtent = this.CalculateExtent(itemsControl);
                _needToCalculateExtent = false;
                if (_extent != newExtent)
                {
                    // Keeps the relative scroll position: offset 300 in an extent 1000 high
                    // becomes 600 when the height grows to 2000. A zero old height with zero
                    // offset gives 0/0 = NaN, which the check below skips.
                    var newVertiOffset = 1.0 * VerticalOffset * newExtent.Height / _extent.Height;
                    // Stored before SetVerticalOffset, which clamps against the extent.
                    _extent = newExtent;
                    if (!double.IsNaN(newVertiOffset))
                        this.SetVerticalOffset(newVertiOffset);

                    // The extent changed, so the cached range and the owner's scroll bars are
                    // stale.
                    this.InvalidateScrollInfo();
                    ScrollIntoView(this.SelectedItem);
                }
            }

            _measuredSize = availableSize;
            // Runs on every measure, including scroll-driven ones, and does nothing when the range
            // is unchanged.
            this.EnsureVisibleItems();
            // With an unbounded constraint the desired size is the whole extent; otherwise the
            // panel takes all the space it is given.
            if (double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height))
                return _extent;
            return availableSize;
        }

        private void EnsureVisibleItems()
        {
            var itemsControl = ItemsControl.GetItemsOwner(this);
            // -1 when there are no items, which clamps the visible range to -1 and ends the method
            // early.
            var maxItemIndex = (itemsControl.HasItems ? itemsControl.Items.Count : 0) - 1;
            GetVisibleIndices(maxItemIndex, out var minDesiredGenerated, out var maxDesiredGenerated);
            // A negative last index means nothing intersects the padded rect; an unchanged range
            // means the realized containers are already correct.
            if (minDesiredGenerated < 0 || maxDesiredGenerated < 0 ||
                (minDesiredGenerated == _firstVisibleItemIndex &&
                 maxDesiredGenerated == _lastVisibleItemIndex))
                return;
            _firstVisibleItemIndex = minDesiredGenerated;
            _lastVisibleItemIndex = maxDesiredGenerated;

            var childrenCount = this.InternalChildren.Count;
            var itemContainerGenerator = this.ItemContainerGenerator;

            //Clean up items before.
            CleanUpItems(minDesiredGenerated, maxDesiredGenerated, childrenCount, itemContainerGenerator);

            var generatorPosition = itemContainerGenerator.GeneratorPositionFromIndex(minDesiredGenerated);
            // Offset 0 means the index points at an already realized child; otherwise the first
            // new container goes after it, e.g. Index 2 with Offset 1 inserts at child position 3.
            var childIndex = (generatorPosition.Offset == 0) ? generatorPosition.Index : generatorPosition.Index + 1;
            // Allowing a start at a realized item makes GenerateNext return existing containers
            // with newlyRealized false, so they are only re-measured.
            using (itemContainerGenerator.StartAt(generatorPosition, GeneratorDirection.Forward, true))
            {
                for (int i = minDesiredGenerated; i <= maxDesiredGenerated; i++, childIndex++)
                {
                    var child = itemContainerGenerator.GenerateNext(out var newlyRealized) as FrameworkElement;
                    if (child != null)
                    {
                        if (newlyRealized)
                        {
                            if (childIndex >= childrenCount)
                                this.AddInternalChild(child);
                            else
                                this.InsertInternalChild(childIndex, child);

                            itemContainerGenerator.PrepareItemContainer(child);
                        }

                        if (child.DataContext is IVirtualChild virtualChild)
                        {
                            // Each child is measured at the size of its own bounds, independent of
                            // the panel's available size.
                            child.Measure(GetChildBounds(virtualChild).Size);
                            virtualChild.AppearInVisibleRange();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks children from last to first so recycling one does not shift the positions still to
        /// be visited. Works only with a recycling generator. Items that are not IVirtualChild stay
        /// realized.
        /// </summary>
        private int CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated, int childrenCount, IItemContainerGenerator itemContainerGenerator)
        {
            int cleanedUp = 0;
            if (!(itemContainerGenerator is IRecyclingItemContainerGenerator recyclingItemContainerGenerator))
                return cleanedUp;
            var itemsControl = ItemsControl.GetItemsOwner(this);
            for (int i = childrenCount - 1; i >= 0; i--)
            {
                var childGeneratorPos = new GeneratorPosition(i, 0);

                var itemIndex = recyclingItemContainerGenerator.IndexFromGeneratorPosition(childGeneratorPos);
                if (itemIndex < 0)
                    continue;
                if (itemIndex >= minDesiredGenerated && itemIndex <= maxDesiredGenerated)
                    continue;

                if (!(itemsControl.Items[itemIndex] is IVirtualChild virtualChild))
                    continue;

                virtualChild.DisappearFromVisibleRange();

                // The container returns to the generator's pool for reuse by a later GenerateNext.
                recyclingItemContainerGenerator.Recycle(childGeneratorPos, 1);
                cleanedUp++;
            }
            return cleanedUp;
        }

        /// <summary>
        /// The range is the smallest and largest Index among items that meet the padded rect, so an
        /// index between them is realized even when its item lies outside. With intersecting
        /// indexes 5, 9 and 7 the range is 5..9; with none, first stays int.MaxValue and last stays
        /// -1.
        /// </summary>
        private void GetVisibleIndices(int maxItemIndex, out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            firstVisibleItemIndex = int.MaxValue;
            lastVisibleItemIndex = -1;
            var visibleRect = this.GetVisibleRect();
            var childrenIntersecting = this.GetChildrenIntersecting(visibleRect);
            foreach (IVirtualChild child in childrenIntersecting)
            {
                if (child.Index < firstVisibleItemIndex)
                    firstVisibleItemIndex = child.Index;
                if (child.Index > lastVisibleItemIndex)
                    lastVisibleItemIndex = child.Index;
            }

            // Guards against Index values beyond the current item count.
            if (lastVisibleItemIndex >= maxItemIndex)
                lastVisibleItemIndex = maxItemIndex;
        }

        /// <summary>
        /// The viewport is taken from the final size here, and each child is arranged at its
        /// absolute bounds.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            this.UpdateViewportSize(finalSize);
            foreach (FrameworkElement child in this.Children)
            {
                if (child?.DataContext is IVirtualChild virtualChild)
                    child.Arrange(this.GetChildBounds(virtualChild));
            }

            return finalSize;
        }

        private void UpdateViewportSize(Size availableSize)
        {
            // Infinite sizes are ignored so that the viewport and the offset clamps stay finite.
            if (availableSize == _viewport || double.IsInfinity(availableSize.Height) ||
                double.IsInfinity(availableSize.Width))
                return;
            _viewport = availableSize;
            this.OnScrollChanged();
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // The extent and index must be rebuilt on the next measure.
            _needToCalculateExtent = true;
            base.OnItemsChanged(sender, args);
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    // Removes the UI elements at the generator positions the change reports, so
                    // InternalChildren stays aligned with the generator.
                    this.RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;

                case NotifyCollectionChangedAction.Move:
                    this.RemoveInternalChildRange(args.OldPosition.Index, args.ItemUICount);
                    break;
            }
            this.InvalidateScrollInfo();
        }

        /// <summary>
        /// For each axis, an item that starts before the offset is aligned to the top or left edge,
        /// and one that ends past the viewport is aligned to the bottom or right edge. Example:
        /// viewport height 600, offset 0, item spanning Y 900..1100 and extent 3000 gives an offset
        /// of 500.
        /// </summary>
        public virtual void ScrollIntoView(object item)
        {
            if (!(item is IVirtualChild virtualChild))
                return;
            var childBounds = this.GetChildBounds(virtualChild);
            var topLeft = childBounds.TopLeft;
            var bottomRight = childBounds.BottomRight;
            var needHorizontal = false;
            var needVertical = false;
            var offset = new Point(this.HorizontalOffset, this.VerticalOffset);
            if (topLeft.X < this.HorizontalOffset)
            {
                offset.X = FitInOffsetTop(topLeft.X, this.ViewportWidth, this.ExtentWidth);
                needHorizontal = true;
            }
            else if (bottomRight.X > this.HorizontalOffset + this.ViewportWidth)
            {
                offset.X = FitInOffsetBottom(bottomRight.X, this.ViewportWidth, this.ExtentWidth);
                needHorizontal = true;
            }
            if (topLeft.Y < this.VerticalOffset)
            {
                offset.Y = FitInOffsetTop(topLeft.Y, this.ViewportHeight, this.ExtentHeight);
                needVertical = true;
            }
            else if (bottomRight.Y > this.VerticalOffset + this.ViewportHeight)
            {
                offset.Y = FitInOffsetBottom(bottomRight.Y, this.ViewportHeight, this.ExtentHeight);
                needVertical = true;
            }

            if (needVertical)
                this.SetVerticalOffset(offset.Y);
            if (needHorizontal)
                this.SetHorizontalOffset(offset.X);
        }

        /// <summary>
        /// Clamps to 0..extent-viewport; if the extent is smaller than the viewport this is
        /// negative, and the Set methods clamp it to 0.
        /// </summary>
        protected static double FitInOffsetTop(double top, double viewport, double extent)
            => Math.Min(extent - viewport, Math.Max(0, top));

        protected static double FitInOffsetBottom(double bottom, double viewport, double extent)
            => Math.Min(extent - viewport, Math.Max(0, bottom - viewport));

        #region ScrollInfo
        public ScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// Set by the ScrollViewer; while false, SetHorizontalOffset ignores every request.
        /// </summary>
        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public double ExtentHeight => this._extent.Height;

        public double ExtentWidth => this._extent.Width;

        public double ViewportHeight => this._viewport.Height;

        public double ViewportWidth => this._viewport.Width;

        public double HorizontalOffset => this._offset.X;

        public double VerticalOffset => this._offset.Y;

        /// <summary>
        /// Clearing the cached range forces the next measure to realize containers again.
        /// </summary>
        private void InvalidateScrollInfo()
        {
            this._firstVisibleItemIndex = -1;
            this._lastVisibleItemIndex = -1;
            this.ScrollOwner?.InvalidateScrollInfo();
        }

        /// <summary>
        /// Scrolls only when the visual itself implements IVirtualChild, and returns the padded
        /// realization rect in panel coordinates.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            this.ScrollIntoView(visual);
            return this.GetVisibleRect();
        }

        public void LineUp() => SetVerticalOffset(this.VerticalOffset - SmallScrollIncrement);
        public void LineDown() => SetVerticalOffset(this.VerticalOffset + SmallScrollIncrement);
        public void LineLeft() => SetHorizontalOffset(this.HorizontalOffset - SmallScrollIncrement);
        public void LineRight() => SetHorizontalOffset(this.HorizontalOffset + SmallScrollIncrement);
        public void MouseWheelUp() => this.SetVerticalOffset(this.VerticalOffset - SmallScrollIncrement);
        public void MouseWheelDown() => this.SetVerticalOffset(this.VerticalOffset + SmallScrollIncrement);
        public void MouseWheelLeft() => this.SetHorizontalOffset(this.HorizontalOffset + SmallScrollIncrement);
        public void MouseWheelRight() => this.SetHorizontalOffset(this.HorizontalOffset - SmallScrollIncrement);
        public void PageUp() => this.SetVerticalOffset(this.VerticalOffset - this._viewport.Height);
        public void PageDown() => this.SetVerticalOffset(this.VerticalOffset + this._viewport.Height);
        public void PageLeft() => this.SetHorizontalOffset(this.HorizontalOffset - this._viewport.Width);
        public void PageRight() => this.SetHorizontalOffset(this.HorizontalOffset + this._viewport.Width);

        public void SetHorizontalOffset(double newOffset)
        {
            if (!CanHorizontallyScroll)
                return;
            // With extent 2000 and viewport 800 the range is 0..1200: 1500 becomes 1200 and -50
            // becomes 0.
            var adjusted = Math.Max(Math.Min(newOffset, this.ExtentWidth - this.ViewportWidth), 0);
            // An unchanged offset returns early, avoiding a needless remeasure.
            if (this._offset.X == adjusted)
                return;
            this._offset.X = adjusted;
            this._translate.X = -adjusted;
            this.OnScrollChanged();
        }

        public void SetVerticalOffset(double newOffset)
        {
            if (!CanVerticallyScroll)
                return;
            var adjusted = Math.Max(Math.Min(newOffset, this.ExtentHeight - this.ViewportHeight), 0);
            if (this._offset.Y == adjusted)
                return;
            this._offset.Y = adjusted;
            this._translate.Y = -adjusted;
            this.OnScrollChanged();
        }

        /// <summary>
        /// Pads the viewport by a quarter on each side so items just outside are realized ahead of
        /// scrolling. Example: viewport 800x600 at offset (0, 1000) gives left 0, top 850, width
        /// 1200, height 900.
        /// </summary>
        private Rect GetVisibleRect()
        {
            var left = Math.Max(this.HorizontalOffset - this._viewport.Width / 4, 0);
            var top = Math.Max(this.VerticalOffset - this._viewport.Height / 4, 0);
            var width = Math.Min(this._viewport.Width + this._viewport.Width / 2, this.ExtentWidth);
            var height = Math.Min(this._viewport.Height + this._viewport.Height / 2, this.ExtentHeight);

            return new Rect(left, top, width, height);
        }

        /// <summary>
        /// Remeasuring is what realizes and recycles containers for the new position.
        /// </summary>
        private void OnScrollChanged()
        {
            InvalidateScrollInfo();
            InvalidateMeasure();
        }
        #endregion

    }
}
