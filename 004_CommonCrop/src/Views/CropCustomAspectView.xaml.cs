using System.Windows;

namespace Common.Crop.Views
{
    /// <summary>
    /// The dialog for a custom crop ratio, bound to the crop toolbar's view model.
    /// </summary>
    public partial class CropCustomAspectView : Window
    {
        public CropCustomAspectView()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
