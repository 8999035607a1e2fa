using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for BlacksWhitesView.xaml
    /// </summary>
    public partial class BlacksWhitesView : UserControl
    {
        public BlacksWhitesView()
        {
            // The blacks and whites panel has controls only after this call.
            InitializeComponent();
        }
    }
}
