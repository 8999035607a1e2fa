/*
 * Code-behind for the local masking view that only loads its XAML.
 */
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel
{
    public partial class LocalMaskingView : UserControl
    {
        public LocalMaskingView()
        {
            InitializeComponent();
        }
    }
}
