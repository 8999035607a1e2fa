/*
 * The caller passes in the view model, which is set as DataContext after InitializeComponent so
 * that bindings resolve against it once the markup is loaded.
 */
using Luminar.UI.ViewModels;
using System.Windows.Controls;
using Common.MVVM;
using System.Windows;
using System.Windows.Threading;
using Luminar.UI.ViewModels.Onboarding.Scenarios;

namespace Luminar.UI.Views.Trial
{
    /// <summary>
    /// Interaction logic for TrialView.xaml
    /// </summary>
    public partial class TrialView : UserControl
    {
        public TrialView(ObservableItem viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
