/*
 * Auto-scrolls the ScrollViewer inside the attached element while something is dragged near its
 * top or bottom edge. PreviewDragOver decides the direction. The drag-leave, global drag and
 * drag-completed handlers stop a running smooth scroll once the cursor leaves the element or the
 * drag ends. The static DragDropHelper events are hooked on Loaded and released on Unloaded or
 * detach.
 */
using System;
using System.Windows;
using Common.MVVM.Helper;
using Common.Native.Helpers.Types;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Common.UI.DragDrop;
using Microsoft.Xaml.Behaviors;
using Common.UI.Controls.ScrollViewers;

namespace Luminar5.UI.Behaviors
{
	public class ScrollingOnDragBehavior : Behavior<FrameworkElement>
	{
		public bool IsDragging
		{
			get { return (bool)GetValue(IsDraggingProperty); }
			set { SetValue(IsDraggingProperty, value); }
		}

		/// <summary>
		/// Height of the edge band, in element units, that triggers scrolling.
		/// </summary>
		private const double ScrollingTolerancePixels = 30;
		/// <summary>
		/// Step applied on each event for an ordinary ScrollViewer. A SmoothScrollViewer instead
		/// scrolls continuously until stopped.
		/// </summary>
		private const double ScrollingOffsetPixels = 20;

		private static readonly DependencyProperty IsDraggingProperty =
			DependencyProperty.Register(nameof(IsDragging), typeof(bool), typeof(ScrollingOnDragBehavior));

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.PreviewDragOver += ListDragOver;
			AssociatedObject.PreviewDragLeave += ListDragLeave;
			AssociatedObject.Loaded += OnAssociatedObjectLoaded;
			AssociatedObject.Unloaded += OnAssociatedObjectUnloaded;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.PreviewDragOver -= ListDragOver;
			AssociatedObject.PreviewDragLeave -= ListDragLeave;
			AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
			AssociatedObject.Unloaded -= OnAssociatedObjectUnloaded;
			DragDropHelper.DragCompleted -= OnDragCompleted;
			DragDropHelper.Drag -= OnDrag;
			base.OnDetaching();
		}

		private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
		{
			DragDropHelper.DragCompleted += OnDragCompleted;
			DragDropHelper.Drag += OnDrag;
		}

		private void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
		{
			DragDropHelper.DragCompleted -= OnDragCompleted;
			DragDropHelper.Drag -= OnDrag;
		}

		private void ListDragOver(object sender, DragEventArgs args)
		{
			if (sender is not FrameworkElement frameworkElement)
			{
				return;
			}

			Point point = args.GetPosition(frameworkElement);
			double correctedMouseY = point.Y;
			var scrollViewer = UIHelper.FindChild<ScrollViewer>(frameworkElement);
			if (scrollViewer != null)
			{
				// Scrolling happens only while the Win32 cursor position lies inside the element's
				// bounds.
				if (IsDragOver())
				{
					IsDragging = DragDropHelper.IsDragging;
					// Example: in an element 400 high, Y below 30 scrolls up, Y above 370 scrolls
					// down, and anything in between stops a smooth scroll.
					if (correctedMouseY < ScrollingTolerancePixels)
					{
						if (scrollViewer is SmoothScrollViewer smoothScrollViewer)
						{
							smoothScrollViewer.RunInfiniteScroll(-1);
						}
						else
						{
							scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - ScrollingOffsetPixels);
						}
					}
					else if (correctedMouseY > frameworkElement.ActualHeight - ScrollingTolerancePixels)
					{
						if (scrollViewer is SmoothScrollViewer smoothScrollViewer)
						{
							smoothScrollViewer.RunInfiniteScroll(1);
						}
						else
						{
							scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + ScrollingOffsetPixels);
						}
					}
					else if (scrollViewer is SmoothScrollViewer smoothScrollViewer)
					{
						smoothScrollViewer.StopInfiniteScroll();
					}
				}
			}
		}

		private void ListDragLeave(object sender, DragEventArgs e)
		{
			// A leave event raised while the cursor is still inside, such as when moving onto a
			// child, is ignored.
			if (sender is not FrameworkElement frameworkElement || IsDragOver())
			{
				return;
			}

			var scrollViewer = UIHelper.FindChild<ScrollViewer>(frameworkElement);
			
			if (scrollViewer is SmoothScrollViewer smoothScrollViewer)
			{
				smoothScrollViewer.StopInfiniteScroll();
			}
		}

		private void OnDrag(object sender, EventArgs e)
		{
			// DragDropHelper's event is static and not tied to this element, so the smooth scroll
			// is stopped only once the cursor is outside it.
			if (!IsDragOver())
			{
				var scrollViewer = UIHelper.FindChild<ScrollViewer>(AssociatedObject);
				if (scrollViewer is SmoothScrollViewer smoothScrollViewer)
				{
					smoothScrollViewer.StopInfiniteScroll();
				}
			}
		}

		private void OnDragCompleted(object sender, EventArgs e)
		{
			var scrollViewer = UIHelper.FindChild<ScrollViewer>(AssociatedObject);
			if (scrollViewer is SmoothScrollViewer smoothScrollViewer)
			{
				smoothScrollViewer.StopInfiniteScroll();
			}

			// Clears the bound flag that ListDragOver set.
			IsDragging = false;
		}

		private bool IsDragOver()
		{
	    // Reads the cursor from Win32 rather than from drag arguments, so the global drag events
	    // can use it too, then converts it to element coordinates.
	    Common.Native.Helpers.Win32Helper.GetCursorPos(out POINT p);
    	var pt = AssociatedObject.PointFromScreen(new System.Windows.Point(p.x, p.y));
			Size areaSize = AssociatedObject.RenderSize;
			// The rectangle is one unit narrower and shorter than the rendered size, so the far
			// right and bottom edges count as outside.
			var pictureRect = new Rect(0, 0, areaSize.Width - 1, areaSize.Height - 1);
			return pictureRect.Contains(pt);
		}
	}
}
