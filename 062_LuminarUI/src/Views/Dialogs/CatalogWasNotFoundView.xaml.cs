/*
 * Code-behind for a WPF dialog window that only loads its XAML layout.
 */
using System.Windows;

namespace Luminar.UI.Views.Dialogs
{
    internal partial class CatalogWasNotFoundView : Window
    {
        public CatalogWasNotFoundView()
        {
            InitializeComponent();
        }
    }
}
