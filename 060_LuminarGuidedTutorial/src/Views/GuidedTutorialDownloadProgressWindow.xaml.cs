/*
 * Hosts a download progress view model and disposes it when the window closes, which cancels any
 * download still running.
 */
using System.Windows;
using Luminar.GuidedTutorial.ViewModels;

namespace Luminar.GuidedTutorial.Views;

public partial class GuidedTutorialDownloadProgressWindow : Window
{
    public GuidedTutorialDownloadProgressWindow(GuidedTutorialDownloadProgressViewModel viewModel)
    {
        InitializeComponent();

        DataContext = viewModel;

        Closed += (_, _) => viewModel.Dispose();
    }
}
