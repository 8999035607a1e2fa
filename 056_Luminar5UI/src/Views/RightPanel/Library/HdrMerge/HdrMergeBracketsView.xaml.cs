namespace Luminar5.UI.Views.RightPanel.Library.HdrMerge;

/// <summary>
/// Interaction logic for HdrMergeBracketsView.xaml
/// </summary>
public partial class HdrMergeBracketsView
{
    public HdrMergeBracketsView()
    {
        InitializeComponent();
    }
}
