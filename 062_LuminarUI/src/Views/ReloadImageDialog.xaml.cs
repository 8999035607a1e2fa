using Luminar.UI.ViewModels;
using System.Windows;

namespace Luminar.UI.Views
{
	/// <summary>
	/// Interaction logic for ReloadImageDialog.xaml
	/// </summary>
	public partial class ReloadImageDialog : Window
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="ReloadImageDialog"/> class.
		/// </summary>

		public ReloadImageDialog()
        {
			// The window has no code-behind logic; its behaviour lives in the XAML and any bound
			// view model.
			InitializeComponent();
		}
	}
}
