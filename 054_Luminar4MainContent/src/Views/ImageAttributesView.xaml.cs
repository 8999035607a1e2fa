/*
 * Code-behind for a user control that only loads its markup.
 */
using System.Windows.Controls;

namespace Luminar4.MainContent.Views
    {
    public partial class ImageAttributesView : UserControl
        {
        public ImageAttributesView()
            {
            InitializeComponent();
            }
        }
    }
