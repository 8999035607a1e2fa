/*
 * Popup view that loads its XAML and sets a fresh SelectActionViewModel as its DataContext, so
 * each popup instance has its own view model.
 */
using Common.MVVM.Extensions;
using Common.TabMenu.ViewModels;

namespace Common.TabMenu.Views
{
    public partial class SelectActionView : EffectPopupControl
    {
        public SelectActionView()
        {
            InitializeComponent();
            LoadDataContext();
        }

        private void LoadDataContext()
        {
            var dataContext = new SelectActionViewModel();
            DataContext = dataContext;
        }
    }
}
