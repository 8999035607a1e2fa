/*
 * Loads the XAML, then sets a new UIBlockerViewModel, owned by this view alone, as data context.
 */
namespace Common.ProgressIndicator.Views
{
	/// <summary>
	/// Interaction logic for UIBlockerView.xaml
	/// </summary>
	public partial class UIBlockerView
	{
		public UIBlockerView()
		{
			InitializeComponent();
			LoadDataContext();
		}

		private void LoadDataContext()
		{
			var viewModel = new ViewModels.UIBlockerViewModel();

			DataContext = viewModel;
		}
	}
}
