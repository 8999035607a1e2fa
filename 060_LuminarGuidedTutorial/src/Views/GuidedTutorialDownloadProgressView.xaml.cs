/*
 * Code-behind for the download progress content, which only loads its markup.
 */
using System.Windows.Controls;

namespace Luminar.GuidedTutorial.Views;

public partial class GuidedTutorialDownloadProgressView : UserControl
{
    public GuidedTutorialDownloadProgressView()
    {
        InitializeComponent();
    }
}
