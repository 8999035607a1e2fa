using System.Windows;
using System.Windows.Controls;

namespace Sydalin.DAM.Gallery.Styles
{
    /// <summary>
    /// Interaction logic for ButtonStyles.xaml
    /// </summary>
    public partial class ButtonStyles : ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent loads the resources declared in the paired ButtonStyles.xaml.
        /// </summary>
        public ButtonStyles() => this.InitializeComponent();
    }
}
