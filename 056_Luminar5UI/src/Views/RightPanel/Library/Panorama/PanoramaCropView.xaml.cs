using Luminar5.UI.Views.Tools.Crop;
using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;
using Prism.Mvvm;
using System.Windows;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama;

/// <summary>
/// Interaction logic for PanoramaCropView.xaml
/// </summary>
public partial class PanoramaCropView
{
    /// <summary>
    /// Logic is in the XAML.
    /// </summary>
    public PanoramaCropView()
    {
        InitializeComponent();
        // The view models locator pairs this view with PanoramaCropViewModel; each time the step
        // is shown, the view model gets the crop control and then loads the step.
        ViewModelLocationProvider.AutoWireViewModelChanged(this, (view, viewModel) => DataContext = viewModel);
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is PanoramaCropViewModel viewModel)
        {
            viewModel.CropInstance = CropControl;
            viewModel.LoadedCommand.Execute(null);
        }
    }
}
