/*
 * On each call, shows a modal pre-rating view built from a new view model, and converts the WPF
 * MessageBoxResult that the view reports into the application's DialogResult.
 */
#region Usings

using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.UI.ViewModels.Dialogs;
using Luminar.UI.Views.Dialogs;

#endregion Usings

namespace Luminar.UI.Dialogs
{
	public class PreRatingDialog : IPreRatingDialog
	{
		private readonly EvderiaAPIHelper _evderiaAPIHelper;
		private readonly ILicenseChecker _licenseChecker;
		private readonly ISpecialWebHelper _specialWebHelper;

		public PreRatingDialog(EvderiaAPIHelper evderiaAPIHelper, ILicenseChecker licenseChecker, ISpecialWebHelper specialWebHelper)
		{
			_evderiaAPIHelper = evderiaAPIHelper;
			_licenseChecker = licenseChecker;
			_specialWebHelper = specialWebHelper;
		}

		public DialogResult ShowDialog()
		{
			var viewModel = new PreRatingDialogViewModel(_evderiaAPIHelper, _licenseChecker, _specialWebHelper);
			var dialog = new PreRatingDialogView(viewModel);
			// The view reports its answer through MessageBoxClosed, which sets _dialogResult;
			// ShowDialog blocks, so the field is read only after the view has closed.
			dialog.MessageBoxClosed += OnMessageBoxClosed;

			dialog.ShowDialog();
			
			return _dialogResult;
		}

		/// <summary>
		/// Kept in a field across calls, so it holds whatever the handler last wrote.
		/// </summary>
		private DialogResult _dialogResult;
		private void OnMessageBoxClosed(object sender, System.Windows.MessageBoxResult e)
		{
			// Yes and No keep their meaning; every other value, such as Cancel or None, becomes
			// Cancel.
			switch (e)
			{
				case System.Windows.MessageBoxResult.Yes:
					_dialogResult = DialogResult.Yes;
					break;
				case System.Windows.MessageBoxResult.No:
					_dialogResult = DialogResult.No;
					break;
				default:
					_dialogResult = DialogResult.Cancel;
					break;
			}
		}
	}
}
