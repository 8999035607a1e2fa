using System.Windows.Controls;

namespace Common.HorizonControl.Views
{
    /// <summary>
    /// The horizon mask's view over the image, which the navigation factory shows in the horizon
    /// control mode.
    /// </summary>
    public partial class HorizonView : UserControl
    {
        public HorizonView()
        {
            InitializeComponent();
        }
    }
}
