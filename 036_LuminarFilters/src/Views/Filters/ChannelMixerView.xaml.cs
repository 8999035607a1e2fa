using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for ChannelMixerView.xaml
    /// </summary>
    public partial class ChannelMixerView : UserControl
    {
        public ChannelMixerView()
        {
            // The channel mixer controls exist only after this call.
            InitializeComponent();
        }
    }
}
