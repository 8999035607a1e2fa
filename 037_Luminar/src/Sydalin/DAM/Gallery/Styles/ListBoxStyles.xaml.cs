using System.Windows;

namespace Sydalin.DAM.Gallery.Styles
{
    /// <summary>
    /// Interaction logic for ListBoxStyles.xaml
    /// </summary>
    public partial class ListBoxStyles : ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent loads the resources declared in the paired ListBoxStyles.xaml.
        /// </summary>
        public ListBoxStyles() => this.InitializeComponent();
    }
}
