/*
 * Code-behind that builds a fresh view model, and with it a model, for each panel instance and
 * sets it as the DataContext after InitializeComponent. Each new instance therefore adds its own
 * event subscriptions and rebinds the shared clipping command.
 */
using Common.ShowHotAndColdPixelsPanel.ViewModels;
using System.Windows.Controls;

namespace Common.ShowHotAndColdPixelsPanel.Views
{
    /// <summary>
    /// Interaction logic for ShowHotAndColdPixelsPanel.xaml
    /// </summary>
    public partial class ShowHotAndColdPixelsPanel : UserControl
    {
        public ShowHotAndColdPixelsPanel()
        {
            InitializeComponent();
            LoadDataContext(); 
        }

        private void LoadDataContext()
        {
            ShowHotAndColdPixelsViewModel dataContext = new ShowHotAndColdPixelsViewModel();
            DataContext = dataContext;
        }
    }
}
