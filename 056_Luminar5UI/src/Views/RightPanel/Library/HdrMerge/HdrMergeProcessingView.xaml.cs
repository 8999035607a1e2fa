namespace Luminar5.UI.Views.RightPanel.Library.HdrMerge;

/// <summary>
/// Interaction logic for HdrMergeProcessingView.xaml
/// </summary>
public partial class HdrMergeProcessingView
{
    public HdrMergeProcessingView()
    {
        InitializeComponent();
    }
}
