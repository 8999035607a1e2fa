using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Luminar.DAM.Gallery.VirtualCanvas
{
	/// <summary>
	/// <see cref="VirtualCanvas"/> uses the item container recycling behavior of <see cref="VirtualizingPanel"/>
	/// to significantly minimize the number of child objects used to display the logical items.
	/// In addition to reusing child objects, it arranges child objects within its area
	/// by using the <see cref="IVirtualChild.GalleryBounds"/> property to position the child within its layout.
	/// </summary>
	public class VirtualCanvas : VirtualizingPanel, IScrollInfo
	{
		private const int SmallScrollIncrement = 48; //in pixels
		public static readonly DependencyProperty ScrollToItemProperty =
			DependencyProperty.Register("ScrollToItem", typeof(object), typeof(VirtualCanvas),
				new PropertyMetadata(null, OnScrollToItemPropertyChanged));

		/// <summary>
		/// From IScrollInfo: The current extent state reflects the sum total of scrolling size.
		/// </summary>
		private Size _extent = new Size(0, 0);

		/// <summary>
		/// From IScrollInfo: Reflects the pixel amount of content (in the dimension of scrolling) visible between top and bottom.
		/// </summary>
		private Size _viewport = new Size(0, 0);

		/// <summary>
		/// From IScrollInfo: Reflects the horizontal and vertical offset into scrolling view.
		/// </summary>
		private Point _offset;

		/// <summary>
		/// A quad-tree that arranges <see cref="IVirtualChild"/> items by their positions.
		/// </summary>
		private QuadTree<IVirtualChild> _index;

		/// <summary>
		/// Applies <see cref="RenderTransform" /> to scroll content.
		/// </summary>
		private readonly TranslateTransform _translate = new TranslateTransform();

		/// <summary>
		/// Initializes a new instance of the <see cref="VirtualCanvas"/> class.
		/// </summary>
		public VirtualCanvas()
		{
			_index = new QuadTree<IVirtualChild>();
			RenderTransform = _translate;
		}

		/// <summary>
		/// Gets or sets the item to navigate to.
		/// </summary>
		public object ScrollToItem
		{
			get { return GetValue(ScrollToItemProperty); }
			set { SetValue(ScrollToItemProperty, value); }
		}

		/// <summary>
		/// "Moves" viewport to the specified item.
		/// </summary>
		/// <param name="d">The dependency object on which property has been altered.</param>
		/// <param name="e">Property change details.</param>
		private static void OnScrollToItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is VirtualCanvas itemsControl)
			{
				itemsControl.ScrollIntoView(e.NewValue);
			}
		}

		/// <summary>
		/// Finds all children that intersect given bounds.
		/// </summary>
		/// <param name="bounds">Items have been trimmed to.</param>
		/// <returns>Items that intersect given bounds.</returns>
		private IEnumerable<IVirtualChild> GetChildrenIntersecting(Rect bounds)
		{
			return _index?.GetNodesInside(bounds);
		}

		/// <summary>
		/// Calculates the extent of the items and rebuilds the spatial index.
		/// </summary>
		/// <param name="itemsControl">Item source.</param>
		/// <returns>Size of arranged items.</returns>
		private Size CalculateExtent(ItemsControl itemsControl)
		{
			// The union starts from an empty Rect at the origin, so the extent always reaches back
			// to (0,0), and its size is the bottom-right corner of the furthest item.
			var extent = new Rect();
			var index = 0;
			foreach (var container in itemsControl.Items.Cast<IVirtualChild>())
			{
				var bounds = container.GalleryBounds;
				// Every item gets its position in Items as its index, the one the generator reads,
				// also while it has no size yet; only items with a positive size widen the extent.
				container.Index = index++;
				if (bounds.Width > 0 && bounds.Height > 0)
				{
					extent = Rect.Union(extent, bounds);
				}
			}
			// The index is rebuilt from scratch on every measure pass, so items that moved or were
			// removed never linger in it.
			_index = new QuadTree<IVirtualChild>();
			_index.Bounds = new Rect(0,0, extent.Width, extent.Height);
			foreach (var container in itemsControl.Items.Cast<IVirtualChild>())
			{
				var bounds = container.GalleryBounds;
				if (bounds.Width > 0 && bounds.Height > 0)
				{
					_index.Insert(container, bounds);
				}
			}
			InvalidateScrollInfo();
			return extent.Size;
		}

		/// <summary>
		/// Measures the size that canvas wants to use with respect to the children.
		/// </summary>
		/// <param name="availableSize">The size available.</param>
		/// <returns>The size the canvas wants to be.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
            var itemsControl = ItemsControl.GetItemsOwner(this);
			var extent = CalculateExtent(itemsControl);
			if (_extent != extent)
			{
				// Rescales the old offset so the same relative position stays in view when the
				// extent changes, e.g. offset 500 of extent 2000 becomes 750 of extent 3000. On
				// the first pass the old height is 0 and the result is NaN or infinity; NaN is
				// skipped, and an infinite offset is clamped by SetVerticalOffset.
				var offset = VerticalOffset * extent.Height / _extent.Height;
				// Stored after the rescale reads the previous extent, and before SetVerticalOffset
				// clamps the new offset against the extent, which must be the new one.
				_extent = extent;
				if (!double.IsNaN(offset))
				{
					SetVerticalOffset(offset);
				}
			    InvalidateScrollInfo();
			}
			UpdateScrollInfo(availableSize);

			GetVisibleRange(out var firstVisibleItemIndex, out var lastVisibleItemIndex);

			if (firstVisibleItemIndex >= 0 && lastVisibleItemIndex >= 0)
			{
				var childCount = InternalChildren.Count;
				var generator = ItemContainerGenerator;
				// Recycling runs before generation so that the freed containers are available for
				// reuse when the visible range is realized below.
				var cleaned = CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);
				var created = 0;
				var recycled = 0;

				var startPos = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
				// A zero offset means the position points at an existing child; otherwise the new
				// child goes after the child at startPos.Index.
				int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;
				using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
				{
					for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; ++itemIndex, ++childIndex)
					{
						if (generator.GenerateNext(out var newlyRealized) is FrameworkElement child)
						{
							if (newlyRealized)
							{
								// Figure out if we need to insert the child at the end or somewhere in the middle
								if (childIndex >= childCount)
								{
									AddInternalChild(child);
								}
								else
								{
									InsertInternalChild(childIndex, child);
								}
								generator.PrepareItemContainer(child);
								created++;
							}
							else
							{
								// The child has already been created, let's be sure it's in the right spot
								System.Diagnostics.Debug.Assert(child == InternalChildren[childIndex], "Wrong child was generated");
								recycled++;
							}

							if (child.DataContext is IVirtualChild item)
							{
								child.Measure(item.GalleryBounds.Size);
								// Raised on every measure pass for every item in range, not only
								// for newly realized ones, so the handler may run many times for
								// one item.
								item.AppearInVisibleRange();
							}
						}
					}
				}
				Console.WriteLine($"Measure pass. Cleaned {cleaned}, created {created}, recycled {recycled}.");
			}

			// Under unbounded space the panel asks for its full extent; otherwise it takes exactly
			// what it is given and scrolls the rest.
			return double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height) ? _extent : availableSize;
		}

		/// <summary>
		/// Recycles objects, calls VM events.
		/// </summary>
		/// <param name="minDesiredGenerated">The minimum desired generated.</param>
		/// <param name="maxDesiredGenerated">The maximum desired generated.</param>
		private int CleanUpItems(int minDesiredGenerated, int maxDesiredGenerated)
		{
			var cleaned = 0;
			var children = InternalChildren;
			if (ItemContainerGenerator is IRecyclingItemContainerGenerator generator)
			{
				var itemsControl = ItemsControl.GetItemsOwner(this);
				// Walks backwards because Recycle removes the child at i, which would shift the
				// positions of later children in a forward loop.
				for (int i = children.Count - 1; i >= 0; i--)
				{
					var childGeneratorPos = new GeneratorPosition(i, 0);
					int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);
					if (itemIndex >= 0)
					{
						if (itemIndex < minDesiredGenerated || itemIndex > maxDesiredGenerated)
						{
							(itemsControl.Items[itemIndex] as IVirtualChild)?.DisappearFromVisibleRange();
							generator.Recycle(childGeneratorPos, 1);
							cleaned++;
						}
					}
				}
			}
			return cleaned;
		}

		/// <summary>
		/// Retrieves the range of items visible in given bounds.
		/// </summary>
		/// <param name="firstVisibleItemIndex">Out: Absolute index</param>
		/// <param name="lastVisibleItemIndex">Out: Absolute index</param>
		private void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
		{
			// With nothing in view, first stays at int.MaxValue and last at -1, so MeasureOverride
			// skips generation.
			firstVisibleItemIndex = int.MaxValue;
			lastVisibleItemIndex = -1;
			var bounds = GetVisibleRect();
			foreach (var child in GetChildrenIntersecting(bounds))
			{
				if (child.Index < firstVisibleItemIndex)
				{
					firstVisibleItemIndex = child.Index;
				}
				if (child.Index > lastVisibleItemIndex)
				{
					lastVisibleItemIndex = child.Index;
				}
			}
			var itemsControl = ItemsControl.GetItemsOwner(this);
			var itemsCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;
			// Clamps an index left over from an index built when the item list was longer.
			if (lastVisibleItemIndex >= itemsCount)
			{
				lastVisibleItemIndex = itemsCount - 1;
			}
		}

		/// <summary>
		/// Arranges the logical children within the <see cref="VirtualCanvas"/>.
		/// </summary>
		/// <param name="finalSize">The size of the parent.</param>
		/// <returns>Actual size of the loaded children.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			UpdateScrollInfo(finalSize);
			foreach (FrameworkElement child in Children)
			{
				if (child?.DataContext is IVirtualChild item)
				{
					child.Arrange(item.GalleryBounds);
				}
			}
			return finalSize;
		}

		/// <summary>
		/// Updates the viewport size and notifies about scroll changes.
		/// </summary>
		/// <param name="availableSize">Size available for <see cref="VirtualCanvas"/>.</param>
		private void UpdateScrollInfo(Size availableSize)
		{
			if (availableSize != _viewport && !double.IsInfinity(availableSize.Height) && !double.IsInfinity(availableSize.Width))
			{
				_viewport = availableSize;
				OnScrollChanged();
			}
		}

		/// <summary>
		/// React specific items have been changed.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="args">Items change info</param>
		protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
		{
			switch (args.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
				case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
					// Only removals, replacements and moves drop containers; Add and Reset leave
					// the children to be reconciled on the next measure.
					RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
					break;
			}
		}

		#region IScrollInfo


		/// <summary>
		/// Scrolls smoothly to loaded item represented by <paramref name="item"/>.
		/// </summary>
		/// <param name="item">Item representing loaded item.</param>
		public void ScrollIntoView(object item)
		{
			if (item is IVirtualChild child)
			{
				var topLeft = child.GalleryBounds.TopLeft;
				var bottomRight = child.GalleryBounds.BottomRight;
				var scroll = false;
				var offset = new Point(HorizontalOffset, VerticalOffset);
				if (topLeft.X < HorizontalOffset)
				{
					// Scrolls just far enough for the item's near edge to meet the viewport's near
					// edge, clamped to the scrollable range.
					offset.X = FitInOffsetTop(topLeft.X, ViewportWidth, ExtentWidth);
					scroll = true;
				}
				else if (bottomRight.X > HorizontalOffset + ViewportWidth)
				{
					offset.X = FitInOffsetBottom(bottomRight.X, ViewportWidth, ExtentWidth);
					scroll = true;
				}
				if (topLeft.Y < VerticalOffset)
				{
					offset.Y = FitInOffsetTop(topLeft.Y, ViewportHeight, ExtentHeight);
					scroll = true;
				}
				else if (bottomRight.Y > VerticalOffset + ViewportHeight)
				{
					offset.Y = FitInOffsetBottom(bottomRight.Y, ViewportHeight, ExtentHeight);
					scroll = true;
				}
				if (scroll)
				{
					// Both axes are applied together, and only when the item lies partly outside
					// the viewport.
					SetVerticalOffset(offset.Y);
					SetHorizontalOffset(offset.X);
				}
			}
		}

		/// <summary>
		/// Fits viewport in available range on top part.
		/// </summary>
		/// <param name="top">Viewport top</param>
		/// <param name="viewport">Viewport range</param>
		/// <param name="extent">Available range</param>
		/// <returns>Suggested top position</returns>
		private static double FitInOffsetTop(double top, double viewport, double extent)
		{
			// With an item at 1200, viewport 800 and extent 1500 the result is min(700, 1200) =
			// 700, so the viewport never runs past the end.
			return Math.Min(extent - viewport, Math.Max(0, top));
		}

		/// <summary>
		/// Fits viewport in available range on bottom part.
		/// </summary>
		/// <param name="bottom">Viewport bottom</param>
		/// <param name="viewport">Viewport range</param>
		/// <param name="extent">Available range</param>
		/// <returns>Suggested top position</returns>
		private static double FitInOffsetBottom(double bottom, double viewport, double extent)
		{
			// Aligns the item's far edge with the viewport's far edge: bottom 1000 with viewport
			// 800 gives offset 200.
			return Math.Min(extent - viewport, Math.Max(0, bottom - viewport));
		}

		/// <summary>
		/// Gets or sets a <see cref="ScrollViewer" /> element that controls scrolling behavior.
		/// </summary>
		public ScrollViewer ScrollOwner { get; set; }

		/// <summary>
		/// Gets or sets a value that indicates whether scrolling on the horizontal axis is possible.
		/// </summary>
		public bool CanHorizontallyScroll { get; set; }

		/// <summary>
		/// Gets or sets a value that indicates whether scrolling on the vertical axis is possible.
		/// </summary>
		public bool CanVerticallyScroll { get; set; }

		/// <summary>
		/// Gets the vertical size of the extent.
		/// </summary>
		public double ExtentHeight => _extent.Height;

		/// <summary>
		/// Gets the horizontal size of the extent.
		/// </summary>
		public double ExtentWidth => _extent.Width;

		/// <summary>
		/// Gets the vertical size of the viewport for this content.
		/// </summary>
		public double ViewportHeight => _viewport.Height;

		/// <summary>
		/// Gets the horizontal size of the viewport for this content.
		/// </summary>
		public double ViewportWidth => _viewport.Width;

		/// <summary>
		/// Gets the horizontal offset of the scrolled content.
		/// </summary>
		public double HorizontalOffset => _offset.X;

		/// <summary>
		/// Gets the vertical offset of the scrolled content.
		/// </summary>
		public double VerticalOffset => _offset.Y;

		/// <summary>
		/// ScrollViewer have always supposed to use <see cref="IScrollInfo"/>, hence it should be able
		/// to notify it about changes.
		/// </summary>
		private void InvalidateScrollInfo()
		{
			ScrollOwner?.InvalidateScrollInfo();
		}

		/// <summary>
		/// Finds the visual bounds of an specified item visual.
		/// </summary>
		/// <param name="visual">Visual representing an item</param>
		/// <param name="rectangle">Shape bounds</param>
		/// <returns>Showed bounds of the element.</returns>
		public Rect MakeVisible(Visual visual, Rect rectangle)
		{
			// The visual is passed straight through; ScrollIntoView scrolls only when it is an
			// IVirtualChild, otherwise the offsets stay as they are.
			ScrollIntoView(visual);
			return GetVisibleRect();
		}

		#region Offset Setters

		/// <summary>
		/// Scrolls up within content by one logical unit. 
		/// </summary>
		public void LineUp()
		{
			SetVerticalOffset(VerticalOffset - SmallScrollIncrement);
		}

		/// <summary>
		/// Scrolls down within content by one logical unit. 
		/// </summary>
		public void LineDown()
		{
			SetVerticalOffset(VerticalOffset + SmallScrollIncrement);
		}

		/// <summary>
		/// Scrolls left within content by one logical unit.
		/// </summary>
		public void LineLeft()
		{
			SetHorizontalOffset(HorizontalOffset - SmallScrollIncrement);
		}

		/// <summary>
		/// Scrolls right within content by one logical unit. 
		/// </summary>
		public void LineRight()
		{
			SetHorizontalOffset(HorizontalOffset + SmallScrollIncrement);
		}

		/// <summary>
		/// Scrolls up within content by one logical unit.
		/// </summary>
		public void MouseWheelUp()
		{
			SetVerticalOffset(VerticalOffset - SmallScrollIncrement);
		}

		/// <summary>
		/// Scrolls down within content by one logical unit. 
		/// </summary>
		public void MouseWheelDown()
		{
			SetVerticalOffset(VerticalOffset + SmallScrollIncrement);
		}

		/// <summary>
		/// Scrolls left within content by one logical unit. 
		/// </summary>
		public void MouseWheelLeft()
		{
			SetHorizontalOffset(HorizontalOffset + SmallScrollIncrement);
		}

		/// <summary>
		/// Scrolls right within content by one logical unit. 
		/// </summary>
		public void MouseWheelRight()
		{
			SetHorizontalOffset(HorizontalOffset - SmallScrollIncrement);
		}

		/// <summary>
		/// Scrolls up within content by one page.
		/// </summary>
		public void PageUp()
		{
			SetVerticalOffset(VerticalOffset - _viewport.Height);
		}

		/// <summary>
		/// Scrolls down within content by one page.
		/// </summary>
		public void PageDown()
		{
			SetVerticalOffset(VerticalOffset + _viewport.Height);
		}

		/// <summary>
		/// Scrolls left within content by one page.
		/// </summary>
		public void PageLeft()
		{
			SetHorizontalOffset(HorizontalOffset - _viewport.Width);
		}

		/// <summary>
		/// Scrolls right within content by one page.
		/// </summary>
		public void PageRight()
		{
			SetHorizontalOffset(HorizontalOffset + _viewport.Width);
		}

		/// <summary>
		/// Sets the amount of horizontal offset of the scrolled content.
		/// </summary>
		/// <param name="newOffset">Offset amount to set.</param>
		public void SetHorizontalOffset(double newOffset)
		{
			if (!CanHorizontallyScroll) return;
			// Clamped to the range 0 to extent minus viewport; when the content is smaller than
			// the viewport the upper bound is negative and the outer Max pins it to 0.
			var min = Math.Max(Math.Min(newOffset, ExtentWidth - ViewportWidth), 0);
			_offset.X = min;
			// Content is moved by the render transform instead of re-arranging the children, so
			// scrolling only needs a new measure to change the realized set.
			_translate.X = -min;
			OnScrollChanged();
		}

		/// <summary>
		/// Sets the amount of vertical offset of the scrolled content.
		/// </summary>
		/// <param name="newOffset">Offset amount to set.</param>
		public void SetVerticalOffset(double newOffset)
		{
			if (!CanVerticallyScroll) return;
			var min = Math.Max(Math.Min(newOffset, ExtentHeight - ViewportHeight), 0);
			_offset.Y = min;
			_translate.Y = -min;
			OnScrollChanged();
		}

		#endregion

		/// <summary>
		/// Calculates the "examined" area.
		/// </summary>
		/// <returns>Visible bounds.</returns>
		private Rect GetVisibleRect()
		{
			// Widens the viewport by one scroll step on each side, so items just outside the view
			// are already realized when a line scroll reaches them.
			var x = HorizontalOffset - SmallScrollIncrement;
			var y = VerticalOffset - SmallScrollIncrement;
			var w = _viewport.Width + SmallScrollIncrement * 2;
			var h = _viewport.Height + SmallScrollIncrement * 2;
			return new Rect(x, y, w, h);
		}

		/// <summary>
		/// Invokes all required actions to keep scrollable area valid.
		/// </summary>
		private void OnScrollChanged()
		{
			InvalidateScrollInfo();
			// A remeasure recycles containers that have left the range and realizes the ones that
			// have entered it.
			InvalidateMeasure(); //make sure to GC unused objects
		}

		#endregion
	}
}
