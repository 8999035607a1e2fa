using System.Windows;
using System.Windows.Controls;

namespace Sydalin.DAM.Gallery.Styles
{
    /// <summary>
    /// Interaction logic for ImageStyles.xaml
    /// </summary>
    public partial class ImageStyles : ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent loads the resources declared in the paired ImageStyles.xaml.
        /// </summary>
        public ImageStyles() => this.InitializeComponent();
    }
}
