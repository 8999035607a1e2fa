using System.Windows;
using System.Windows.Controls;
using Luminar5.Core.Masking.Tools;

namespace Luminar5.UI.Views.RightPanel.Masking
{
    public partial class LuminosityTabPage : Page
    {
        /// <summary>
        /// Only loads the XAML; luminosity settings come through bindings.
        /// </summary>
        public LuminosityTabPage()
        {
            InitializeComponent();
        }



    }
}
