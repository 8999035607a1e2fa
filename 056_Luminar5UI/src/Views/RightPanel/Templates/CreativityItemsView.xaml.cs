/*
 * Drives a horizontal strip of creativity items, with the Next and Previous click handlers calling
 * one shared navigator.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar5.UI.RightPanel;

namespace Luminar5.UI.Views.RightPanel.Templates;

/// <summary>
/// Interaction logic for CreativityItemsView.xaml
/// </summary>
public partial class CreativityItemsView
{
    private readonly HorizontalItemsViewNavigator _itemsNavigator;

    public CreativityItemsView()
    {
        InitializeComponent();

        // Must follow InitializeComponent, which assigns the named scroll viewer, items control
        // and button passed here.
        _itemsNavigator = new HorizontalItemsViewNavigator(FadedScrollViewer, CreativityItemsControl, LineRightButton, 16);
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
