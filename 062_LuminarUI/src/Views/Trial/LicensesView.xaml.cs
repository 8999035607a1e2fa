/*
 * Code-behind that only loads its XAML markup; all behavior comes from the markup.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.UI.ViewModels;

namespace Luminar.UI.Views.Trial
{
    public partial class LicensesView : UserControl
    {
        public LicensesView()
        {
            InitializeComponent();
        }
    }
}
