/*
 * Code-behind that loads this resource dictionary's XAML markup through InitializeComponent.
 */
using System.Windows;

namespace Luminar5.UI.Styles
{
    public partial class LibraryButtonStyles : ResourceDictionary
    {
        public LibraryButtonStyles()
        {
            InitializeComponent();
        }
    }
}
