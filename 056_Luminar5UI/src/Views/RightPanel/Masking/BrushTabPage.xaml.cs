/*
 * Masking page code-behind: the constructor loads the markup and adds no handlers or state.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar5.Core.Masking.Tools;
using Luminar5.UI.RightPanel.ViewModels;

namespace Luminar5.UI.Views.RightPanel.Masking
{
    public partial class BrushTabPage : Page
    {
        public BrushTabPage()
        {
            InitializeComponent();
        }
    }
}
