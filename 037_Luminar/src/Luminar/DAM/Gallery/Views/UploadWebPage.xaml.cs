using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for UploadWebPage.xaml
    /// </summary>
    public partial class UploadWebPage : UserControl
    {
        public UploadWebPage()
        {
            // WebControl stays null until this call loads the markup.
            InitializeComponent();            
        }
    }
}
