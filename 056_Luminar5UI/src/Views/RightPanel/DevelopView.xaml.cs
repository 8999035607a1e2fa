/*
 * Forwards navigation events to the data context when it implements INavigationItem. Navigating to
 * the view first awaits a one-shot signal that is completed on Loaded, so the data context is told
 * only once the view has loaded. Navigating away is forwarded at once.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Luminar.RightPanel.ViewModels;
using Luminar5.Core.Templates.Navigation;

namespace Luminar5.UI.Views.RightPanel;

/// <summary>
/// Interaction logic for DevelopView.xaml
/// </summary>
public partial class DevelopView : IView
{
	private readonly TaskCompletionSource<bool> _taskCompletionSource;

	public DevelopView()
    {
        InitializeComponent();
		_taskCompletionSource = new TaskCompletionSource<bool>();
		Loaded += OnLoaded;

    }

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		// TrySetResult lets Loaded fire again without error, where SetResult would throw on an
		// already completed task.
		_taskCompletionSource.TrySetResult(true);
	}

	/// <summary>
	/// The panel's view model keeps the frame its tabs are shown in.
	/// </summary>
	private void OnFrameLoaded(object sender, RoutedEventArgs e)
	{
		(DataContext as DevelopViewModelBase)?.LoadedCommand.Execute((Frame)sender);
	}

	async Task IView.OnNavigateToAsync()
    {
		await _taskCompletionSource.Task.KeepContext();
		(DataContext as INavigationItem)?.OnNavigateTo();
    }

    void IView.OnNavigateFrom()
    {
        (DataContext as INavigationItem)?.OnNavigateFrom();
    }
}
