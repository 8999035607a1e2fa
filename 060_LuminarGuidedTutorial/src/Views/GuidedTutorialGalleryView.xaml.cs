using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Luminar.GuidedTutorial.ViewModels;

namespace Luminar.GuidedTutorial.Views;

public partial class GuidedTutorialGalleryView : UserControl
{
    /// <summary>
    /// Any INotifyPropertyChanged can back the gallery; the view does not depend on a concrete view
    /// model type.
    /// </summary>
    public GuidedTutorialGalleryView(INotifyPropertyChanged viewModel)
    {
        InitializeComponent();

        DataContext = viewModel;
    }

    /// <summary>
    /// The cards are sized from the width the gallery has.
    /// </summary>
    private void OnGallerySizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (DataContext is GuidedTutorialGalleryViewModel viewModel)
        {
            viewModel.GalleryWidth = e.NewSize.Width;
        }
    }

    /// <summary>
    /// A size picked in the zoom's list is applied and the list closes.
    /// </summary>
    private void OnZoomSelected(object sender, SelectionChangedEventArgs e)
    {
        if (ZoomPopup.IsOpen && DataContext is GuidedTutorialGalleryViewModel viewModel)
        {
            ZoomButton.IsChecked = false;
            viewModel.ZoomCommand.Execute();
        }
    }
}
