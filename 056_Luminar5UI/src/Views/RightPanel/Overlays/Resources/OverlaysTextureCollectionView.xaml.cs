/*
 * Shows items in a horizontal scroller, and both click handlers hand off to a single navigator
 * built from named markup elements.
 */
using System.Windows;
using System.Windows.Controls;
using Common.UI;

namespace Luminar5.UI.Views.RightPanel.Overlays.Resources
{
    public partial class OverlaysTextureCollectionView : UserControl
    {
        private readonly Luminar5.UI.RightPanel.HorizontalItemsViewNavigator _itemsNavigator;
        /// <summary>
        /// Passed to the navigator as the item margin.
        /// </summary>
        private const double ItemMargin = 8d;

        public OverlaysTextureCollectionView()
        {
            InitializeComponent();
            // Created after InitializeComponent because the named elements it receives are null
            // until the markup loads.
            _itemsNavigator = new Luminar5.UI.RightPanel.HorizontalItemsViewNavigator(FadedScrollViewer, ItemsControl, LineRightButton, ItemMargin);
        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            _itemsNavigator.ScrollToNextItem();
        }

        private void OnButtonPreviousClick(object sender, RoutedEventArgs e)
        {
            _itemsNavigator.ScrollToPreviousItem();
        }
    }
}
