using System.Windows.Controls;

namespace Luminar.UI.Views.LuminarMobile
{
    /// <summary>
    /// The synced phone photos' panel, over the main content's LuminarMobileSettingsViewModel.
    /// </summary>
    public partial class LuminarMobileSettingsView : UserControl
    {
        public LuminarMobileSettingsView()
        {
            InitializeComponent();
        }
    }
}
