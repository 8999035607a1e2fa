/*
 * Window that runs a video codec pack step for the given package id once it has loaded, then
 * closes with the outcome as its DialogResult.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Luminar.UI.ViewModels.Dialogs;

namespace Luminar.UI.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for VideoCodecPackInfoDialog.xaml
	/// </summary>
	public partial class VideoCodecPackInfoDialog : Window
	{
		private string _packageId;
		
		public VideoCodecPackInfoDialog(string packageId)
		{
			_packageId = packageId;
			InitializeComponent();
			SetOwner();
			
			Loaded += OnLoaded;
		}
		
		private void SetOwner()
		{
			try
			{
				// Prefers the currently active window as owner and falls back to the main window.
				// If neither is visible the dialog centers on screen, and any exception is
				// ignored.
				var mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
                
				if (mainWindow != null && mainWindow.IsVisible)
					Owner = mainWindow;

				WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
			}
			catch { }
		}
		
		/// <summary>
		/// The view model is created here rather than in the constructor, so Process starts only
		/// after the window is shown. Its awaited result closes the window with true or false.
		/// </summary>
		private async void OnLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				var viewModel = new VideoCodecPackInfoViewModel();
				DataContext = viewModel;
				var result = await viewModel.Process(_packageId);
				DialogResult = result;
			}
			catch
			{
				// On any failure the handler yields once before setting DialogResult to false,
				// which closes the dialog.
				await Task.Yield();
                
				DialogResult = false;
			}
		}
		
		private void OnViewMouseDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}
	}
}
