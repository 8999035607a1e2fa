using System;
using System.Windows;
using System.Windows.Controls;

namespace Luminar5.UI.RightPanel
{
    /// <summary>
    /// Scrolls a horizontal row of items one item at a time, and shows the next button only while
    /// there is more of the row to the right.
    /// </summary>
    public class HorizontalItemsViewNavigator
    {
        private readonly ScrollViewer _scrollViewer;
        private readonly ItemsControl _itemsControl;
        private readonly UIElement _lineRightButton;
        private readonly double _itemMargin;

        public HorizontalItemsViewNavigator(ScrollViewer scrollViewer, ItemsControl itemsControl, UIElement lineRightButton, double itemMargin)
        {
            _scrollViewer = scrollViewer;
            _itemsControl = itemsControl;
            _lineRightButton = lineRightButton;
            _itemMargin = itemMargin;
            _scrollViewer.ScrollChanged += (sender, args) => UpdateLineRightButton();
        }

        public void ScrollToNextItem()
        {
            _scrollViewer.ScrollToHorizontalOffset(Math.Min(_scrollViewer.HorizontalOffset + GetItemStep(), _scrollViewer.ScrollableWidth));
        }

        public void ScrollToPreviousItem()
        {
            _scrollViewer.ScrollToHorizontalOffset(Math.Max(_scrollViewer.HorizontalOffset - GetItemStep(), 0));
        }

        /// <summary>
        /// The width of the first item with the gap after it.
        /// </summary>
        private double GetItemStep()
        {
            var item = _itemsControl.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
            return (item?.ActualWidth ?? 0) + _itemMargin;
        }

        private void UpdateLineRightButton()
        {
            _lineRightButton.Visibility = _scrollViewer.HorizontalOffset < _scrollViewer.ScrollableWidth
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
    }
}
