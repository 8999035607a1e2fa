/*
 * Loads the XAML, then sets a new ProgressIndicatorViewModel, owned by this view alone, as its
 * data context.
 */
namespace Common.ProgressIndicator.Views
{
	/// <summary>
	/// Interaction logic for ProgressIndicatorView.xaml
	/// </summary>
	public partial class ProgressIndicatorView
	{
		public ProgressIndicatorView()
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
