using Common.Infrastructure.Interfaces;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Container;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel;

/// <summary>
/// Interaction logic for OverlaysView.xaml
/// </summary>
public partial class OverlaysView : UserControl, IView
{
	public OverlaysView() : base()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Notifies the data context at once and finishes synchronously, since this view does not wait
	/// for Loaded.
	/// </summary>
	Task IView.OnNavigateToAsync()
	{
		(DataContext as INavigationItem)?.OnNavigateTo();
		return Task.CompletedTask;
	}

	void IView.OnNavigateFrom()
	{
		(DataContext as INavigationItem)?.OnNavigateFrom();
	}

	/// <summary>
	/// The panel's view model keeps the frame its tabs are shown in.
	/// </summary>
	private void OnFrameLoaded(object sender, RoutedEventArgs e)
	{
		(DataContext as OverlaysViewModel)?.LoadedCommand.Execute((Frame)sender);
	}
}
