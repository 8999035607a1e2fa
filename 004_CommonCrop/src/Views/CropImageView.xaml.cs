using System.Windows;
using System.Windows.Controls;
using Common.Crop.ViewModels;
using Prism.Mvvm;

namespace Common.Crop.Views
{
    /// <summary>
    /// The crop mode's view over the image, which the navigation factory shows in the crop mode;
    /// the view models locator pairs it with ICropImageViewModel, which it takes as its data
    /// context. Each time it is shown it hands its crop control to the view model and loads the
    /// crop.
    /// </summary>
    public partial class CropImageView : UserControl
    {
        public CropImageView()
        {
            InitializeComponent();
            ViewModelLocationProvider.AutoWireViewModelChanged(this, (view, viewModel) => DataContext = viewModel);
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is CropImageViewModel viewModel)
            {
                viewModel.CropInstance = CropControl;
                viewModel.LoadedCommand.Execute();
            }
        }
    }
}
