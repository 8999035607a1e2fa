/*
 * Code-behind for a WPF user control whose content comes from XAML, with no members beyond
 * initialization.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.Filters.ViewModels.Filters.Parameters;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for BWConversionView.xaml
    /// </summary>
    public partial class BWConversionView : UserControl
    {
        public BWConversionView()
        {
            // Creates the elements described in the XAML; nothing else runs in the constructor.
            InitializeComponent();
        }
    }
}
