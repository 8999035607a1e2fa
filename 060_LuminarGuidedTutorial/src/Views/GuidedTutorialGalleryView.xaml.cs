using System.ComponentModel;
using System.Windows.Controls;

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
}
