using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Логика взаимодействия для GrainView.xaml
    /// </summary>
    public partial class GrainView
    {
        /// <summary>
        /// Loads the grain panel markup only.
        /// </summary>
        public GrainView()
        {
            InitializeComponent();
        }
    }
}
