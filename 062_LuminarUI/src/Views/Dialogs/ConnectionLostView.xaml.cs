/*
 * Code-behind that only builds the lost-connection dialog's XAML content.
 */
namespace Luminar.UI.Views.Dialogs
{
    public partial class ConnectionLostView
    {
        public ConnectionLostView()
        {
            InitializeComponent();
        }
    }
}
