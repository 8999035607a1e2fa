/*
 * Failure dialog logic shared by both migration entry points. It shows a fixed translated caption,
 * the caller's header and button text, and a support link that UrlManager opens. Finishing closes
 * the dialog with DialogCanceled and no path. Subclasses provide the create-new and open-catalog
 * commands.
 */
using System.Windows.Input;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Prism.Commands;

namespace Luminar4.MainContent.Migration.ViewModels
{
    public abstract class FailedMigrationViewModel : BaseDialogViewModel<MigrationResult>
    {
        protected FailedMigrationViewModel(string topText, string buttonText)
        {
            TopText = topText;
            ButtonText = buttonText;
        }

        public string Caption => TranslatorExtension.Translate("Unable to update your Luminar 3 catalog");
        public string TopText { get; }
        public string ButtonText { get; private set; }

        public ICommand FinishCommand => new DelegateCommand(OnFinish);

        protected virtual void OnFinish()
        {
            // The cancel result carries a null path, so it gives no catalog location.
            CloseDialog(new MigrationResult(MigrationStatus.DialogCanceled, null));
        }

        public string SupportText => TranslatorExtension.Translate("Please, contact the support team.");
        public string SupportUrl => UrlManager.Instance.GetSupportURL();
        public ICommand SupportCommand => new DelegateCommand(() => { UrlManager.Instance.OpenUrl(SupportUrl); });

        public abstract ICommand CreateNewCommand { get; }
        public abstract ICommand OpenCatalogCommand { get; }

    }
}
