/*
 * Code-behind for the stripe control; the constructor only loads the control's XAML markup through
 * InitializeComponent.
 */
namespace Sydalin.DAM.Gallery.Views
{
    using System.Windows.Controls;

    public partial class StripeView : UserControl
    {
        #region Public Methods
        public StripeView()
        {
            InitializeComponent();
        }
                #endregion

    }
}
