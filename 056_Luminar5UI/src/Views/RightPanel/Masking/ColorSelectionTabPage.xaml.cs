using System.Windows;
using System.Windows.Controls;
using Luminar5.Core.Masking.Tools;

namespace Luminar5.UI.Views.RightPanel.Masking
{
    public partial class ColorSelectionTabPage : Page
    {
        /// <summary>
        /// Only loads the XAML; colour selection comes through bindings.
        /// </summary>
        public ColorSelectionTabPage()
        {
            InitializeComponent();
        }
    }
}
