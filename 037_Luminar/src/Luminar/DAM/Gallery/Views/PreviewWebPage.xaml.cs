/*
 * Code-behind that only loads the view from its markup when constructed, with no fields or
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for PreviewWebPage.xaml
    /// </summary>
    public partial class PreviewWebPage : UserControl
    {
        public PreviewWebPage()
        {
            InitializeComponent();
        }
    }
}
