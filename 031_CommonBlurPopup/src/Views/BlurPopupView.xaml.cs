/*
 * Code-behind that creates the popup host's view model right after InitializeComponent and sets it
 * as DataContext. Each view instance therefore gets its own view model and model.
 */
using System.Windows.Controls;
using Common.BlurPopup.ViewModels;

namespace Common.BlurPopup.Views
{
    /// <summary>
    /// BlurPopupView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BlurPopupView : UserControl
    {
        public BlurPopupView()
        {
            InitializeComponent();
            LoadDataContext();
        }

        private void LoadDataContext()
        {
            BlurPopupViewModel vm = new BlurPopupViewModel();
            this.DataContext = vm;
        }
    }
}
