/*
 * Code-behind that only builds the view from its markup, adding no logic.
 */
using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Views
{
    public partial class InfoWebPage : UserControl
    {
        public InfoWebPage()
        {
            InitializeComponent();
        }
    }
}
