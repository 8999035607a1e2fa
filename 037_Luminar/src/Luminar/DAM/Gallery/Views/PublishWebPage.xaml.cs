using System.Windows.Controls;

namespace Luminar.DAM.Gallery.Views
{
    /// <summary>
    /// Interaction logic for PublishWebPage.xaml
    /// </summary>
    public partial class PublishWebPage : UserControl
    {
        public PublishWebPage()
        {
            // ImagesBorder and ImagesControl stay null until this call loads the markup.
            InitializeComponent();
        }
    }
}
