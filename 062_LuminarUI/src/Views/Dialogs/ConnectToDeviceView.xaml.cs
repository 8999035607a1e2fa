/*
 * Code-behind that only builds the connect dialog's XAML content.
 */
namespace Luminar.UI.Views.Dialogs
{
    public partial class ConnectToDeviceView
    {
        public ConnectToDeviceView()
        {
            InitializeComponent();
        }
    }
}
