using System.Windows;

namespace Luminar.DAM.ImportImagesDialog.Views
{
    /// <summary>
    /// Логика взаимодействия для ImportImagesView.xaml
    /// </summary>
    public partial class ImportImagesView : Window
    {
        /// <summary>
        /// Sets no DataContext, so the XAML bindings stay empty until one is assigned.
        /// </summary>
        public ImportImagesView()
        {
            InitializeComponent();
        }
    }
}
