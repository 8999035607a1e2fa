/*
 * Code-behind for a user control; InitializeComponent loads its layout from the markup.
 */
using System.Windows.Controls;

namespace Common.Update.Views
{
    public partial class UpdateDescriptionView : UserControl
    {
        public UpdateDescriptionView()
        {
            InitializeComponent();
        }
    }
}
