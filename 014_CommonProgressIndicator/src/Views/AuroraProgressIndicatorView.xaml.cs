/*
 * Loads the XAML, then gives this view a fresh ProgressIndicatorViewModel of its own as data
 * context.
 */
namespace Common.ProgressIndicator.Views
{
	/// <summary>
	/// Interaction logic for AuroraProgressIndicatorView.xaml
	/// </summary>
	public partial class AuroraProgressIndicatorView
	{
		public AuroraProgressIndicatorView()
		{
			InitializeComponent();
			LoadDataContext();
		}

		private void LoadDataContext()
		{
			var viewModel = new ViewModels.ProgressIndicatorViewModel();

			DataContext = viewModel;
		}
	}
}
