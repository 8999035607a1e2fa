using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for BiColorToningView.xaml
    /// </summary>
    public partial class BiColorToningView : UserControl
    {
        public BiColorToningView()
        {
            // The toning panel's controls exist only after this call loads the markup.
            InitializeComponent();
        }
    }
}
