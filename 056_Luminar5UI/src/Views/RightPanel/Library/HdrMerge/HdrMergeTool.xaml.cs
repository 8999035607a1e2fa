using System.Windows;
using System.Windows.Controls;
using Luminar5.UI.ViewModels.RightPanel.Library;

namespace Luminar5.UI.Views.RightPanel.Library.HdrMerge;

/// <summary>
/// The HDR merge's section of the library panel; a drop goes to the tool's drop command.
/// </summary>
public partial class HdrMergeTool : UserControl
{
    public HdrMergeTool()
    {
        InitializeComponent();
    }

    private void OnDrop(object sender, DragEventArgs e)
    {
        (DataContext as HdrMergeToolViewModel)?.DropCommand.Execute(e);
    }
}
