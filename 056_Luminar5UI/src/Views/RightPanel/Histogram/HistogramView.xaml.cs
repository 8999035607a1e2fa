using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Histogram
{
    /// <summary>
    /// Логика взаимодействия для HistogramView.xaml
    /// </summary>
    public partial class HistogramView : UserControl
    {
        /// <summary>
        /// This view has no code-behind logic. Everything comes from its markup.
        /// </summary>
        public HistogramView()
        {
            this.InitializeComponent();
        }
    }
}
