/*
 * Code-behind for a user control whose constructor only builds its content from the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar5.UI.ViewModels.RightPanel.Extension;

namespace Luminar5.UI.Views.Extensions
{
    public partial class FocusStackingExtensionView : UserControl
    {
        public FocusStackingExtensionView()
        {
            InitializeComponent();
        }
    }
}
