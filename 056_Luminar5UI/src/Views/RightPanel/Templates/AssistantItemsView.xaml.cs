/*
 * Drives a horizontal strip of assistant items from Next and Previous buttons, whose click
 * handlers delegate to one navigator built over the named scroll viewer, items control and right
 * button.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar5.UI.RightPanel;

namespace Luminar5.UI.Views.RightPanel.Templates;

/// <summary>
/// Interaction logic for AssistantItemsView.xaml
/// </summary>
public partial class AssistantItemsView
{
    private readonly HorizontalItemsViewNavigator _itemsNavigator;

    public AssistantItemsView()
	{
		InitializeComponent();

        // Built after InitializeComponent, because the named elements passed in are assigned
        // there.
        _itemsNavigator = new HorizontalItemsViewNavigator(FadedScrollViewer, AssistantItemsControl, LineRightButton, 16);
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
